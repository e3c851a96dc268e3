using System;
using System.Collections.Generic;
using UnityEngine;

//Namespace for ActionPipelineFramework
namespace JALMEFEN.ActionPipelineSystem
{
    /// <summary>
    /// Reuses the actions the pipeline is done with (not InUse) and creates a new one when all are taken.
    /// </summary>
    public class ActionPool<T> where T : IAction
    {
        private readonly List<T> _actions;
        private readonly Func<T> _create;

        public ActionPool(List<T> actions, Func<T> create)
        {
            // A null list becomes an empty one. A given list is used as is, so its owner sees the
            // actions added to it.
            _actions = actions ?? new List<T>();
            _create = create;
        }

        public T GetInstance()
        {
            // Takes the first free action in list order and skips null entries.
            T action = _actions.Find(a => a != null && !a.InUse);

            if (action == null)
            {
                // create must not return null, or the lines below throw.
                action = _create();
                _actions.Add(action);
            }

            // A reused action starts with clean state and a fresh allocation time.
            action.Completed = false;
            action.Cancelled = false;
            action.Allocated = true;
            action.InUse = true;
            action.AllocatedAt = Time.time;

            return action;
        }
    }
}
