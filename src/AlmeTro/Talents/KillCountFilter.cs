/*
 * Passes whenever the global GameManager kill total is at least killCount, whatever the action is.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using UnityEngine;

namespace AlmeTro.Talents
{
    public class KillCountFilter : Filter
    {
        public int killCount;
        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            return GameManager.Instance.Kills >= killCount;
        }
    }
}
