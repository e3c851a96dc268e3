/*
 * When acted on, raises each of the hero's non-null Ability talents whose grade equals
 * talentGrade, calling LevelUp once per level.
 */
using TalvoNo;
using AlmeTro.RPG;
using JALMEFEN.ActionPipelineSystem;

namespace Game.Scripts.Talents.Actions {
	public class AbilityUpgradeAction : Action{

		public int levelCount;
		public Grade talentGrade;

		public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			base.Act(talentId, action, proxy, isEmitter, handler, hook);

			foreach (var talent in Hero.Instance.TalentProxy.talents.FindAll(t => t != null && t.talentType == TalentType.Ability && t.talentGrade == talentGrade))
			{
				// A levelCount of zero or less leaves the talents unchanged. A levelCount of 2
				// calls LevelUp twice on each matching talent.
				for (int i = 0; i < levelCount; i++)
				{
					talent.LevelUp();
				}
			}
		}
	}
}
