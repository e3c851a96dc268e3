/*
 * Runs a repeating timed event through a singleton component. Start schedules StartBloodRain after
 * bloodRainCooldown seconds. If ScarletScale.Instance.currentCorruptionLevel is above 8,
 * StartBloodRain sets IsBloodRainHappening, plays the particles and audio, adds percentage debuffs
 * to the hero's MoveSpeed and PhysicalPower, and schedules StopBloodRain. StopBloodRain clears the
 * flag, removes the debuffs, hides the effects and schedules the next attempt. Other components
 * read IsBloodRainHappening through Instance.
 */
using JALMEFEN.Stats;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
    public class BloodRainEvent : MonoBehaviour
    {
        public static BloodRainEvent Instance;
        public int minutesToStartBloodRain = 1;
        /// <summary>
        /// Measured in minutes because StartBloodRain multiplies it by 60, so the default 2 gives
        /// 120 seconds of rain.
        /// </summary>
        public float bloodRainDuration = 2f;
        public ParticleSystem bloodRainParticle;
        public bool IsBloodRainHappening = false;
        /// <summary>
        /// Seconds to wait before each attempt, at 60 per minute, so the default of 1 gives 60
        /// seconds.
        /// </summary>
        public float bloodRainCooldown => 60 * minutesToStartBloodRain;

        /// <summary>
        /// RemoveDebuffsFromHero removes modifiers by this key and the next one, so they must match
        /// the keys PutDebuffsOnHero adds.
        /// </summary>
        private string speedDebuffName = "blood_rain_speed_debuff";

        private string damageDebuffName = "blood_rain_damage_debuff";

        private AudioSource _audioSource;


        private void Start()
        {
            _audioSource = GetComponent<AudioSource>();
            Instance = this;
            IsBloodRainHappening = false;
            // Hides the particle object and silences the audio from the start, so nothing plays
            // before the first rain.
            StopBloodRainFX();
            Invoke(nameof(StartBloodRain), bloodRainCooldown);
        }

        private void StopBloodRainFX()
        {
            bloodRainParticle.gameObject.SetActive(false);
            bloodRainParticle.Stop();
            _audioSource.Stop();
        }

        void StopBloodRain()
        {
            IsBloodRainHappening = false;
            RemoveDebuffsFromHero();
            Invoke(nameof(StartBloodRain), bloodRainCooldown);

            StopBloodRainFX();
        }

        private void StartBloodRain()
        {
            // The check is strictly greater than 8, while CurseManager only skips its roll below
            // 8.
            if (ScarletScale.Instance.currentCorruptionLevel > 8)
            {
                IsBloodRainHappening = true;
                Invoke(nameof(StopBloodRain), bloodRainDuration * 60f);
                StartBloodRainFX();
                PutDebuffsOnHero();
            }
          
        }

        private void PutDebuffsOnHero()
        {
            // Adds -7% move speed and -5% physical power as percentage modifiers, each tagged with
            // its key so it can be removed later.
            Hero.Instance.Stats.GetFloatStat("MoveSpeed").AddModifier(new AttributeModifier(-7f, speedDebuffName, 0, AttributeType.Percentage));
            Hero.Instance.Stats.GetFloatStat("PhysicalPower").AddModifier(new AttributeModifier(-5f, damageDebuffName, 0, AttributeType.Percentage));
        }

        private void RemoveDebuffsFromHero()
        {
            Hero.Instance.Stats.GetFloatStat("MoveSpeed").RemoveModifier(speedDebuffName);
            Hero.Instance.Stats.GetFloatStat("PhysicalPower").RemoveModifier(damageDebuffName);
        }

        private void StartBloodRainFX()
        {
            bloodRainParticle.gameObject.SetActive(true);
            bloodRainParticle.Play();
            _audioSource.Play();
        }
    }
}
