/*
 * A pipeline action whose Act, cancel and completion steps are all empty, so running it changes no
 * game state. It only carries its emitter and receiver handlers and a game object.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using UnityEngine;

namespace AlmeTro.ActionPipelineActions
{
    public class DashAction : IAction
    {
        public string PK { get; set; }
        public int SK { get; set; }
        public bool Completed { get; set; }
        public bool Cancelled { get; set; }
        public bool Allocated { get; set; }
        public bool InUse { get; set; }
        public float AllocatedAt { get; set; }
        public IActionPipelineHandler Emitter { get; set; }
        public IActionPipelineHandler Receiver { get; set; }
        /// <summary>
        /// Set from the constructor's caster argument. It has no link to the Receiver handler
        /// property.
        /// </summary>
        public GameObject receiver;

        public DashAction(GameObject caster, IActionPipelineHandler handler)
        {
            receiver = caster;
            Emitter = handler;
            Receiver = new TalentActionHandler("a", "b");
        }

        public void Act()
        {
        }

        public void HandleCancelation()
        {
        }

        public void HandlePipelineCompletion()
        {
        }
    }
}
