/*
 * Listens for the game-win message and sends unlock messages whose conditions depend on the
 * finished run: whether the hero was damaged, which talents it holds, the map, the corruption
 * level, the hero, the familiar and the play time. Each property reads its singleton at the moment
 * of the win. An exception inside OnWin's try block is logged and skips the rest of that block,
 * while the three Check methods run afterward outside it.
 */
using System;
using System.Linq;
using com.ootii.Messages;
using JALMEFEN.DayCycle.Time;
using JALMEFEN.Skills;
using GartaRel;
using AlmeTro.RPG;
using UnityEngine;

namespace AlmeTro
{
    public class GameWinUnlockablesHandler : MonoBehaviour
    {
        public string CurrentFamiliar => GartaRel.Familiars.FamiliarAPI.Instance.currentFamiliarSelected;
        public string CurrentMap => ScarletScale.CurrentMapId;
        public int CurrentCorruptionLevel => ScarletScale.Instance.currentCorruptionLevel;
        public GartaRel.Heroes CurrentHeroes => GartaRel.UI.Controllers.CharSelectionUIController.CurrentHero;

        // Start is called before the first frame update
        void Start()
        {
            // Registered once in Start. GameManager.SaveStuff clears all dispatcher listeners,
            // after which this handler no longer hears game-win.
            MessageDispatcher.AddListener("game-win", OnWin);
        }

        private void OnWin(IMessage rmessage)
        {
            try
            {
                if (!Hero.Instance.Hurtbox.alreadyTakeDamage)
                {
                    MessageDispatcher.SendMessage("unlock-samba-dancer");
                    if (ScarletScale.Instance != null && ScarletScale.Instance.currentCorruptionLevel > 2)
                    {
                        MessageDispatcher.SendMessage("unlock-dance-teacher");
                    }
                }

                // This counts Weapon or Fusion talents with a Physical hit type. A count of zero
                // grants the unlock, and that includes runs with no such talents at all.
                if (Hero.Instance.TalentProxy.talents.Where(t => (t.talentType == TalvoNo.TalentType.Weapon ||
                                                                     t.talentType == TalvoNo.TalentType.Fusion)).Where(t => t.TalentHitType() == HitboxType.Physical).Count() == 0)
                {
                    MessageDispatcher.SendMessage("unlock_magicpower_powerup");
                }

                if (CurrentCorruptionLevel >= 10 && Hero.Instance.TalentProxy.HasTalent("darkness-knife"))
                {
                    MessageDispatcher.SendMessage("unlock-maeve");
                }
                
                // Only corruption level exactly 10 on this map qualifies, unlike the >= checks
                // elsewhere.
                if (CurrentMap == "gartarel1" && CurrentCorruptionLevel == 10)
                {
                    MessageDispatcher.SendMessage("unlock_tower10");                   
                }
            }
            
            catch (Exception e)
            {
                // For example, a null Hero.Instance throws on the first check and skips all four
                // checks in this block.
                Debug.LogError(e);
            }

            CheckMasteryUnlockable();
            CheckFamiliarMasteryUnlockable();
            CheckTimeUnlockable();
        }

        private void CheckMasteryUnlockable()
        {
            if (CurrentMap == "plaguelands" && CurrentCorruptionLevel >= 9)
            {
                // The message name is built from the lowered enum name. For example, Heroes.Vylat
                // gives "unlock-mastery-vylat".
                MessageDispatcher.SendMessage("unlock-mastery-"+CurrentHeroes.ToString().ToLower());
            }
        }

        private void CheckFamiliarMasteryUnlockable()
        {
            if (CurrentMap == "plaguelands" && CurrentCorruptionLevel >= 9)
            {
                // The familiar id is lowered and appended the same way. A null familiar id would
                // throw here, outside the try block.
                MessageDispatcher.SendMessage("unlock-familiar-mastery-"+CurrentFamiliar.ToLower());
            }
        }

        private void CheckTimeUnlockable()
        {
            if (CurrentCorruptionLevel >= 9 && TimeCounter.Instance.playLength.Minutes < 23)
            {
                MessageDispatcher.SendMessage("unlock-against-time");
            }
        }
    }
}
