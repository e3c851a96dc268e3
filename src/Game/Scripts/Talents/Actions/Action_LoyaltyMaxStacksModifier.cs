/*
 * Raises another talent's maxStacks according to the hero's chosen stat. Awake finds the Talent on
 * talentObj, keeps its original maxStacks and subscribes to ScarletLevel's level-up event. Execute
 * then recomputes the cap on every Act and every level-up. Dispose restores the original cap and
 * unsubscribes, and OnDestroy also unsubscribes.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;
using Hero = AlmeTro.RPG.Hero;

namespace Game.Scripts.Talents.Actions
{
    public class LoyaltyMaxStacksModifierAction : Action
    {
        public int newStacks;
        public int loyaltyAmount;
        public TOSRpg.ExistingStats targetStat;
        public GameObject talentObj;
        private Talent talentData;
        private int baseStacks;

        private void Awake()
        {
            // Without a Talent component, talentData stays null, no subscription is made, and
            // Execute does nothing.
            if (!talentObj.TryGetComponent(out Talent talent))
            {
                return;
            }
            
            talentData = talent;
            // Stored once here, so every recomputation starts from the cap the talent had at
            // Awake.
            baseStacks = talentData.maxStacks;
            GartaRel.ScarletLevel.Instance.OnLevelUp += ScarletLevel_Execute;
        }

        private void ScarletLevel_Execute(int obj)
        {
            Execute();
        }

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            Execute();
        }

        private void Execute()
        {
            if (talentData == null)
            {
                return;
            }
            
            float result = Hero.Instance.Stats.GetFloatStat(targetStat.ToString()).Current;
            
            // Below one loyaltyAmount, the cap is left as it is rather than reset to baseStacks.
            if (result < loyaltyAmount)
            {
                return;
            }

            var multiplier =  result/ loyaltyAmount;
            // The multiplier is not floored before scaling. Example: stat 250, loyaltyAmount 100
            // and newStacks 2 give floor(2 × 2.5) = 5, so the cap becomes baseStacks + 5.
            var targetAmount = Mathf.FloorToInt(newStacks * multiplier);
            talentData.maxStacks = baseStacks + targetAmount;
        }

        public override void Dispose()
        {
            base.Dispose();
            GartaRel.ScarletLevel.Instance.OnLevelUp -= ScarletLevel_Execute;
            talentData.maxStacks = baseStacks;
        }

        private void OnDestroy()
        {
            GartaRel.ScarletLevel.Instance.OnLevelUp -= ScarletLevel_Execute;
        }
    }
}
