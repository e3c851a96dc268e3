/*
 * Asset for a familiar: title and description looked up by id, the unlockable trigger that gates
 * it, and one stage per level.
 */
using System.Collections.Generic;
using JALMEFEN.Language;
using UnityEngine;
using UnityEngine.Serialization;

namespace GartaRel.Familiars
{
   [CreateAssetMenu(fileName = "New Familiar", menuName = "New Familiar", order = 0)]
   public class FamiliarRecord:ScriptableObject
   {
      public string id;
      public string Title => Intl.Get(id, DefaultTitle);
      public Sprite icon;
      public string Description => Intl.Get(id + "description", DefaultDescription);
      public string unlockableId;
      
      [Header("Stages")]
      public List<FamiliarStage> stages = new List<FamiliarStage>();
   
      public string DefaultTitle;
      public string DefaultDescription;

      /// <summary>
      /// Levels are 1-based: level 1 returns stages[0].
      /// </summary>
      public FamiliarStage GetStageByLevel(int level) => stages[level - 1];
   }
}
