/*
 * Checks the shells on the proxy's Health. With hasShell it passes if any shell is unfinished;
 * otherwise it passes when the first shell is completed or there are no shells.
 */
using System.Linq;
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using AlmeTro.RPG;

namespace AlmeTro.Talents
{
    public class ShellCheckFilter : Filter
    {
        public bool hasShell;
        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            var health = proxy.gameObject.GetComponent<AlmeTro.RPG.Health>();

            if (hasShell)
            {
                return health._shells.Exists(s => s.Completed == false);
            }

            return health._shells.FirstOrDefault()?.Completed ?? true;
        }
    }
}
