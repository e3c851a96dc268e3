/*
 * Runs when the action pipeline executes it: it advances chamber progress by one and then calls
 * DamageReset on the same progress singleton, logging the step. The pipeline bookkeeping members
 * are plain auto-properties, and the cancel and completion hooks do nothing.
 */
using AlmeTro.Chamber;
using JALMEFEN.ActionPipelineSystem;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class ClearChamberAction : IAction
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
        /// Emitter is the handler passed in, while Receiver is a fresh TalentActionHandler built on
        /// every construction, so no two instances share a receiver.
        /// </summary>
        public ClearChamberAction(GameObject caster, IActionPipelineHandler handler)
        {
            Emitter = handler;
            Receiver = new TalvoNo.TalentActionHandler("a", "b");
        }
        
        public void Act()
        {
            // Increment comes before DamageReset, so the progress step is recorded before the
            // damage state is cleared.
            ChamberProgressSystem.Instance.Increment(1);
            ChamberProgressSystem.Instance.DamageReset();
            Debug.Log("Concluiu uma camada");
        }

        public void HandleCancelation()
        {
        }

        public void HandlePipelineCompletion()
        {
        }
    }
}
