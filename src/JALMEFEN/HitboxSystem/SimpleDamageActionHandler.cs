using JALMEFEN.ActionPipelineSystem;

namespace JALMEFEN.HitboxSystem
{
    /// <summary>
    /// Describes and globally identifies an damage action. This is the default version. Remember to develop your own PK and SKs
    /// so it is easier to manage actions on pipeline.
    /// </summary>
    public class SimpleDamageActionHandler : IActionPipelineHandler
    {
        private string _pk;
        private string _sk;

        public SimpleDamageActionHandler(string pk, string sk)
        {
            _pk = pk;
            _sk = sk;
        }

        public string PK { get { return _pk; } }

        public string SK { get { return _sk; } }

        /// <summary>
        /// Every pipeline callback is empty, so this handler only supplies PK and SK, fixed at
        /// construction.
        /// </summary>
        public void OnCancelAction(IAction action, bool isEmitter) { }

        public void OnCompleteAction(IAction action, bool isEmitter) { }

        public void OnExecuteAction(IAction action, bool isEmitter) { }

        public void OnPostPublishAction(IAction action, bool isEmitter) { }

        public void OnPreExecuteAction(IAction action, bool isEmitter) { }

        public void OnPublishAction(IAction action, bool isEmitter) { }
    }
}
