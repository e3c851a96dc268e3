/*
 * Applies one of three health changes to the hero's Health, or with getHealthFromTalentOwner to
 * the owner proxy's Health fetched on each Act. The change is a max-health modifier keyed by a
 * runtime-unique id, a heal through Ambulance, or a heal of a percent of max. Execute picks the
 * amount from value, the level value or a scale entry, then may multiply or replace it with the
 * talent's persistantValue. It runs on Act and on OnLevelIncrement, and Dispose removes the
 * modifier by the same id.
 */
using com.ootii.Messages;
using TalvoNo;
using System;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Stats;
using Dravirel.Helpers;
using GartaRel;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using AlmeTro.Talents;
using TMPro;
using GartaRel.UI;

namespace AlmeTro.RPG
{
    public class HealthModifierAction : TalvoNo.Action
    {
        public bool canScale;
        public bool talentScale, actionScale;
        public List<float> scale;
        public float value;
        public ModifierType modify;
        public JALMEFEN.Stats.AttributeType type;
        public bool fillHp;

        private Health _health;

        public bool getHealthFromTalentOwner;
        public bool LazarusRising;

        public bool usePersistantValue;
        public bool curseIncrease;
        public bool ignoreNegativeValueCheck;

        public float curseValue;

        public enum ModifierType
        {
            Max,
            Current,
            Rebirth,
        }
        private bool _full = false;
        private void Awake()
        {
            if (!getHealthFromTalentOwner)
            {
                _health = Hero.Instance.gameObject.GetComponent<Health>();
            }
            // The per-instance id keeps this action's modifier apart from others and is the key
            // Dispose removes.
            id = AutoIncrement.GetUniqueRuntimeNumber().ToString();
        }
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            if(getHealthFromTalentOwner)
            {
                _health = OwnerProxy.GetComponent<Health>();
            }

            Execute();
        }

        public void Execute()
        {
            // A local copy keeps scaling from overwriting the serialized value field.
            float value = this.value;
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
            if(LazarusRising)
            {
                // LazarusRising multiplies, and usePersistantValue then replaces the result
                // entirely when both are set.
                value *= OwnerTalent.persistantValue;
            }


            if (usePersistantValue)
            {
                value = OwnerTalent.persistantValue;
            }

            switch (modify)
            {
                case ModifierType.Max:
                    // ignoreNegativeValueCheck lets zero or negative values through for the Max
                    // case only; Current still requires a positive value.
                    if (!ignoreNegativeValueCheck && value <= 0)
                        return;

                    
                    if(curseIncrease)
                    {
                        int curseLevel = AffixHandler.Instance.currentCurseLevel;
                        // Example: value 5 at curse level 3 becomes 15, and curse level 0 gives a
                        // 0 modifier.
                        value *= curseLevel;
                    }


                    _health.Attribute.AddModifier(new JALMEFEN.Stats.AttributeModifier(value, id, 0, type));

                    // This is read after AddModifier, so Max already includes the new modifier.
                    // Example: Max 110 and value 10 give nextHp 11, and Current 55 then adds 11 *
                    // 55 / 99 ≈ 6.1.
                    float nextHp = ((_health.Attribute.Max) * (value / 100));
                    _health.Add(nextHp * (_health.Attribute.Current / (_health.Attribute.Max - nextHp)), false, true, false);

                    // Fill errors are logged so the modifier stays applied and the case still
                    // completes.
                    try
                    {
                        if (fillHp)
                            _health.Add(9000000, false, false, true);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                    break;
                case ModifierType.Current:
                    // The heal goes through Ambulance with the owner proxy as its source.
                    if (value <= 0)
                        return;

                    Ambulance.Instance.DealHealing(value, OwnerTalent.id, OwnerProxy.gameObject, _health.gameObject, true, false);
                    break;
                case ModifierType.Rebirth:
                    // Example: Max 300 and value 20 add 60; this case has no positivity check.
                    value = (_health.Attribute.Max * value) / 100;
                    _health.Add(value, true, false, true);
                    break;
            }
        }

        private void CallOnHeal(float value)
        {
            if (OwnerProxy is TOSTalentProxy proxy)
            {
                TOSTalentProxy p = (OwnerProxy as TOSTalentProxy);
                ActionPipelineActions.PipelinelessRawDataAction r = new ActionPipelineActions.PipelinelessRawDataAction("OnHeal", 0, this.gameObject, this.gameObject);
                r.SetNumber(value);
                try
                {
                    p.SimpleCallOnPostReceiveHealing(r);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        public override void OnLevelIncrement()
        {
            Execute();
        }

        public override void Dispose()
        {
            base.Dispose();
            // The null check covers a Dispose before any Health was set, for example with
            // getHealthFromTalentOwner and no Act yet.
            if(_health != null)
            {
                _health.Attribute.RemoveModifier(id);
            }
        }
    }
}
