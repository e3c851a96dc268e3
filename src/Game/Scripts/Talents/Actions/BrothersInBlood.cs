/*
 * For each damage action, finds the hero's first "bloodmancer" relationship and drains
 * drainedPercentage of its maximum health. It then sends an extra damage action through its own
 * hitbox, with a bonus based on the drained amount. When that extra action comes back through Act,
 * it neither drains again nor starts another one.
 */
using System.Collections.Generic;
using System.Linq;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;

namespace Game.Scripts.Talents.Actions {
	public class BrothersInBlood : Action{

		public Hitbox hitbox;
		public float drainedPercentage;
		public float buffValue;
		private Health bloodmancerHealth;

		/// <summary>
		/// Registers the hitbox with the hero's talent proxy and gives it a pure damage calculator,
		/// so it is set up before Act sends damage through it.
		/// </summary>
		void Start()
		{
			Hero.Instance.TalentProxy.RegisterHitbox(hitbox);
			hitbox.InjectDamageCalculator(new PureDamageCalculator());
		}

		public override void Act (string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			DamageAction damageAction = action as DamageAction;
			
			if(damageAction == null) return;

			List<TalentProxy> bloodmancer = Hero.Instance.TalentProxy.Relationships.FindAll(s => s!= null && s.gameObject.GetComponent<GartaRel.Ally>().intlID == "bloodmancer").ToList();
		
			if(bloodmancer.Count <= 0) return;
			
			bloodmancerHealth = bloodmancer[0].GetComponent<Health>();
			
			if(bloodmancerHealth == null) return;
			
			if(!(action is ExtraDamageAction))
				bloodmancerHealth.RemoveHealth(bloodmancerHealth.Attribute.Max*drainedPercentage/100);
				
			float hpDrained = bloodmancerHealth.Attribute.Max*drainedPercentage/100;
			// With a maximum of 200 HP and 10 percent, 20 HP is drained. Damage of 50 plus a level
			// value of 10 gives (60) * 20 / 100 = 12 bonus damage.
			buffValue = (damageAction.damage.Current + OwnerTalent.LevelValue<float>())*hpDrained/100;
	
			if(!(action is ExtraDamageAction))
			{
				DamageAction damageExtra = new ExtraDamageAction();
				damageExtra.Setup(hitbox.alias, 0, hitbox._damageActionHandler, damageAction.target.damageHandler , buffValue , hitbox, damageAction.target, false);
				ActionPipeline.Instance.DeclareMessage(damageExtra);
			}
		}

	}

}
