/*
 * A pipeline action that, when executed, calls Kill on the Health it wraps. Before killing, and
 * again on cancellation, it clears the Health's ProcessingDeathAlready flag, so that flag is reset
 * whichever way the pipeline ends. The optional hitbox is only stored.
 */
using JALMEFEN.ActionPipelineSystem;
using AlmeTro.RPG;
using JALMEFEN.HitboxSystem;

namespace AlmeTro.ActionPipelineActions
{
    public class DeathAction : IAction
    {

        /// <summary>
        /// Public so that other code can reach the dying object through it; TalentCheckFilter reads
        /// it to find that object's talent proxy.
        /// </summary>
        public Health _health;
        public Hitbox hitbox;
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
        /// hitbox defaults to null. SK is not set here and keeps its default of zero.
        /// </summary>
        public DeathAction(Health health, string pk,IActionPipelineHandler emitter, IActionPipelineHandler receiver, Hitbox hitbox = null)
        {
            _health = health;
            this.PK = pk;
            this.Emitter = emitter;
            this.Receiver = receiver;
            this.hitbox = hitbox;
        }

        public void Act()
        {
            if (_health != null)
            {
                _health.ProcessingDeathAlready = false;
            }
            _health.Kill();
        }

        public void HandleCancelation()
        {
            if (_health != null)
            {
                _health.ProcessingDeathAlready = false;
            }
        }

        public void HandlePipelineCompletion()
        {
            
        }
    }
}
