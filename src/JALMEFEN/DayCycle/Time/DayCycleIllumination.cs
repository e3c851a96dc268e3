/*
 * Fades the player, parallax and ground lights between a room's day and night colours. Rooms
 * arrive through HandleLight, which sets the light intensities at once and then tweens the colours
 * toward day or night, following TimeCounter. Later "OnDayStart" and "OnNightStart" messages
 * re-tween the colours of the stored room. Each tween reads and writes the current* colour fields
 * through getter and setter pairs. Because of this, a new fade always starts from the colour
 * actually shown, even if the previous fade was cut off.
 */
using System.Collections.Generic;
using com.ootii.Messages;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using RoomColor = JALMEFEN.DayCycle.Time.RoomColor;

namespace JALMEFEN.DayCycle.Time
{
    public class DayCycleIllumination : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start, so other scripts can only rely on it after this component has
        /// started.
        /// </summary>
        public static DayCycleIllumination Instance;
        public float lightFadeTime = 1.2f;
        public bool isDayLight;
        /// <summary>
        /// Stays null until HandleLight is given a room. Until then, the day and night handlers do
        /// nothing.
        /// </summary>
        public RoomColor currentRoom;
        public Color currentCharacter, currentParallax, currentGround;
        public float currentCharacterIntensity, currentParallaxIntensity, currentGroundIntensity;

        public Light player, parallax, ground;
        /// <summary>
        /// Holds the three colour tweens of the latest fade, so StopAllTweens can kill them before
        /// a new fade begins.
        /// </summary>
        List<TweenerCore<Color, Color, ColorOptions>> tweens = new List<TweenerCore<Color, Color, ColorOptions>>();

        void Start()
        {
            Instance = this;
            // Listeners are keyed by message name, and OnDestroy removes the same five pairs.
            MessageDispatcher.AddListener("PlayerTraveling", OnEnterRoom);
            MessageDispatcher.AddListener("OnNightStart", OnNightStart);
            MessageDispatcher.AddListener("OnDayStart", OnDayStart);
            MessageDispatcher.AddListener("RainStart", HandleRainEvent);
            MessageDispatcher.AddListener("RainEnd", HandleRainEvent);
        }

        void OnDestroy()
        {
            MessageDispatcher.RemoveListener("PlayerTraveling", OnEnterRoom);
            MessageDispatcher.RemoveListener("OnNightStart", OnNightStart);
            MessageDispatcher.RemoveListener("OnDayStart", OnDayStart);
            MessageDispatcher.RemoveListener("RainStart", HandleRainEvent);
            MessageDispatcher.RemoveListener("RainEnd", HandleRainEvent);
        }

        void HandleRainEvent(IMessage msg)
        {

        }

        void OnNightStart(IMessage message)
        {
            if (currentRoom == null)
            {
                return;
            }

            // Must run before SetNight, because SetNight clears the list. Without this, the old
            // tweens would keep running untracked and fight the new fade.
            StopAllTweens();

            SetNight();
        }

        void OnDayStart(IMessage message)
        {
            if (currentRoom == null)
            {
                return;
            }

            StopAllTweens();

            SetDay(true);
        }


        public void OnEnterRoom(IMessage data)
        {
            // Calls HandleLight with no room, and a null room leaves every light unchanged.
            HandleLight();
        }

        /// <summary>
        /// Intensities jump straight to the room's values. Only the colours fade over
        /// lightFadeTime.
        /// </summary>
        public void HandleLight(RoomColor room = null)
        {
            if (room != null)
            {
                currentRoom = room;
                currentCharacterIntensity = room.character.intensity;
                currentGroundIntensity = room.ground.intensity;
                currentParallaxIntensity = room.parallax.intensity;
                ground.intensity = currentGroundIntensity;
                parallax.intensity = currentParallaxIntensity;
                player.intensity = currentCharacterIntensity;
                // Kills any fade still running before the day or night tweens for the new room
                // start.
                StopAllTweens();
                if (TimeCounter.Instance.IsDay)
                {
                    SetDay(true);
                }
                else
                {
                    SetNight();
                }
            }
        }

        public void SetNight()
        {
            // Clears the list without killing the tweens in it, so callers run StopAllTweens
            // first.
            tweens.Clear();
            // Each tween runs from the colour returned by its getter to the room's night colour
            // over lightFadeTime seconds, 1.2 by default. The setter pushes every step onto the
            // Light.
            var charColorTween = DOTween.To(GetCharColorTween, SetCharColorTween, currentRoom.character.night, lightFadeTime);
            var groundColorTween = DOTween.To(GetGroundColorTween, SetGroundColorTween, currentRoom.ground.night, lightFadeTime);
            var parallaxColorTween = DOTween.To(GetParallaxColorTween, SetParallaxColorTween, currentRoom.parallax.night, lightFadeTime);
            tweens.Add(charColorTween);
            tweens.Add(groundColorTween);
            tweens.Add(parallaxColorTween);
            isDayLight = false;
        }

        public void SetDay(bool hideRain)
        {
            tweens.Clear();
            TweenerCore<Color, Color, ColorOptions> charColorTween = null, groundColorTween = null, parallaxColorTween = null;
            // When hideRain is false, no colour tween starts, so the lights keep their colours
            // while isDayLight still becomes true.
            if (hideRain)
            {
                charColorTween = DOTween.To(GetCharColorTween, SetCharColorTween, currentRoom.character.day, lightFadeTime);
                groundColorTween = DOTween.To(GetGroundColorTween, SetGroundColorTween, currentRoom.ground.day, lightFadeTime);
                parallaxColorTween = DOTween.To(GetParallaxColorTween, SetParallaxColorTween, currentRoom.parallax.day, lightFadeTime);
            }
            tweens.Add(charColorTween);
            tweens.Add(groundColorTween);
            tweens.Add(parallaxColorTween);
            isDayLight = true;
        }

        public void StopAllTweens()
        {
            foreach (var tween in tweens)
            {
                tween.Kill();
            }
        }

        /// <summary>
        /// Writes both the cached field and the Light. The getter then returns exactly what is on
        /// screen, which is the start point for the next tween.
        /// </summary>
        void SetCharColorTween(Color p)
        {
            currentCharacter = p;
            player.color = currentCharacter;
        }

        Color GetCharColorTween()
        {
            return currentCharacter;
        }

        void SetGroundColorTween(Color p)
        {
            currentGround = p;
            ground.color = currentGround;
        }

        Color GetGroundColorTween()
        {
            return currentGround;
        }

        void SetParallaxColorTween(Color p)
        {
            currentParallax = p;
            parallax.color = currentParallax;
        }


        Color GetParallaxColorTween()
        {
            return currentParallax;
        }
    }
}
