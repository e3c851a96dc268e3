/*
 * When the talent acts, the owner's Hurtbox is made immune and SetVulnerable is scheduled by name
 * after time seconds. An owner without a Hurtbox is skipped.
 */
using JALMEFEN.HitboxSystem;
using TalvoNo;
using UnityEngine;
using Action = TalvoNo.Action;

namespace Game.Scripts.Talents.Actions
{
    /// <summary>
    /// Makes the talent owner's hurtbox intangible (immune to hits) for a time.
    /// </summary>
    public class IntangibleTime : Action
    {
        public bool canScale;
        public float time;

        public override void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter,
            JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);

            var hurtbox = OwnerProxy.GetComponent<Hurtbox>();
            if (hurtbox == null) return;

            // With canScale, the talent's level value overwrites the time field itself, so the new
            // value stays for later calls.
            if (canScale) time = OwnerTalent.LevelValue<float>();

            hurtbox.SetImmune();
            hurtbox.Invoke(nameof(Hurtbox.SetVulnerable), time);
        }
    }
}
