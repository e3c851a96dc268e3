using System.Collections.Generic;
using com.ootii.Messages;
using JALMEFEN.Language;
using UnityEngine;
using AlmeTro;
using AlmeTro.RPG;

namespace GartaRel
{
    /// <summary>
    /// This should handle the ending game logic to spase the creation of so many classes.
    ///
    /// This class triggers events to be listened by the achievement manager, it also starts the platform tower transition 
    /// </summary>
    public class KillAchievement : MonoBehaviour
    {
        /// <summary>
        /// Triggers achievements with respective keys after this object is killed
        /// </summary>
        public List<string> triggers = new List<string>();
        
        private Health _health;

        /// <summary>
        /// Whether it should call the Game over screen after killing this object
        /// </summary>
        public bool callGameOverScreenWhenEnd;
        
        /// <summary>
        /// If true, doesn't call the game over screen if the corruption level is above the max level
        /// </summary>
        public bool disableGameOverScreenOnCorruption10;

        public bool isWorldEater;

        /// <summary>
        /// Requires Health on this object. Game over hooks pre-death processing, and achievements
        /// hook pre-death.
        /// </summary>
        void Start()
        {
            _health = GetComponent<Health>();
            if (callGameOverScreenWhenEnd)
            {
                _health.OnPreDeathProcessing += CallGameOverScreen;
            }

            if (isWorldEater)
            {
                // Registers the boss bar with the localised name, falling back to "World Eater".
                VoraxHealthBar.Instance.Init(_health,Intl.Get("world-eater","World Eater",true));
            }
            _health.OnPreDeath += HealthOnOnPreDeath;
        }

        private void HealthOnOnPreDeath()
        {
            // Any exception is logged, and messages after the one that threw are not sent.
            try
            {
                // unlock physical power powerup progression
                MessageDispatcher.SendMessage("unlock_physicalpower_powerup", 0);
                
                // unlock allure after boss night mode
                if (JALMEFEN.DayCycle.Time.TimeCounter.Instance.IsNight)
                {
                    MessageDispatcher.SendMessage("unlock-allure", 0);
                }
                
                // world eater unlocks
                if (isWorldEater && ScarletScale.Instance != null && ScarletScale.Instance.currentMap != null)
                {
                    // Only these three map ids send a slain-World-Eater unlock. Other maps send
                    // none.
                    switch (ScarletScale.Instance.currentMap.id)
                    {
                        case "nightpine":
                            MessageDispatcher.SendMessage("unlock-slain-we-on-nv", 0);
                            break;
                        case "plaguelands":
                            MessageDispatcher.SendMessage("unlock-slain-we-on-pl", 0);
                            break;
                        case "ocean":
                            MessageDispatcher.SendMessage("unlock-slain-we-on-oc", 0);
                            break;
                    }
                }
                
                // send achievements
                foreach (var item in triggers)
                {
                    MessageDispatcher.SendMessage(item, 0);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }

        void CallWorldEaterBossFight()
        {
            GameManager.Instance.StartWorldEaterBossFighter();
        }
        
        void CallGameOverScreen()
        {
            // Endless runs skip every win message and the corruption increment.
            if (ScarletScale.Instance.Endless)
            {
                return;
            }
            
            MessageDispatcher.SendMessage("game-win", 0);
            MessageDispatcher.SendMessage("unlock-24m", 0);
            MessageDispatcher.SendMessage("unlock-24m-diablo", 0);
            
            // At corruption 10 or more the win messages still go out, but the World Eater fight
            // replaces game over and corruption is not incremented.
            if (disableGameOverScreenOnCorruption10 && ScarletScale.Instance != null && ScarletScale.Instance.currentCorruptionLevel > 9)
            {
                if (GameManager.Instance != null)
                {
                    CallWorldEaterBossFight();
                }
                return;
            }
            
            // Corruption rises before the game over screen loads three seconds later.
            ScarletScale.Instance.IncrementCorruptionState();
            ScarletController.Instance.LoadGameOverScreenDelayed(3f);
        }
    }
}
