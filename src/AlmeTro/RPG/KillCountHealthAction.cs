/*
 * Counts DeathActions and, on every killCount-th one, either raises the hero's max health or heals
 * it. The amount comes from value, the level value or a scale entry, and is refreshed on every
 * death, even between payouts. The hero's Health is fetched in Start, and _cache holds the kills
 * since the last payout.
 */
using TalvoNo;
using Sirenix.OdinInspector;
using JALMEFEN.Stats;
using GartaRel;
using System.Collections.Generic;
using UnityEngine;
using AlmeTro.ActionPipelineActions;



namespace AlmeTro.RPG
{
    public class KillCountHealthAction : Action
    {
        public int killCount;
        public bool canScale;
        public bool talentScale, actionScale;
        public List<float> scale;
        public float value;
        public bool hpPercentageHeal;

        public HealthModifierAction.ModifierType modify;
        public JALMEFEN.Stats.AttributeType type;
        private int _cache;
        private Health _health;

        void Start()
        {
            _health = Hero.Instance.gameObject.GetComponent<Health>();
            _cache = 0;
        }

        public override void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter, JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);

            // Other action types are ignored and not counted.
            if (!(action is DeathAction))
                return;

            if (canScale)
            {
                OwnerTalent.TalentLevelCheck();
                if (talentScale)
                {
                    value = OwnerTalent.LevelValue<float>();
                }
                if (actionScale)
                {
                    value = scale[OwnerTalent.talentLevel];
                }
            }
            _cache++;
            // Example: killCount 3 pays out on the 3rd, 6th and 9th deaths, while killCount 0 or 1
            // pays out on every death.
            if (_cache >= killCount)
            {
                // The count resets before the value check, so a non-positive value still uses up
                // the kills.
                _cache = 0;
                switch (modify)
                {
                    case HealthModifierAction.ModifierType.Max:
                        if (value <= 0)
                            return;
                        // Calls AddModifier under this action's id, then heals by the same raw
                        // value.
                        _health.Attribute.AddModifier(new JALMEFEN.Stats.AttributeModifier(value, id, 0, type));
                        _health.Add(value, true, false, true);
                        break;
                    case HealthModifierAction.ModifierType.Current:
                        if (value <= 0)
                            return;

                        if (hpPercentageHeal)
                        {
                            // Example: max 250 and value 4 heal 10.
                            Ambulance.Instance.DealHealing(_health.Attribute.Max * (value / 100), OwnerTalent.id, OwnerProxy.gameObject, _health.gameObject, true, false);
                        }
                        else
                        {
                            // The fifth argument is true only for values of 1 or more.
                            Ambulance.Instance.DealHealing(value, OwnerTalent.id, OwnerProxy.gameObject, _health.gameObject, value >= 1, false);
                        }
                        break;
                }
            }
        }
    }
}
