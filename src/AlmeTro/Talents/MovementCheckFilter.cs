/*
 * Checks the hero singleton's movement state and ignores the proxy and the action: moving,
 * standing, or moving or standing for at least the configured time.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using AlmeTro.RPG;

namespace AlmeTro.Talents
{
    public class MovementCheckFilter : Filter
    {
        public MoveCheck checkType;
        public float minimumMovingTime;
        public float minimumStandingTime;

        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            switch (checkType)
            {
                case MoveCheck.Moving:
                    return AlmeTro.RPG.Hero.Instance.isMoving; 
                
                case MoveCheck.Standing:
                    return !AlmeTro.RPG.Hero.Instance.isMoving;
                
                // The timers are compared with >=, so a minimum of 0 passes as soon as the timer
                // is non-negative.
                case MoveCheck.MovingTimer:
                    return AlmeTro.RPG.Hero.Instance.movingTimer >= minimumMovingTime;
                
                case MoveCheck.StandingTimer:
                    return AlmeTro.RPG.Hero.Instance.standingTimer >= minimumStandingTime;
            }

            // Check types without a case fail.
            return false;
        }
    }
}
