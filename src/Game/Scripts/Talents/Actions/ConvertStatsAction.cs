/*
 * Turns one stat into a modifier on another. The current value of compareStat, multiplied by value
 * as a percentage (or as a plain factor when flat is set), is added to targetStat under _tempId.
 * HP is read from the Health component's attribute, and other stats from Stats by enum name. The
 * conversion runs again on each Act and each level increment, and Dispose and Deny remove the
 * modifier.
 */
using System.Collections.Generic;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Stats;
using AlmeTro.RPG;
using TalvoNo;

namespace Game.Scripts.Talents.Actions{
	public class ConvertStatsAction : Action{
		public bool canScale;
		public bool ignoreDeny;
		public new bool remove;
		public bool flat;
		public bool talentScale, actionScale;
		public List<float> scale;
		public float value;
		public TOSRpg.ExistingStats compareStat;
		public FloatStat Stat1;
		public TOSRpg.ExistingStats targetStat;
		public FloatStat Stat2;
		public AttributeType type;
		public bool generateANewTempIDOnEachCall;
		
		public override void OnLevelIncrement()
		{
			base.OnLevelIncrement();
			Execute();
		}
		public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			base.Act(talentId, action, proxy, isEmitter, handler, hook);
			Execute();
		}

		public void Execute()
		{
			
			if (compareStat == TOSRpg.ExistingStats.HP)
			{
				Stat1 = OwnerProxy.gameObject.GetComponent<Health>().Attribute;
			}
			else
			{
				Stat1 = OwnerProxy.gameObject.GetComponent<Stats>().GetFloatStat(compareStat.ToString());
			}

			if (targetStat == TOSRpg.ExistingStats.HP)
			{
				Stat2 = OwnerProxy.gameObject.GetComponent<Health>().Attribute;
			}
			else
			{
				Stat2 = OwnerProxy.gameObject.GetComponent<Stats>().GetFloatStat(targetStat.ToString());
			}

			// If both talentScale and actionScale are set, actionScale wins. It indexes scale by
			// the current talent level, so scale needs an entry for each level the talent can
			// reach.
			if (canScale)
			{
				if (talentScale)
					value = OwnerTalent.LevelValue<float>();
				if (actionScale)
				{
					value = scale[OwnerTalent.talentLevel];
				}
			}

			// Without remove, each new run, including those after a level-up, adds another
			// modifier under _tempId.
			if (remove)
			{
				Stat2.RemoveModifier(_tempId);
			}

			float calcValue = Stat1.Current;
			float factor = value;
			// A compareStat of 200 with a value of 15 adds 30, or 3000 when flat is set.
			if (!flat) { factor /= 100; }
			var amount = calcValue * factor;

			Stat2.AddModifier(new AttributeModifier(amount, _tempId, 0, type));

		}

		public override void Dispose()
		{
			base.Dispose();
			if (Stat2 != null)
			{
				Stat2.RemoveModifier(_tempId);
			}
		}

		public override void Deny(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			base.Deny(talentId, action, proxy, isEmitter, handler, hook);
			if (ignoreDeny)
			{
				return;
			}
			if (targetStat == TOSRpg.ExistingStats.HP)
			{
				Stat2 = OwnerProxy.gameObject.GetComponent<Health>().Attribute;
			}
			else
			{
				Stat2 = OwnerProxy.gameObject.GetComponent<Stats>().GetFloatStat(targetStat.ToString());
			}
			Stat2.RemoveModifier(_tempId);
		}
	} 
}
