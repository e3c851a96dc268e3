/*
 * Fuses dark servants into one anomaly summon. When at least amountToTrigger allies with id
 * "darkservant" exist and the summon slots are not over their limit, the first three are killed.
 * The anomaly then spawns two to five units from the hero, takes the first servant's max health
 * and physical power as its base, gains percentage modifiers from the talent level and the curse
 * level, and is registered with the summon manager. An "ally-join" message follows each kill and
 * the new summon. The acting flag turns away calls made while a fusion is running.
 */
using System;
using System.Linq;
using com.ootii.Messages;
using GartaRel;
using AlmeTro.RPG;
using Unity.Mathematics;
using UnityEngine;
using TalvoNo;
using JALMEFEN.Stats;
using JALMEFEN.Math;
using Action = TalvoNo.Action;

namespace Game.Scripts.Talents.Actions
{
    public class TheAnomaly : Action
    {
        public GameObject anomalyPrefab;
        public float amountToTrigger;
        public int slotCost;
        public int curseBonus;
        
        float _darkServantHp;
        float _darkServantDmg;
        public bool acting;
        
        
        public override void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter,
            JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            if (acting) return;
            var scarletSummonManager = ScarletSummonManager.Instance;
            // slotCost appears on both sides and cancels, so this returns only when the current
            // summon count exceeds the maximum. Example: max 5, current 6 and slotCost 2 give 1 <
            // 2, so it returns.
            if (scarletSummonManager.MaxSize(GartaRel.AllyType.Summon).Current - scarletSummonManager.CurrentSize(GartaRel.AllyType.Summon).Current + slotCost <  slotCost) return;
            // This is the opposite of the previous check, so past that return it always holds.
            if (!acting && scarletSummonManager.MaxSize(GartaRel.AllyType.Summon).Current - scarletSummonManager.CurrentSize(GartaRel.AllyType.Summon).Current + slotCost >=  slotCost)
            {
                var minions = Hero.Instance.TalentProxy.Relationships.FindAll(s=>s!= null && s.gameObject.GetComponent<Ally>().intlID == "darkservant").ToList();
                if (minions.Count < amountToTrigger || acting) return;
                acting = true;
                // Read before the kills below, while the first servant is still alive.
                _darkServantHp = minions[0].GetComponent<Health>().Attribute.Max;
                _darkServantDmg = minions[0].GetComponent<Stats>().GetFloatStat("PhysicalPower").Current;
                
                minions[0].gameObject.GetComponent<Health>().Kill();
                MessageDispatcher.SendMessage("ally-join");
                
                minions[1].gameObject.GetComponent<Health>().Kill();
                MessageDispatcher.SendMessage("ally-join");
                
                minions[2].gameObject.GetComponent<Health>().Kill();
                MessageDispatcher.SendMessage("ally-join");
                
                var summon = Instantiate(anomalyPrefab, Hero.Instance.transform.position + PXMath.RandomTorusPoint(2, 5), quaternion.identity);
                
                summon.GetComponent<Health>().Attribute.SetBase(_darkServantHp);
                summon.GetComponent<Stats>().GetFloatStat("PhysicalPower").SetBase(_darkServantDmg);
                
                // Both level modifiers are tagged with this action's id and are FlatPercentage.
                summon.GetComponent<Health>().Attribute.AddModifier(new AttributeModifier(OwnerTalent.LevelValue<float>(), id, 0, AttributeType.FlatPercentage));
                summon.GetComponent<Stats>().GetFloatStat("PhysicalPower").AddModifier(new AttributeModifier(OwnerTalent.LevelValue<float>(), id, 0, AttributeType.FlatPercentage));
                
                // The health curse modifier uses the curse level from before UpdateCurseLevel, and
                // the physical power modifier uses the level after it, so the two can differ.
                summon.GetComponent<Health>().Attribute.AddModifier(new AttributeModifier(curseBonus * AffixHandler.Instance.currentCurseLevel, id, 0, AttributeType.FlatPercentage));
                // Restore comes after the health modifiers, so the anomaly starts at its raised
                // maximum.
                summon.GetComponent<Health>().Restore();
                AffixHandler.Instance.UpdateCurseLevel();
                summon.GetComponent<Stats>().GetFloatStat("PhysicalPower").AddModifier(new AttributeModifier(curseBonus * AffixHandler.Instance.currentCurseLevel, id, 0, AttributeType.FlatPercentage));
                
                ScarletSummonManager.Instance.AddSummon(summon.GetComponent<Ally>());
                MessageDispatcher.SendMessage("ally-join");
                acting = false;
            }
            
        }
        
    }
    
}
