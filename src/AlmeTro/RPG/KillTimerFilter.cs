/*
 * Passes an action only after killMin earlier calls within the current timer window have been
 * rejected, then restarts the window. Update restarts the timer and clears the count whenever it
 * expires, so calls older than timer seconds stop counting.
 */
using TalvoNo;
using Sirenix.OdinInspector;
using JALMEFEN.ActionPipelineSystem;
using Dravirel.Helpers;

namespace AlmeTro.RPG
{
    public class KillTimerFilter : Filter
    {
        public float timer;
        private PXTimer _timer = new PXTimer();
        public int killMin;
        private int _killCur;
        public void Start()
        {
            _killCur = 0;
            // The tiny initial timer lets Update start the real window almost at once.
            _timer.StartTimer(0.001f, true);
        }

        public override bool Validate(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            if (_timer.IsRunning)
            {
                // Example: killMin 2 rejects two calls and passes the third, as long as all three
                // land before the window expires.
                if (_killCur >= killMin)
                {
                    _killCur = 0;
                    _timer.StartTimer(timer, true);
                    return true;
                }

                if (_killCur < killMin)
                {
                    _killCur++;
                    return false;
                }
            }
            // When the timer is not running, calls are rejected without being counted.
            return false;
        }

        float timerAmount;
        private void Update()
        {
            if(!_timer.IsRunning)
            {
                _killCur = 0;
                _timer.StartTimer(timer, true);
            }
            timerAmount = _timer.RemainTime;
        }
    }
}
