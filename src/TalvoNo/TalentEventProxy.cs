/*
 * Delegate that bundles an action, its TalentProxy, the emitter flag, the handler and the hook.
 */
using JALMEFEN.ActionPipelineSystem;
using GartaRel.Talents;

namespace TalvoNo
{
    public delegate void TalentEventProxy(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook);
}
