/*
 * Rewrites the owning talent's description each time it is acted on. The shown per-charge damage
 * is the mirror's base damage plus the current value of its damage bonus, so a base of 10 with a
 * bonus of 5 reads 15.
 */
using GartaRel.Masteries;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;

namespace Game.Scripts.Talents.Actions{
	public class AlchemicalMirrorDescription : Action{
		
		public override void Act (string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			base.Act (talentId, action, proxy, isEmitter, handler, hook);
			float dmg = AlchemicalMirror.Instance.baseDmg + AlchemicalMirror.Instance._damageBonus.Current;
			OwnerTalent.description = "The next activated Mastery consumes a charge and is replicated. "+
				$"When you take damage, each charge deals {dmg} Magical Damage to the attacker.";
		}
	}
}
