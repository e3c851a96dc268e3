/*
 * Raises two of the owner's float stats, targetStat and targetStat2, by an amount multiplied by
 * the number of owner talents whose id contains "flask". Both modifiers are tagged with _tempId so
 * they can be found again. Dispose removes them, and so does Deny unless ignoreDeny is set.
 */
using System.Linq;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Stats;
using AlmeTro.RPG;
using TalvoNo;

namespace Game.Scripts.Talents.Actions {
	public class ChemicalFlux : Action {
		public bool canScale;
		public bool ignoreDeny;
		public new bool remove;
		public bool ignoreLevelIncrement;
		public float value;
		public TOSRpg.ExistingStats targetStat;
		public TOSRpg.ExistingStats targetStat2;
		public AttributeType type;
		public FloatStat stat;
		public FloatStat stat2;

		public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			base.Act(talentId, action, proxy, isEmitter, handler, hook);
			Execute();
		}

		private void Execute()
		{
			int flaskCount = OwnerProxy.talents.FindAll(t => t != null && t.id.Contains("flask")).Count();
			stat = OwnerProxy.gameObject.GetComponent<Stats>().GetFloatStat(targetStat.ToString());
			stat2 = OwnerProxy.gameObject.GetComponent<Stats>().GetFloatStat(targetStat2.ToString());
			if (canScale)
			{
				value = OwnerTalent.LevelValue<float>();
			}
			float amount = value;
			// With no flasks the plain value is used, not zero. A value of 4 gives 12 with 3
			// flasks and 4 with none.
			if(flaskCount > 0){
				amount *= flaskCount;
			}
			// Without remove, each Act adds another modifier under the same _tempId beside the
			// earlier one.
			if (remove)
			{
				stat.RemoveModifier(_tempId);
				stat2.RemoveModifier(_tempId);
			}
			stat.AddModifier(new AttributeModifier(amount, _tempId, 0, type));
			stat2.AddModifier(new AttributeModifier(amount, _tempId, 0, type));
		}

		public override void Dispose()
		{
			base.Dispose();
			base.Dispose();
			// These null checks cover a Dispose that runs before any Act has looked up the stats.
			if (stat != null)
			{
				stat.RemoveModifier(_tempId);
			}
			if (stat2 != null)
			{
				stat2.RemoveModifier(_tempId);
			}
		}

		public override void Deny(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			base.Deny(talentId, action, proxy, isEmitter, handler, hook);
			if (ignoreDeny)
			{
				return;
			}
			// Deny looks the stats up on the proxy argument, not on OwnerProxy as Execute does.
			stat = proxy.gameObject.GetComponent<Stats>().GetFloatStat(targetStat.ToString());
			stat.RemoveModifier(_tempId);
			stat2 = proxy.gameObject.GetComponent<Stats>().GetFloatStat(targetStat2.ToString());
			stat2.RemoveModifier(_tempId);
		}
	}
}
