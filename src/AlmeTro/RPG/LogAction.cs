/*
 * Writes msg to the Unity console each time the action fires, ignoring every Act argument.
 */
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;

namespace AlmeTro.RPG
{
    public class LogAction : Action
    {
        public string msg;

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            UnityEngine.Debug.Log(msg);
        }
    }
}
