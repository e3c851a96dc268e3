/*
 * Tracks the player's level and XP and opens the level-up screen. AddXP only adds XP, and Update
 * promotes the player when XP reaches the curve's requirement. GoToTheNextLevel adds per-level
 * stat modifiers, grants a point and raises events and messages. In automatic mode the level-up UI
 * is queued right away. In manual mode it opens when the player presses the manual level-up input
 * while points remain. The UI waits until no other UI or vendor is open.
 */
using System.Collections;
using MoreMountains.Feedbacks;
using JALMEFEN.Input;
using JALMEFEN.Settings;
using JALMEFEN.UI;
using GartaRel.Relics;
using AlmeTro;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
    public class ScarletLevel : MonoBehaviour
    {
        public static ScarletLevel Instance;
        
        public int current = 1;

        public int points;
        public int currentXp;
        /// <summary>
        /// XP needed for the current level, read from the level curve and rounded up, with the
        /// level clamped to 1 through maxLevel.
        /// </summary>
        public int XPToNextLevel => Mathf.CeilToInt(LevelManager.Instance.xpCurve.Evaluate(Mathf.Clamp(current, 1, LevelManager.Instance.maxLevel)));
        /// <summary>
        /// Progress as a whole percentage. Example: 30 of 120 XP gives 25.
        /// </summary>
        public int NormalizedXP => Mathf.CeilToInt(100 * ((float) currentXp / XPToNextLevel));
        public bool blockLevelUp = false;
        /// <summary>
        /// Automatic unless settings exist and set autoLevel to something other than 1.
        /// </summary>
        public bool automaticLevelUP => SettingsController.Data == null || SettingsController.Data.autoLevel == 1;
        
        public MMFeedbacks levelUpFeedback;
        
        public event System.Action<int> OnLevelUp;
        public event System.Action OnXpGained;
        /// <summary>
        /// Set when the UI is queued, and cleared only by GoToTheNextLevel. This stops manual
        /// presses from opening the screen again before the next level.
        /// </summary>
        private bool lockManualLevelUP = false;

        /// <summary>
        /// Waits in real time, so pausing or scaling time does not stretch the delay: 1.2 s in
        /// automatic mode, 0.5 s in manual mode. It then freezes the game and opens the UI.
        /// </summary>
        private IEnumerator LevelUpUIRoutine()
        {
            if (automaticLevelUP)
            {
                yield return new WaitForSecondsRealtime(1.2f);                 
            }
            else
            {
                yield return new WaitForSecondsRealtime(0.5f);                 
            }
            
            GameManager.Instance.StartFreeze(.9f, 0);
            ShowLevelUPUI();
        }

        private void ShowLevelUPUI()
        {
            if (Hero.Instance.Health.isDead)
            {
                return;
            }
            lockManualLevelUP = true;
            StartCoroutine(UiQueuedOpening());
        }

        /// <summary>
        /// Queues the screen behind any open UI and vendor, then fills it with a fresh non-vendor
        /// selection before opening it.
        /// </summary>
        IEnumerator UiQueuedOpening()
        {
            yield return new WaitUntil(() => !UIManager.Instance.UIIsActive);
            if (VendorManager.Instance != null && VendorManager.Instance.vendorOpen)
            {
                yield return new WaitUntil(() => !VendorManager.Instance.vendorOpen);
            }
            if (LevelUPUIController.Instance != null)
            {
                LevelUPUIController.Instance.VendorMode = false;
            }
            LevelUPUIController.Instance.Init(Shuffler.Instance.Get(false));
            
            UIManager.Instance.Open("levelUp");
        }

        /// <summary>
        /// Keeps a single instance. A later duplicate destroys its whole GameObject.
        /// </summary>
        private void Awake()
        {
            blockLevelUp = false;
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            
        }

        private void Update()
        {
            if (Hero.Instance.Health.isDead)
            {
                return;
            }
            if (!automaticLevelUP)
            {
                if (PXInputManager.Input.Player.ManualLevelUP.WasPressedThisFrame())
                {
                    if (points > 0)
                    {
                        if (!lockManualLevelUP && !UIManager.Instance.UIIsActive)
                        {
                            // Stopping by name before starting keeps only one pending UI routine.
                            // This works because the routine is always started by name.
                            StopCoroutine("LevelUpUIRoutine");  
                            StartCoroutine("LevelUpUIRoutine");  
                        }
                    }
                }
            }
            
            if (blockLevelUp)
            {
                return;
            }
            
            LevelUpLogic();
        }

        /// <summary>
        /// Runs every frame. The excess is taken before the level changes because XPToNextLevel
        /// depends on current. Example: 130 XP against 100 needed levels up, resets XP to 0 and
        /// re-adds 30. A larger excess is carried one level per frame. At max level, XP keeps
        /// accumulating.
        /// </summary>
        private void LevelUpLogic()
        {
            if (currentXp >= XPToNextLevel)
            {
                if (current < LevelManager.Instance.maxLevel)
                {
                    int excess = currentXp - XPToNextLevel;
                    GoToTheNextLevel();
                    if (excess > 0)
                    {
                        AddXP(excess);
                    }
                }
            } 
        }

        void BroadcastLevelData()
        {
            com.ootii.Messages.MessageDispatcher.SendMessage(gameObject, "LevelData" ,new int[]{ current, currentXp, XPToNextLevel, NormalizedXP}, 0f);
        }
        
        /// <summary>
        /// The new level number is used as the source string of every modifier it adds. Each level
        /// up adds HP, HPRegen, main stat and secondary stat scaling from TOSRpg.
        /// </summary>
        public void GoToTheNextLevel()
        {
           if (current >= LevelManager.Instance.maxLevel)
           {
               return;
           }
           current++;
           
           com.ootii.Messages.MessageDispatcher.SendMessage($"unlock-lvl{current}");
           
           string source = $"{current}";
           var tos = GetComponent<AlmeTro.RPG.TOSRpg>();
           var stats = Hero.Instance.Stats;
           Hero.Instance.Health.Attribute.AddModifier(new JALMEFEN.Stats.AttributeModifier(tos.hpScaling, source, type: JALMEFEN.Stats.AttributeType.BasePercentage));
           stats.GetFloatStat("HPRegen").AddModifier(new JALMEFEN.Stats.AttributeModifier(tos.healthRegenScaling, source, type: JALMEFEN.Stats.AttributeType.BasePercentage));
           stats.GetFloatStat(tos.mainScale.Stat.ToString()).AddModifier(new JALMEFEN.Stats.AttributeModifier(tos.mainScale.basePercentagePerLevel, source, type: JALMEFEN.Stats.AttributeType.BasePercentage));
           stats.GetFloatStat(tos.secondaryScale.Stat.ToString()).AddModifier(new JALMEFEN.Stats.AttributeModifier(tos.secondaryScale.basePercentagePerLevel, source, type: JALMEFEN.Stats.AttributeType.BasePercentage));  

            
           
           lockManualLevelUP = false;
           points++;
           
           // XP is reset to 0 here, which is why LevelUpLogic re-adds the excess afterwards.
           current = Mathf.Clamp(current, 0, LevelManager.Instance.maxLevel);
           
           currentXp = 0;
           com.ootii.Messages.MessageDispatcher.SendMessage(gameObject, "LevelUp", true);
           
           levelUpFeedback.PlayFeedbacks();
           
           OnLevelUp?.Invoke(current);
           
           if (automaticLevelUP)
           {
               StopCoroutine("LevelUpUIRoutine");  
               StartCoroutine("LevelUpUIRoutine");             
           }

           // Sends the level, XP, requirement and percent in that order.
           BroadcastLevelData();
        }

        /// <summary>
        /// Does not level up by itself. The next Update checks the new total.
        /// </summary>
        public void AddXP(int xp)
        {
            currentXp += xp;
            
            OnXpGained?.Invoke();
        }
    }
}
