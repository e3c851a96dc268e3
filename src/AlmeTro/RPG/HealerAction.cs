/*
 * Applies a healing or max-health effect to the hero's Health whenever the owning talent acts or
 * gains a level. Execute may first refresh value from the talent level, then, depending on modify,
 * adds a max-health modifier tagged with id, heals a flat amount, or heals a percentage of max
 * health; a proximity quantity can multiply the first two. Dispose removes the max-health modifier
 * by that same id.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using System.Collections.Generic;
using UnityEngine;
using GartaRel;
using System;

namespace AlmeTro.RPG
{
    public class HealerAction : TalvoNo.Action
    {
        public bool canScale, talentScale, actionScale;
        public List<float> scale;
        public float value;
        public ModifierType modify;
        public JALMEFEN.Stats.AttributeType type;
        public bool useProximity, fillHp;
        public enum ModifierType { Max, Current, Rebirth }
        public ProximityCheckAction proximityAction;
        private Health _health;
        private bool full = false;

        /// <summary>
        /// Caches Health once, so Hero.Instance must already exist when this component wakes.
        /// </summary>
        private void Awake()
        {
            _health = Hero.Instance.gameObject.GetComponent<Health>();
        }
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            Execute();
        }

        public void Execute()
        {
            if (canScale)
            {
                OwnerTalent.TalentLevelCheck();
                if (talentScale)
                {
                    value = OwnerTalent.LevelValue<float>();
                }
                else if (actionScale)
                {
                    // Indexes by raw talent level, so scale needs an entry for every reachable
                    // level; level 2 reads scale[2].
                    value = scale[OwnerTalent.talentLevel];
                }
            }

            switch (modify)
            {
                case ModifierType.Max:
                    float maxAmount = value;
                    // A negative quantity is skipped and value is kept; a quantity of 0 gives 0,
                    // and the method returns without adding a modifier.
                    if (useProximity && proximityAction.quantity >= 0)
                    {
                        maxAmount *= proximityAction.quantity;
                    }
                    if (maxAmount <= 0)
                        return;
                    _health.Attribute.AddModifier(new JALMEFEN.Stats.AttributeModifier(maxAmount, id, 0, type));
                    
                    try 
                    {
                        if (fillHp)
                            _health.Add(10000, false, false, true);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                    break;
                case ModifierType.Current:
                    float currentAmount = value;
                    // Here the quantity always multiplies, so a zero or negative quantity makes
                    // the amount non-positive and nothing is healed.
                    if (useProximity)
                    {
                        currentAmount *= proximityAction.quantity;
                    }
                    if (currentAmount <= 0)
                        return;
                    _health.Add(currentAmount, true, false, true);
                    break;
                case ModifierType.Rebirth:
                    // Value is a percentage here: with Max 200 and value 25, this heals 200 * 25 /
                    // 100 = 50.
                    _health.Add((_health.Attribute.Max * value) / 100, true, false, true);
                    break;
            }
        }

        /// <summary>
        /// Reruns Execute, so in Max mode each level-up calls AddModifier again with the same id.
        /// </summary>
        public override void OnLevelIncrement()
        {
            Execute();
        }

        public override void Dispose()
        {
            base.Dispose();
            if (modify == ModifierType.Max)
            {
                // Only Max leaves a lasting modifier; heals from Current and Rebirth are not
                // reverted.
                _health.Attribute.RemoveModifier(id);
            }
        }
    }
}
