/*
 * Keeps Vorax frozen as a static body while a mission runs, turning every hit the hero takes into
 * a drain particle that flies to the boss. The loop ends when the drain count reaches the limit,
 * when health Normalized drops to 60 or below, or when night falls. The last two endings remove
 * the mission and mark it completed, with a power debuff applied only by day. The routine then may
 * fade-teleport a distant hero, shakes the boss with stone sounds, wakes it, starts the music and
 * exits.
 */
using System.Collections;
using DG.Tweening;
using Lean.Pool;
using Dravirel.Helpers;
using JALMEFEN.Audio;
using JALMEFEN.DayCycle.Time;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using JALMEFEN.UI;
using GartaRel;
using GartaRel.Allies.Mission;
using GartaRel.Mission;
using AlmeTro;
using AlmeTro.RPG;
using UnityEngine;

namespace TALSAREL.States
{
    public class VoraxPetrified : AIState
    {
        public override StateType Type => StateType.Frozen;

        /// <summary>
        /// The hurtbox is read through Hero.Instance each time, so subscribing and unsubscribing
        /// reach the current hero's hurtbox.
        /// </summary>
        private Hurtbox _hurtbox => Hero.Instance.Hurtbox;
        
        private GameObject _particle;
        private VoraxMission _mission;
        private Health _health;
        private int _maxDrain;
        private float _shakingDuration;
        private float _exitTime;
        
        /// <summary>
        /// This count rises when a drain particle reaches the boss, not when the hit lands, so it
        /// lags each hit by the particle's flight time.
        /// </summary>
        public int DrainCounter;

        /// <summary>
        /// This is set only by the health or night ending. Exit reads it to decide whether to
        /// remove the mission itself.
        /// </summary>
        private bool _completed;
        
        private static readonly int Awake = Animator.StringToHash("Awake");
        
        public VoraxPetrified(GameObject particle, VoraxMission mission, Health health, float maxDrain, float shakingDuration, float exitTime, AIInstance instance, bool persistent = false) : base(instance, persistent)
        {
            _particle = particle;
            _mission = mission;
            _health = health;
            // The curve value is truncated, so 4.9 gives a limit of 4.
            _maxDrain = (int)maxDrain;
            _shakingDuration = shakingDuration;
            _exitTime = exitTime;
        }

        protected override void Enter()
        {
            base.Enter();
            AI.follower.enabled = false;
            Instance.canFlip = false;
            // A static body keeps the boss fixed for the whole petrified phase; Exit switches it
            // to Kinematic.
            AI.rb2d.bodyType = RigidbodyType2D.Static;
            _hurtbox.OnTakeDamage += OnHeroTakeDamage;
            MissionManager.Instance.AddMission(_mission);
        }

        public override IEnumerator Routine()
        {
            Enter();

            // The loop is polled once a frame through yield return 0.
            while (Instance.gameObject != null && DrainCounter < _maxDrain)
            {
                if (_health.Attribute.Normalized <= 60 || TimeCounter.Instance.IsNight)
                {
                    // The second argument is true by day and false at night, and the debuff below
                    // is likewise applied only by day.
                    MissionManager.Instance.RemoveMission(_mission, !TimeCounter.Instance.IsNight);

                    if (!TimeCounter.Instance.IsNight)
                    {
                     // Two -20 percentage modifiers tagged mission-debuff lower the boss's magic
                     // and physical power.
                     AI.stats.GetFloatStat("MagicPower").AddModifier(new AttributeModifier(-20, "mission-debuff", 0, AttributeType.Percentage));
                     AI.stats.GetFloatStat("PhysicalPower").AddModifier(new AttributeModifier(-20, "mission-debuff", 0, AttributeType.Percentage));   
                    }
                    _completed = true;
                    AudioManager.Play("vorax-death", "sfx");
                    break;
                }

                yield return 0;
            }
            
            // The spawner is disabled whichever way the loop ended.
            ScarletSpawner.Instance.enabled = false;
            
            // just teleport the player
            if (Vector3.Distance(AI.transform.position, Hero.Instance.transform.position) > 40)
            {
                // Beyond 40 units the screen fades out. A second later the hero is placed 10 units
                // below the boss, and the fade closes after another second.
                UIManager.Instance.Open("fade");
                yield return new WaitForSeconds(1);

                Hero.Instance.transform.position = AI.transform.position - new Vector3(0, 10);
                yield return new WaitForSeconds(1);
                UIManager.Instance.Close();
                yield return new WaitForSeconds(1);
            }
            
            GameManager.Instance.bossFightIsHappening = true;
            ScarletMusicChanger.Instance.Stop();
            AI.transform.DOShakePosition(_shakingDuration, Vector3.one * .3f);
            float counter = 0;
            // Random waits of 0.2 to 0.5 seconds are summed until they reach shakingDuration. With
            // 4 seconds that gives roughly 8 to 20 stone sounds, and the last wait can overshoot.
            while (counter < _shakingDuration)
            {
                AudioManager.Play(PickRandomStoneSound(), "sfx", 0, false, .33f, .1f, -1, 0, true);
                float wait = PXDice.Range(0.2f, 0.5f);
                yield return new WaitForSeconds(wait);
                counter += wait;
            }

            AI.animator.SetBool(Awake, true);
            // The total wait after waking is _exitTime plus one extra second before the music
            // starts: 3 seconds with the default 2.
            yield return new WaitForSeconds(_exitTime);
            
            yield return new WaitForSeconds(1);
            AudioManager.Play("vorax-music", "music", 0, true, .25f, 1);
            
            Exit();
        }

        public override void Exit()
        {
            base.Exit();
            AI.rb2d.bodyType = RigidbodyType2D.Kinematic;
            _hurtbox.OnTakeDamage -= OnHeroTakeDamage;
            // Exit shows the boss health bar, so it appears whichever way the phase ended.
            VoraxHealthBar.Instance.Init(_health, JALMEFEN.Language.Intl.Get("vorax-title", "Vorax, The Immortal", true));

            // When the loop ended by drain count, or Exit is called from elsewhere, _completed is
            // false and the mission is removed here with false.
            if (!_completed)
            {
                MissionManager.Instance.RemoveMission(_mission, false);
            }
        }

        private void OnHeroTakeDamage(Hurtbox hurtbox, float hitvalue)
        {
            GameObject particle = LeanPool.Spawn(_particle, Hero.Instance.transform.position, Quaternion.identity);
            // The particle moves at speed 10 toward the boss position read at spawn time. On
            // arrival it returns to the pool and the drain is counted.
            particle.transform.DOMove(Instance.transform.position, 10).SetSpeedBased().SetEase(Ease.InQuad).OnComplete(() =>
            {
                LeanPool.Despawn(particle);
                DrainCounter++;
            });
            AudioManager.Play("vorax-laugh", "sfx", 0, false, .5f,.66f, 0);
        }

        private string PickRandomStoneSound()
        {
            // GiveMe(50,3) chooses between the two stone sounds; when it returns false, the second
            // one plays.
            if (!PXDice.GiveMe(50,3))
            {
                return "vorax-stone-2";
            }

            return "vorax-stone-1";
        }
    }
}
