// Stand-in for Feel (MoreMountains.Feedbacks / MoreMountains.Tools): an MMFeedbacks player that initializes and plays
// its MMFeedback components, and the fade events the game triggers (observable by the host).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    [AttributeUsage(AttributeTargets.Class)]
    public class FeedbackPathAttribute : Attribute
    {
        public string Path;
        public FeedbackPathAttribute(string path) { Path = path; }
    }

    // One feedback; lives as a component next to its MMFeedbacks player.
    public abstract class MMFeedback : MonoBehaviour
    {
        public bool Active = true;
        public GameObject Owner { get; set; }

        public virtual void Initialization(GameObject owner)
        {
            Owner = owner;
            CustomInitialization(owner);
        }

        public virtual void Play(Vector3 position, float feedbacksIntensity = 1.0f)
        {
            if (Active) CustomPlayFeedback(position, feedbacksIntensity);
        }

        public virtual void Stop(Vector3 position, float feedbacksIntensity = 1.0f) => CustomStopFeedback(position, feedbacksIntensity);

        public virtual void ResetFeedback() => CustomReset();

        protected virtual void CustomInitialization(GameObject owner) { }
        protected abstract void CustomPlayFeedback(Vector3 position, float feedbacksIntensity = 1.0f);
        protected virtual void CustomStopFeedback(Vector3 position, float feedbacksIntensity = 1.0f) { }
        protected virtual void CustomReset() { }
    }

    public class MMFeedbacks : MonoBehaviour
    {
        public enum InitializationModes { Script, Start, Awake }

        public List<MMFeedback> Feedbacks = new List<MMFeedback>();
        public InitializationModes InitializationMode = InitializationModes.Start;

        bool initialized;

        protected virtual void Awake() { if (InitializationMode == InitializationModes.Awake) Initialization(); }
        protected virtual void Start() { if (InitializationMode == InitializationModes.Start && !initialized) Initialization(); }

        // Collects the feedback components on this object (besides the listed ones) and initializes each with this owner.
        public virtual void Initialization()
        {
            foreach (var f in GetComponents<MMFeedback>()) if (!Feedbacks.Contains(f)) Feedbacks.Add(f);
            Feedbacks.RemoveAll(f => f == null);
            foreach (var f in Feedbacks) f.Initialization(gameObject);
            initialized = true;
        }

        public virtual void PlayFeedbacks()
        {
            if (!initialized) Initialization();
            var position = transform.position;
            // Every active feedback plays at once with intensity 1; Feel also applies each
            // feedback's chance, initial delay, cooldown and repeats, and the player's own
            // intensity.
            foreach (var f in Feedbacks.ToArray()) if (f != null) f.Play(position, 1f);
        }

        public virtual void StopFeedbacks()
        {
            var position = transform.position;
            foreach (var f in Feedbacks.ToArray()) if (f != null) f.Stop(position, 1f);
        }
    }
}

namespace MoreMountains.Tools
{
    public class MMTween
    {
        public enum MMTweenCurve { LinearTween }
    }

    public class MMTweenType
    {
        public MMTween.MMTweenCurve MMTweenCurve;
        public MMTweenType(MMTween.MMTweenCurve newCurve) { MMTweenCurve = newCurve; }
    }

    // Fade requests for a fader with the given ID; the host observes them through OnTrigger.
    public struct MMFadeInEvent
    {
        public float Duration;
        public MMTweenType Curve;
        public int ID;
        public bool IgnoreTimeScale;
        public Vector3 WorldPosition;

        public static event Action<MMFadeInEvent> OnTrigger;

        /// <summary>
        /// Nothing fades here: the event only reaches OnTrigger subscribers, whereas in Feel an
        /// MMFader whose ID matches listens for it and runs the fade.
        /// </summary>
        public static void Trigger(float duration, MMTweenType tween, int id = 0, bool ignoreTimeScale = true, Vector3 worldPosition = new Vector3())
            => OnTrigger?.Invoke(new MMFadeInEvent { Duration = duration, Curve = tween, ID = id, IgnoreTimeScale = ignoreTimeScale, WorldPosition = worldPosition });
    }

    public struct MMFadeOutEvent
    {
        public float Duration;
        public MMTweenType Curve;
        public int ID;
        public bool IgnoreTimeScale;
        public Vector3 WorldPosition;

        public static event Action<MMFadeOutEvent> OnTrigger;

        public static void Trigger(float duration, MMTweenType tween, int id = 0, bool ignoreTimeScale = true, Vector3 worldPosition = new Vector3())
            => OnTrigger?.Invoke(new MMFadeOutEvent { Duration = duration, Curve = tween, ID = id, IgnoreTimeScale = ignoreTimeScale, WorldPosition = worldPosition });
    }
}
