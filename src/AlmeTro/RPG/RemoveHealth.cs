/*
 * Takes health from a unit in one of three ways when the pipeline fires: a negative modifier on
 * the maximum, a direct hit on current health, or a hit derived from maximum health. The target is
 * the hero's Health, fetched once in Awake, unless getHealthFromTalentOwner is set; then Act reads
 * it from the owning proxy on each call. Execute can first replace value with a level-based
 * amount.
 */
using JALMEFEN.ActionPipelineSystem;
using Dravirel.Helpers;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using TalvoNo;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class RemoveHealth : Action
    {
        public bool                canScale;
        public bool                talentScale;
        public bool                actionScale;
        public    System.Collections.Generic.List<float> scale;
        public    float            value;
        public    RemoveModifierType modify;
        public    AttributeType    type;
        public    bool             useProximity;
        public    bool             fillHp;
        public    ProximityCheckAction proximityAction;
        private   Health _health;

        [SerializeField] public bool getHealthFromTalentOwner;

        public enum RemoveModifierType
        {
            Max,
            Current,
            BasedOnMaxHp
        }
        
        private void Awake()
        {
            if (!getHealthFromTalentOwner)
            {
                _health = Hero.Instance.gameObject.GetComponent<Health>();
            }

            // A fresh runtime number becomes this action's id, which tags the maximum-health
            // modifier added below.
            id = AutoIncrement.GetUniqueRuntimeNumber().ToString();
        }

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            if (getHealthFromTalentOwner)
            {
                _health = OwnerProxy.GetComponent<Health>();
            }
            
            Execute();
        }

        public void Execute()
        {
            // Scaling overwrites the value field itself, so the new amount persists into later
            // calls. actionScale indexes scale by talent level, so the list needs an entry for
            // every reachable level.
            if (canScale)
            {
                OwnerTalent.TalentLevelCheck();

                if (talentScale)
                {
                    value = OwnerTalent.LevelValue<float>();
                }
                else if (actionScale)
                {
                    value = scale[OwnerTalent.talentLevel];
                }
            }
            
            switch (modify)
            {
                case RemoveModifierType.Max:

                    if (value <= 0)
                        return;

                    _health.Attribute.AddModifier(new AttributeModifier(-value, id, 0, type));

                    break;

                case RemoveModifierType.Current:

                    if (value <= 0)
                        return;

                    _health.RemoveHealth(value);
                    break;

                case RemoveModifierType.BasedOnMaxHp:

                    // A maximum of 200 gives maxHp 2, and a value of 3 then removes 3 * (2 + 1) =
                    // 9. Unlike the other two branches, this one applies a zero or negative value
                    // as well.
                    float maxHp    = _health.Attribute.Max / 100;
                    float modifier = value * (maxHp + 1);

                    _health.RemoveHealth(modifier);

                    break;
            }
            
        }
    }
}
