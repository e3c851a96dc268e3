/*
 * A singleton that scales and hands out experience. SendXP multiplies by the xpRate stat, floors
 * and clamps the result, and adds the ScarletScale XP bonus. It then gives the total to
 * ScarletLevel, to the current familiar if one exists, and to OnGetXP listeners. The AddXP console
 * command routes to the live instance.
 */
using System;
using DebuggingEssentials;
using JALMEFEN.Stats;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace GartaRel
{
    public class LevelManager : MonoBehaviour
    {
        public static LevelManager Instance;
        
        public int maxLevel = 50;
        public FloatStat xpRate = new FloatStat("xpRate", 1, 1, 999);
        public AnimationCurve xpCurve;
        public GameObject xpMeter;
        public GameObject levelUpParticle, levelUpText;

        public FloatStat XpRate
        {
            get => xpRate;
            set => xpRate = value;
        }
        
        public event ILevelManagerEventHandler OnGetXP;
        
        void Awake()
        {
            // A second manager destroys its own GameObject and keeps the first instance.
            if (Instance != null && Instance != this)
            {
                 Destroy(gameObject); 
                 return;
            }
            
            Instance = this; 
        }
        
        [ConsoleCommand("AddXP", "", AccessLevel.Development)]
        public static void AddXP(int value)
        {
            // Requires an instance to exist; the command has no fallback.
            Instance.SendXP(value);
        }
        
        public void SendXP(int value)
        {
            // Zero and negative amounts are dropped before any scaling.
            if(value <= 0) return;
            
            // For example, 10 XP at rate 1.5 becomes 15. The clamp keeps a small amount at a low
            // rate, such as 1 at rate 0.5, from flooring to 0.
            value = (int)(Mathf.Floor(value * xpRate.Current));
            value = Mathf.Clamp(value, 1, 10000000);
            
            // The bonus is value × CachedXPScale / 100, rounded down and added on top.
            value += Mathf.FloorToInt(value * (ScarletScale.Instance.CachedXPScale / 100));

            ScarletLevel.Instance.AddXP(value);

            // Familiar errors are logged so they do not stop the OnGetXP notification.
            try
            {
                if (GartaRel.Familiars.FamiliarAPI.Instance != null)
                {
                    GartaRel.Familiars.FamiliarAPI.Instance.IncrementXpOnCurrentFamiliar(value);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            OnGetXP?.Invoke(value);
        }
    }
}
