/*
 * Adds a timed shell to the proxy's Health on each trigger. The amount is either a flat shellGain,
 * the talent's level value, or that value taken as a percent of a chosen Health's maximum. For the
 * percent, the Health comes from the hero in Awake or, with getHealthFromTalentOwner, from the
 * owner proxy on every Act.
 */
using UnityEngine;
using TalvoNo;
using Sirenix.OdinInspector;
using JALMEFEN.ActionPipelineSystem;
using GartaRel;
using AlmeTro.ActionPipelineActions;

namespace AlmeTro.RPG
{
    public class GainShellAction : Action
    {
        public bool canScale;
        public float shellGain;
        public float duration;
        public bool basedOnHealth;
        private Health _health;

        public bool getHealthFromTalentOwner;

        private void Awake()
        {
            if (!getHealthFromTalentOwner)
            {
                _health = Hero.Instance.gameObject.GetComponent<Health>();
            }
        }

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            if (getHealthFromTalentOwner)
            {
                _health = OwnerProxy.GetComponent<Health>();
            }
            if(canScale)
            {
                OwnerTalent.TalentLevelCheck();
                // This overwrites the shellGain field itself, so the level value carries into
                // later calls.
                shellGain = OwnerTalent.LevelValue<float>();
            }

            float amount = shellGain;
            if(basedOnHealth)
            {
                // Example: Max 400 and shellGain 5 give 400 * 5 / 100 = 20 shell.
                amount = (_health.Attribute.Max * shellGain) / 100;
            }
            proxy.GetComponent<Health>().AddShell(amount, duration, talentId);
        }
    }
}
