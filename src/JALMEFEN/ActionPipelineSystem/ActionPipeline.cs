using UnityEngine;

//Namespace for ActionPipelineFramework
namespace JALMEFEN.ActionPipelineSystem
{
    /// <summary>
    /// Runs every declared IAction through its lifecycle, calling the emitter and the receiver handlers on each step.
    /// </summary>
    public class ActionPipeline
    {
        /// <summary>
        /// Created on first access to Instance.
        /// </summary>
        private static ActionPipeline _instance;

        public static ActionPipeline Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ActionPipeline();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Publishes the action: OnPublish, OnPostPublish, OnPreExecute, Act, OnExecute and OnComplete,
        /// or HandleCancelation and OnCancel once a handler has cancelled it. Then the pipeline is done with it.
        /// </summary>
        /// <param name="action"></param>
        public void DeclareMessage(IAction action)
        {
            // A null action is ignored and nothing is reset.
            if (action == null) return;

            // A reused action must not report the completion of its previous run.
            action.Completed = false;

            try
            {
                Publish(action);
            }
            finally
            {
                // These run even when a handler or Act throws, so the pool can hand the action out
                // again. The exception still propagates.
                action.HandlePipelineCompletion();
                action.InUse = false;
            }
        }

        void Publish(IAction action)
        {
            // Read once, so handlers that swap Emitter or Receiver mid-run do not change who is
            // notified.
            IActionPipelineHandler emitter = action.Emitter;
            IActionPipelineHandler receiver = action.Receiver;

            // At each step the emitter is called before the receiver, and either may be null.
            // Cancellation is checked only after both handled the step.
            emitter?.OnPublishAction(action, true);
            receiver?.OnPublishAction(action, false);
            if (action.Cancelled)
            {
                Cancel(action, emitter, receiver);
                return;
            }

            emitter?.OnPostPublishAction(action, true);
            receiver?.OnPostPublishAction(action, false);
            if (action.Cancelled)
            {
                Cancel(action, emitter, receiver);
                return;
            }

            emitter?.OnPreExecuteAction(action, true);
            receiver?.OnPreExecuteAction(action, false);
            if (action.Cancelled)
            {
                Cancel(action, emitter, receiver);
                return;
            }

            // Reached only if no check cancelled the action. After Act there is no more
            // cancellation check, and execute and complete always follow.
            action.Act();

            emitter?.OnExecuteAction(action, true);
            receiver?.OnExecuteAction(action, false);

            // Set before the complete handlers so they see true. It stays false on cancel.
            action.Completed = true;

            emitter?.OnCompleteAction(action, true);
            receiver?.OnCompleteAction(action, false);
        }

        void Cancel(IAction action, IActionPipelineHandler emitter, IActionPipelineHandler receiver)
        {
            // The action's own cleanup runs before either handler hears of the cancellation.
            action.HandleCancelation();

            emitter?.OnCancelAction(action, true);
            receiver?.OnCancelAction(action, false);
        }
    }
}
