/*
 * A pipeline action whose Act does nothing; its buff is driven through the static Instance set in
 * Start. AddBuff puts a modifier with the owner talent's level value on both PhysicalPower and
 * MagicPower. RemoveBuff strips it from both stats, and RemoveBuffTimed schedules that removal
 * after a delay.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Stats;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// Action to be used in the Holy Encouragement talent that buffs a stat to the palayer for a certain time 
    /// </summary>
    public class HolyEncouragementAction : Action
    {
        public static HolyEncouragementAction Instance;
        /// <summary>
        /// One modifier id marks the buff on both stats and is used by both adding and removing.
        /// </summary>
        string attributeName = "hea";
        
        private void Start()
        {
            Instance = this;
        }

        public void AddBuff()
        {
            var physAttr = Hero.Instance.Stats.GetFloatStat("PhysicalPower");
            var magAttr = Hero.Instance.Stats.GetFloatStat("MagicPower");
            
            // If either stat already carries the id, nothing is added, so repeated calls do not
            // stack.
            if (physAttr.HasModifier(attributeName))
                return;

            if (magAttr.HasModifier(attributeName))
                return;
            
            // The level value is read as an int; a value of 5 adds +5 to each stat.
            var value = OwnerTalent.LevelValue<int>();
            
            physAttr.AddModifier(new AttributeModifier(value, attributeName));
            magAttr.AddModifier(new AttributeModifier(value, attributeName));
        }

        public void RemoveBuff()
        {
            Hero.Instance.Stats.GetFloatStat("PhysicalPower").RemoveModifier(attributeName);
            Hero.Instance.Stats.GetFloatStat("MagicPower").RemoveModifier(attributeName);
        }

        public void RemoveBuffTimed(float time)
        {
            // Invoke goes by method name, so two calls schedule two removals.
            Invoke(nameof(RemoveBuff),time);
        }
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler,
            LifeCycleHook hook)
        {
        }
    }
}
