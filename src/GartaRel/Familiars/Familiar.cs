/*
 * Builds a familiar's runtime state from its record and the save: whether it is unlocked, its
 * stored XP, and the sprite of the stage matching its current level.
 */
using System.Linq;
using UnityEngine;

namespace GartaRel.Familiars
{
   public class Familiar
   {
      public string id;
      public FamiliarLevelInfo levelInfo;
      public bool unlocked;
      public FamiliarRecord record;
      public Sprite currentSprite;
      public int currentXp;

      public Sprite Icon => record.icon;
      public string Name => record.Title;
      public string Description => record.Description;
      public int CurrentLevel => levelInfo.GetCurrentLevel(currentXp);
      public float CurrentLevelNormalization => levelInfo.GetLevelNormalization(currentXp);

      public Familiar(FamiliarRecord record, ScarletSave save, AnimationCurve priceCurve, FamiliarLevelInfo levelInfo)
      {
         this.record = record;
         id = record.id;
         this.levelInfo = levelInfo;
         // Without a save, unlocked stays false and XP stays 0.
         if (save != null)
         {
            // A saved state unlocks the familiar when no unlockable has that trigger name or when
            // currentAmount reaches amountToUnlock; with no saved state or no database, only a
            // blank unlockableId unlocks.
            if (UnlockableDatabase.Instance != null && save.unlockableState.TryGetValue(record.unlockableId, out UnlockableState unlockableState))
            {
               if (unlockableState != null)
               {
                  var role = UnlockableDatabase.Instance.unlockables.FirstOrDefault(u=>u!=null && u.triggerName == record.unlockableId);
                  if (role == null)
                  {
                     unlocked = true;
                  }
                  else
                  {
                     unlocked = unlockableState.currentAmount >= role.amountToUnlock;
                  }
               }
               else
               {
                  unlocked = false;
               }
            }
            else
            {
               unlocked = string.IsNullOrWhiteSpace(record.unlockableId);
            }
         }

         if (save != null && save.familiarsState is { } &&
             save.familiarsState.TryGetValue(id, out FamiliarState state) && state != null)
         {
            currentXp = state.currentXp;
         }

         // Stages are indexed by level minus one, so the level from currentXp must lie between 1
         // and the stage count.
         currentSprite = this.record.GetStageByLevel(CurrentLevel).icon;
      }
   }
}
