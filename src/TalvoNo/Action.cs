using UnityEngine;

namespace TalvoNo
{
    /// <summary>
    /// Base of every talent effect. All hooks do nothing here, so a subclass overrides only the
    /// ones it needs.
    /// </summary>
    public class Action : MonoBehaviour
    {
        public string id;

        [HideInInspector]
        public Talent OwnerTalent;
        [HideInInspector]
        public TalentProxy ownerProxy;

        //The proxy holding the talent. Awake runs when the talent is instantiated, before Setup names it: until then, the hero's
        public TalentProxy OwnerProxy
        {
            get => ownerProxy != null ? ownerProxy : AlmeTro.RPG.Hero.Instance?.TalentProxy;
            set => ownerProxy = value;
        }

        //Unique source of the modifiers this action adds, one per instance
        protected string _tempId = System.Guid.NewGuid().ToString();

        /// <summary>
        /// Called from Talent.Init, either before or after the first trigger depending on the
        /// talent's load mode.
        /// </summary>
        public virtual void Setup(Talent OwnerTalent, TalentProxy OwnerProxy)
        {
            this.OwnerTalent = OwnerTalent;
            this.OwnerProxy = OwnerProxy;
        }

        public virtual void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter, JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
        }

        /// <summary>
        /// Runs instead of Act when one of the talent's filters rejects the event.
        /// </summary>
        public virtual void Deny(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter, JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
        }

        public virtual void OnLevelIncrement()
        {
        }

        /// <summary>
        /// Called when the talent is disposed; modifiers added under the temporary id should be
        /// removed here.
        /// </summary>
        public virtual void Dispose()
        {
        }

        public virtual string BuildDescriptionFragment()
        {
            return string.Empty;
        }
    }
}
