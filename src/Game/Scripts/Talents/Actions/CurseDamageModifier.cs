/*
 * Adds to each damage action a modifier of value times the affix handler's current curse level;
 * other actions pass through unchanged.
 */
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using GartaRel;

namespace Game.Scripts.Talents.Actions {
	public class CurseDamageModifier : Action
	{
		public bool canScale;
		public float value;
		public AttributeType type;

		public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			base.Act(talentId, action, proxy, isEmitter, handler, hook);
			if (!(action is DamageAction))
			{
				return;
			}
			DamageAction dmgAction = (DamageAction)action;
			if (canScale)
			{
				value = OwnerTalent.LevelValue<float>();
			}

			// A curse level of 0 gives a modifier of size zero. A level of 3 with a value of 2
			// gives 6.
			int curseLvl = AffixHandler.Instance.currentCurseLevel;
			dmgAction.damage.AddModifier(new AttributeModifier(value * curseLvl, talentId, 0, type));
		}
	}
}
