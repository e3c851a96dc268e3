using UnityEngine;
using DG.Tweening;
using PXSpawnSystem;
using JALMEFEN.HitboxSystem;

//Namespace for ActionPipelineFramework
namespace JALMEFEN.ActionPipelineSystem
{
    #region Interfaces

    /// <summary>
    /// This is the interface of our ActionPipelineHandler
    /// </summary>
    public interface IActionPipelineHandler
    {
        /// <summary>
        /// This method is called at the time of publish of the action
        /// </summary>
        /// <param name="action"></param>
        /// <param name="isEmitter"></param>
        void OnPublishAction(IAction action, bool isEmitter);

        /// <summary>
        /// This method is called right after the publish of the action and functions as a OnPostPublishCallback
        /// </summary>
        /// <param name="action"></param>
        /// <param name="isEmitter"></param>
        void OnPostPublishAction(IAction action, bool isEmitter);

        /// <summary>
        /// In the Start method of the IAction
        /// </summary>
        /// <param name="action"></param>
        /// <param name="isEmitter"></param>
        void OnPreExecuteAction(IAction action, bool isEmitter);

        /// <summary>
        /// After triggering of an IAction
        /// </summary>
        /// <param name="action"></param>
        /// <param name="isEmitter"></param>
        void OnExecuteAction(IAction action, bool isEmitter);

        /// <summary>
        /// After Completion of IAction.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="isEmitter"></param>
        void OnCompleteAction(IAction action, bool isEmitter);

        /// <summary>
        /// Called in place of the remaining steps when Cancelled is true after publish,
        /// post-publish or pre-execute, after the action's HandleCancelation.
        /// </summary>
        void OnCancelAction(IAction action, bool isEmitter);

        /// <summary>
        /// On IAction, SK is an int.
        /// </summary>
        string PK { get; }
        string SK { get; }

    }

    /// <summary>
    /// This is the interface of our IAction.
    /// </summary>
    public interface IAction
    {
        #region Properties
        string PK { get; set; }
        int SK { get; set; }
        /// <summary>
        /// True only once Act and both execute handlers have run.
        /// </summary>
        bool Completed { get; set; }
        /// <summary>
        /// Setting this in a handler stops the action before Act. After Act it is no longer
        /// checked.
        /// </summary>
        bool Cancelled { get; set; }
        /// <summary>
        /// Allocated, InUse and AllocatedAt are set by ActionPool.GetInstance. DeclareMessage
        /// clears InUse when the pipeline is done, which frees the action for reuse.
        /// </summary>
        bool Allocated { get; set; }
        bool InUse { get; set; }
        float AllocatedAt { get; set; }
        IActionPipelineHandler Emitter { get; set; }
        IActionPipelineHandler Receiver { get; set; }
        #endregion

        /// <summary>
        /// This method runs the core code of this Action.
        /// </summary>
        void Act();

        /// <summary>
        /// This method will runs when the action gets interrupted.
        /// </summary>
        void HandleCancelation();
        
        /// <summary>
        /// This method runs when the action is completed.
        /// </summary>
        void HandlePipelineCompletion();
    }

    #endregion
}
