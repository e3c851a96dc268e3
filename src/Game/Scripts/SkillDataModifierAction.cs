/*
 * Passes each Act call straight through to the base Action, with no behaviour of its own.
 */
using JALMEFEN.ActionPipelineSystem;
using AlmeTro.RPG;
using TalvoNo;

namespace Game.Scripts {
	public class SkillDataModifierAction : Action{
		private SkillNonRegular snr;
		public override void Act (string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			base.Act(talentId, action, proxy, isEmitter, handler, hook);
		}
	}
}
