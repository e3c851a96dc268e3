/*
 * Tracks healing per source and hands the totals to the results screen. DealHealing requires a
 * talent proxy on both caster and target and a Health on the target. It then adds the heal and,
 * unless it is a drain, fires receive and deal events on the proxies. Each heal is recorded by
 * TrackHeal in two shared dictionaries. Populate later reads those dictionaries once per Awake and
 * sends each source's total, share of all healing and first-heal time to ResultsUIController.
 */
using System.Collections.Generic;
using System.Linq;
using AlmeTro.ActionPipelineActions;
using AlmeTro.RPG;
using AlmeTro.Talents;
using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// Handles all healing questions to track heal sources and save results
    /// </summary>
    public class Ambulance : MonoBehaviour
    {
        /// <summary>
        /// Singleton implementation
        /// </summary>
        public static Ambulance Instance;
        
        /// <summary>
        /// Running heal total per source key; TrackHeal adds into it and Populate reads it.
        /// </summary>
        readonly Dictionary<string, float> _healSources = new Dictionary<string, float>();
        /// <summary>
        /// Time.time at which each source first healed; it is written only when the key is first
        /// added, so later heals leave it unchanged.
        /// </summary>
        readonly Dictionary<string, float> _firstTimeHeal = new Dictionary<string, float>();

        /// <summary>
        /// Guard that lets Populate run once; only Awake clears it.
        /// </summary>
        private bool _populated = false;
        private void Awake()
        {
            // Whichever instance ran Awake last becomes the shared Instance.
            Instance = this;
            _populated = false;
        }

        /// <summary>
        /// Populates the results UI
        /// </summary>
        public void Populate()
        {
            // Later calls return early, so the results UI gets each source only once.
            if(_populated)
                return;
            _populated = true;
            
            // Sorted by total, largest first; totals {A:30, B:70} are sent as B then A.
            var sortedList = _healSources
                .OrderByDescending(o => o.Value)
                .ToList();
            
            // Sum used for each source's share; with {A:30, B:70} the sum is 100, so B gets 0.7
            // and A gets 0.3.
            var grandTotal = _healSources
                .Sum(d => d.Value);
            
            foreach (var item in sortedList)
            {
                // Stays 0 when the key has no first-heal entry.
                var firstTimeDamageDealt = 0f;
                if (_firstTimeHeal.TryGetValue(item.Key, out var firstTimeValue))
                {
                    firstTimeDamageDealt = firstTimeValue;
                }
                
                GartaRel.Results.ResultsUIController.Instance.AddGamePlayStat(
                    item.Key, item.Value,
                    (item.Value / grandTotal),
                    firstTimeDamageDealt,
                    GameplayStatsType.Healing);
            }
        }

        /// <summary>
        /// Main heal routine, allows self healing as well
        /// </summary>
        /// <param name="value"></param>
        /// <param name="source"></param>
        /// <param name="caster"></param>
        /// <param name="target"></param>
        /// <param name="showMeter"></param>
        /// <param name="isDrain"></param>
        public void DealHealing(float value, string source, GameObject caster, GameObject target, bool showMeter = true, bool isDrain = false)
        {
            if (caster == null || target == null)
            {
                return;
            }
            
            var proxyA = caster.GetComponent<TOSTalentProxy>();
            var proxyB = target.GetComponent<TOSTalentProxy>();
            // Health is taken from the target only; the caster needs just a talent proxy.
            var health = target.GetComponent<Health>();

            if (target == null || proxyA == null || proxyB == null || health == null)
            {
                return;
            }
            

            // add heal
            health.Add(value, showMeter, false, !isDrain);
            
            // trigger events
            if (isDrain == false)
            {
                // Drains skip both events, so talents are not notified, but the heal is still
                // added and tracked; the last Add argument is !isDrain.
                CastReceiveHealingEventOnProxy(value, source, proxyA, proxyB);
            }
            if (isDrain == false)
            {
                // The target proxy's receive event runs before the caster proxy's deal event.
                CastDealHealingEventOnProxy(value,source, proxyA, proxyB);
            }
            
            // save stats
            TrackHeal(source, value);
        }
        
        /// <summary>
        /// Builds an "OnReceiveHealing" raw action carrying the amount as its number, the source as
        /// its text and "heal" as its type, then passes it to the target proxy.
        /// </summary>
        void CastReceiveHealingEventOnProxy(float value, string source, TOSTalentProxy caster, TOSTalentProxy target)
        {
            var eventAction = new PipelinelessRawDataAction("OnReceiveHealing", 0, 
                caster.gameObject,
                target.gameObject
                );
            eventAction.SetNumber(value);
            eventAction.SetText(source);
            eventAction.SetActionType("heal");
            // Exceptions from the proxy are logged and swallowed, so the deal event and stat
            // tracking still run.
            try
            {
                target.SimpleCallOnPostReceiveHealing(eventAction);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Same as the receive event, but named "OnDealHealing" and sent to the caster proxy.
        /// </summary>
        void CastDealHealingEventOnProxy(float value, string source, TOSTalentProxy caster, TOSTalentProxy target)
        {
            var eventAction = new PipelinelessRawDataAction("OnDealHealing", 0, caster.gameObject, target.gameObject);
            eventAction.SetNumber(value);
            eventAction.SetText(source);
            eventAction.SetActionType("heal");
            try
            {
                caster.SimpleCallOnPostDealHealing(eventAction);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }
        
        /// <summary>
        /// The first heal from an id creates both entries and later heals only add to the total;
        /// for example, 5 at t=2 and then 3 at t=9 give a total of 8 with a first time of 2.
        /// </summary>
        void TrackHeal(string id, float amount)
        {
            if (_healSources.ContainsKey(id))
            {
                var h = _healSources[id];
                _healSources[id] = h + amount;
                return;
            }
            
            _healSources.Add(id,amount);
            _firstTimeHeal.Add(id, Time.time);
        }
    }
}
