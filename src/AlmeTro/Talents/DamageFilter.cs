/*
 * Compares a damage action's current damage with a threshold and passes or blocks it. The
 * threshold is either the fixed value or a percentage of the proxy's Health, maximum or current;
 * when scaling, the percentage comes from the owning talent's level value, and compareCurrent
 * replaces the threshold with current health itself. Validate rejects non-damage actions and then
 * routes to CheckDamage or CompareWithHealth, which both switch on operation.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using TalvoNo;
using UnityEngine;

namespace AlmeTro.Talents
{
    public class DamageFilter : Filter
    {
        [SerializeField]
        private float value;
        [SerializeField]
        private bool compareWithHealth;
        [SerializeField]
        public bool compareMax;
        [SerializeField]
        public bool compareCurrent;
        private AlmeTro.RPG.Health _health;
        private float _threshHold;

        public Signal operation;

        public bool canScale;
        
        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            // Health is looked up on every call but is only read when compareWithHealth is set.
            _health = proxy.gameObject.GetComponent<AlmeTro.RPG.Health>();
            var dmgAct = action as DamageAction;
            if (dmgAct == null)
            {
                return false;
            }

            if (!compareWithHealth)
            {
                // Without health comparison, value is an absolute damage amount rather than a
                // percentage.
                return CheckDamage(dmgAct);
            }

            return CompareWithHealth(_health, dmgAct, canScale);
        }

        private bool CompareWithHealth(AlmeTro.RPG.Health health, DamageAction dmgAct, bool scale)
        {
            float threshHold;
            if (compareMax)
            {
                // Example: max health 200 and value 25 give a threshold of 200 * (25 / 100) = 50,
                // so a 60-damage hit passes under GreaterThan.
                threshHold = scale ? health.Attribute.Max * (ownerTalent.LevelValue<float>() / 100) : health.Attribute.Max * (value / 100);
            }
            else
            {
                threshHold = scale ? health.Attribute.Current * (ownerTalent.LevelValue<float>() / 100) : health.Attribute.Current * (value / 100);
            }

            //used for compare max or compare normal. but not at the same tima
            _threshHold = threshHold;
            //used when this talents is counting so it can be used with something like: higher than my current hp
            if (compareCurrent)
            {
                _threshHold = health.Attribute.Current;
            }
            switch (operation)
            {
                case Signal.GreaterThan:
                    return dmgAct.damage.Current > _threshHold;
                
                case Signal.LessThan:
                    return dmgAct.damage.Current < _threshHold;
                
                case Signal.GreaterOrEqualTo:
                    return dmgAct.damage.Current >= _threshHold;
                
                case Signal.LessOrEqualTo:
                    return dmgAct.damage.Current <= _threshHold;
            }

            // An operation with no case here lets the action pass, as it does in CheckDamage.
            return true;
        }
        
        private bool CheckDamage(DamageAction dmgAct)
        {
            switch (operation)
            {
                case Signal.GreaterThan:
                    return dmgAct.damage.Current > value;
                
                case Signal.LessThan:
                    return dmgAct.damage.Current < value;
                
                case Signal.GreaterOrEqualTo:
                    return dmgAct.damage.Current >= value;
                
                case Signal.LessOrEqualTo:
                    return dmgAct.damage.Current <= value;
            }

            return true;
        }
    }
}
