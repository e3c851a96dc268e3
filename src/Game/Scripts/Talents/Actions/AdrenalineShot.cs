/*
 * Fills the owner's health to its maximum at once, then a coroutine takes that restored amount
 * back over decayTime seconds, in one-second ticks. Dispose stops the drain. If
 * modifyTalentCooldown is set, Act first sets the talent's cooldown to its level value.
 */
using TalvoNo;
using UnityEngine;
using System.Collections;
using AlmeTro.RPG;
using JALMEFEN.ActionPipelineSystem;

namespace Game.Scripts.Talents.Actions{
	public class AdrenalineShot : Action{
	
		public float threshHold;
		public float decayTime;
		private float decayTick;
		private float healthToRestore;
		public bool modifyTalentCooldown;
		private Health health;

		public override void Act (string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			base.Act(talentId, action, proxy, isEmitter, handler, hook);
			health = OwnerProxy.gameObject.GetComponent<Health>();
			if(modifyTalentCooldown)
			{
				OwnerTalent.cdAmount = OwnerTalent.LevelValue<float>();
			}
			healthToRestore = health.Attribute.Max - health.Attribute.Current;
			// The per-tick amount assumes one tick per second. Restoring 60 HP over a decayTime of
			// 6 gives 10 damage per tick.
			decayTick = healthToRestore/decayTime;
			health.Add(healthToRestore, false, false, true);
			StartCoroutine("DecayRestoredHealth");
		}

		IEnumerator DecayRestoredHealth()
		{
			float startTime = Time.time;
			float endTime = startTime + decayTime;
			// The end time is checked before each wait, so the first tick lands at once. With a
			// decayTime of 6, ticks fall at about 0 to 5 seconds, six in all.
			while (endTime > Time.time)
			{
				health.DirectDamage(decayTick, false);
				yield return new WaitForSeconds(1);
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			StopCoroutine("DecayRestoredHealth");
		}
	}
}
