/*
 * Base class for talent filters; its Validate accepts every action, so a subclass that does not
 * override it never blocks one.
 */
using UnityEngine;

namespace TalvoNo
{
    public class Filter : MonoBehaviour
    {
        [HideInInspector]
        public Talent ownerTalent;
        [HideInInspector]
        public TalentProxy ownerProxy;
        
        public virtual bool Validate(JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter, JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            return true;
        }
    }
}
