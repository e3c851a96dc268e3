/*
 * Applies stat modifiers for a limited time. A TimedModifier adds its modifier to a FloatStat when
 * constructed and starts a timer. StatsTimedModifiersHandler keeps a list of them and replaces any
 * with the same id and sk when a new one arrives. Every 0.35 s it removes finished modifiers from
 * their stat and raises OnTimeEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALMEFEN.Stats;
using Dravirel.Helpers;
using UnityEngine;

namespace JALMEFEN.Stats
{
    [Serializable]
    public class TimedModifier
    {
        public string id;
        public int sk;

        internal AttributeModifier mod;
        public bool Completed => !_timer.IsRunning;

        public TimedModifierEventHandler OnTimeEnd;

        private PXTimer _timer = new PXTimer();
        public FloatStat stat;

        public bool removeByIdAndSK = true;
        
        public TimedModifier(FloatStat stat, AttributeModifier mod, float duration, bool removeByIdAndSK = true)
        {
            this.mod = mod;
            // The modifier's source and sk serve as the identity for replacement and removal.
            this.id = mod.source;
            this.sk = mod.sk;
            this.stat = stat;
            this.removeByIdAndSK = removeByIdAndSK;
            this.stat.AddModifier(mod);
            _timer.StartTimer(duration, true);
        }

        public void RemoveModifier()
        {
            if (removeByIdAndSK)
            {
                if(stat != null)
                    stat.RemoveModifier(id, sk);
            }
            else
            {
                if(stat != null)
                    stat.RemoveModifier(id);
            }

            // Clearing the references makes a second call do nothing to the stat.
            stat = null;
            mod = null;
        }
    }

    public class StatsTimedModifiersHandler : MonoBehaviour
    {
        public List<TimedModifier> modifiers = new List<TimedModifier>();

        private void Start()
        {
            StartCoroutine(CheckTimedModifiers());
        }
        
        public void AddTimeModifier(TimedModifier timedModifier)
        {
            // Replacement is keyed on id and sk together, so a new modifier with the same source
            // but a different sk runs alongside the old one.
            modifiers.RemoveAll(m =>
            {
                bool shouldRemove = m != null && m.id == timedModifier.id && m.sk == timedModifier.sk;
                if (shouldRemove)
                    m.RemoveModifier();
                return shouldRemove;
            });
            if (!timedModifier.stat.HasModifier(timedModifier.id, timedModifier.sk)) timedModifier.stat.AddModifier(timedModifier.mod); // the old one's removal took it off too
            modifiers.Add(timedModifier);
        }

        IEnumerator CheckTimedModifiers()
        {
            while (true)
            {
                try
                {
                    for (int i = 0; i < modifiers.Count; i++)
                    {
                        var timedModifier = modifiers[i];
                        // Each finished modifier is taken off its stat before OnTimeEnd runs, and
                        // a throwing callback is logged without stopping the rest of this pass.
                        if (timedModifier != null && timedModifier.Completed)
                        {
                            timedModifier.RemoveModifier();
                            try
                            {
                                timedModifier.OnTimeEnd?.Invoke();
                            }
                            catch (Exception e)
                            {
                                Debug.LogError(e);
                            }
                        }
                    }

                    // Pruned after the loop so indexes stay valid while iterating.
                    modifiers.RemoveAll(m => m.Completed);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                
                // Expiry is checked every 0.35 s, so a modifier can stay on its stat up to about
                // that long past its duration.
                yield return new WaitForSeconds(0.35f);
            }
        }
    }
}
