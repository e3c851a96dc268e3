/*
 * Counts "onexorcismproc" messages and grants the SoulEnhancementPrefab talent to the hero each
 * time maxStacks messages have been counted. Messages arriving while the echo timer runs are
 * dropped, so a burst counts once.
 */
using System;
using com.ootii.Messages;
using Dravirel.Helpers;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// Simple handler to trigger Soul Enhancement Talent after a number of Exorcisms
    /// </summary>
    public class ExorcismGlyphHandler : MonoBehaviour
    {
        public int currentStacks;
        public int maxStacks;
        public GameObject SoulEnhancementPrefab;
        
        readonly string LISTEN_EVENT_NAME = "onexorcismproc"; 
        float echoInterval = 1.3f; // if an echo has happened within this interval, dismisses an event
        
        PXTimer _timer = new PXTimer();
        
        public void Start()
        {
            MessageDispatcher.AddListener(LISTEN_EVENT_NAME, OnExorcismProc);
            // The timer starts in Start, so messages during the first interval are ignored.
            _timer.StartTimer(echoInterval,true);
        }

        private void OnExorcismProc(IMessage rmessage)
        {
            if(_timer.IsRunning)
                return;
            
            // Each counted message restarts the window.
            _timer.StartTimer(echoInterval,true);
            
            currentStacks++;
            // With maxStacks 3, the third counted message grants the talent and resets the count
            // to 0.
            if (currentStacks >= maxStacks)
            {
                currentStacks = 0;
                // The count is already reset, so a failed AddTalent is logged and not retried.
                try
                {
                    Hero.Instance.TalentProxy.AddTalent(SoulEnhancementPrefab, Hero.Instance.gameObject);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
    }
}
