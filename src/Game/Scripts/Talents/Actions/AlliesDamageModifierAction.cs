/*
 * Adds a modifier to each damage action it receives, sized by the number of summoned allies; other
 * actions are ignored.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using GartaRel;
using TalvoNo;

namespace Game.Scripts.Talents.Actions {
	public class AlliesDamageModifierAction : Action{
		public bool canScale;
		public float value;
		public AttributeType type;
		public override void Act (string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			if(!(action is DamageAction)) return;
			DamageAction dmgAction = (DamageAction) action;
			// With canScale, the talent's level value replaces value. A value of 2 with 3 current
			// summons adds a modifier of 6 under talentId.
			if(canScale)
				value = OwnerTalent.LevelValue<float>();
			int attackers = ScarletSummonManager.Instance.CurrentSize(AllyType.Summon).Current;
			dmgAction.damage.AddModifier(new AttributeModifier(value * attackers, talentId, 0, type));
		}
	}
}
