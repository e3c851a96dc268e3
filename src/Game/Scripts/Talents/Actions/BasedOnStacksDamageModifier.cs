/*
 * Adds a modifier to a damage action that scales with how many copies of talentID are held. The
 * copies are counted among the owner's talents when checkOwner is set, and otherwise among the
 * talents of the damage target's owner.
 */
using System.Linq;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using GartaRel;
using TalvoNo;

namespace Game.Scripts.Talents.Actions {
	public class BasedOnStacksDamageModifier : Action{
		public bool canScale;
		public string talentID;
		public float value;
		public AttributeType type;
		int multiplier;
		public bool checkOwner;

		public override void Act (string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			base.Act(talentId, action, proxy, isEmitter, handler, hook);
			if(!(action is DamageAction)) return;
			DamageAction dmgAction = (DamageAction) action;
			if(canScale)
				value = OwnerTalent.LevelValue<float>();
			if(checkOwner){
				multiplier = OwnerProxy.talents.Count(t => t != null && t.id == talentID);
			}else{
				multiplier = dmgAction.target.Owner.GetComponent<TalentProxy>().talents.Count(t => t != null && t.id == talentID);
			}
			// No modifier is added when there are no copies. A value of 5 with 3 stacks adds 15
			// under talentId.
			if(multiplier >= 1){
				dmgAction.damage.AddModifier(new AttributeModifier(value * multiplier, talentId, 0, type));
			}
		}
	}
}
