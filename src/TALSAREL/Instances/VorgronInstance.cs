/*
 * Runs the Vorgron boss with a single chasing state. Init hooks OnDeath to both its own death and
 * the hero's, builds VorgronChasing, starts it and injects affixes. OnDeath stops the boss music
 * and resumes the default music. It then plays a death sound if the boss died, or otherwise
 * removes the bridge mission when one exists.
 */
using TALSAREL.Data;
using TALSAREL.States;
using JALMEFEN.Audio;
using GartaRel;
using GartaRel.Allies.Mission;
using AlmeTro.RPG;

namespace TALSAREL.Instances
{
    public class VorgronInstance : AIInstance
    {
        private VorgronData _data;
        
        private VorgronChasing _chasing;
        
        private Health _health;

        public override void Init(AI ai)
        {
            base.Init(ai);
            _data = ai.data as VorgronData;

            _health = GetComponent<Health>();

            _health.OnDeath += OnDeath;
            Hero.Instance.Health.OnDeath += OnDeath;
            
            SetValues();

            DefaultState = _chasing;
            
            // SetValues must run first, since it creates the state assigned to DefaultState.
            Run(DefaultState, true);
            
            AffixHandler.Instance.InjectMobAffixes(gameObject);
        }

        private void OnDeath()
        {
            AudioManager.Stop("vorax-music");
            ScarletMusicChanger.Instance.Play();
            // When the hero dies while the boss is still alive, _health is not dead, so the else
            // branch runs.
            if (_health.isDead)
            {
                JALMEFEN.Audio.AudioManager.Play("vorgron-death", "sfx");   
            }
            else
            {
                // Both the spawner instance and its bridge mission are checked, since either may
                // be missing.
                if (ScarletSpawner.Instance != null && ScarletSpawner.Instance.bridgeMission != null)
                {
                    MissionManager.Instance.RemoveMission(ScarletSpawner.Instance.bridgeMission, true);
                }
            }
        }

        private void OnDestroy()
        {
            // The hero may already be destroyed, so it is checked before the handler is removed.
            if (Hero.Instance != null)
            {
                Hero.Instance.Health.OnDeath -= OnDeath;
            }
        }
        
        public override void SetValues()
        {
            _chasing = new VorgronChasing(ai.stats.GetFloatStat("MoveSpeed"), _health, _data.startDistanceFromPlayer, _data.entryMoveSpeed, _data.stoppedMoveSpeed, this, true);
        }
    }
}
