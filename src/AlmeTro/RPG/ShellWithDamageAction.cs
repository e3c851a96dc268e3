/*
 * Grants a timed shell to the owner's Health, keyed by the talent id, whenever a damage event with
 * positive damage passes through. Awake caches that Health, so OwnerProxy must already be set when
 * Awake runs.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using TalvoNo;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class ShellWithDamageAction : TalvoNo.Action
    {
        [SerializeField] public bool canScale;
        [SerializeField] public bool isFlat;
        [SerializeField] public float shieldGain;
        [SerializeField] public float duration;

        private Health _health;
        
        private void Awake()
        {
            if (OwnerProxy.gameObject.TryGetComponent(out Health health))
            {
                _health = health;
            }
        }

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);

            DamageAction damage = action as DamageAction;

            if (damage == null)
                return;
            
            if (damage.damage.Current <= 0)
            {
                return;
            }
            
            // With canScale on and isFlat off, 50 damage at a level value of 20 gives 50 * 20 /
            // 100 = 10 shell. With canScale off and isFlat off, shieldGain is also divided by 100.
            float gain = shieldGain;

            if (canScale)
            {
                gain = damage.damage.Current * OwnerTalent.LevelValue<float>();
            }

            if (!isFlat)
            {
                gain = gain / 100;
            }

            _health.AddShell(gain, duration, talentId);
        }
    }
}
