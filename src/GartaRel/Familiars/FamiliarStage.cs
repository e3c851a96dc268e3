/*
 * One level of a familiar: its icon, prefab and granted talent.
 */
using System;
using TalvoNo;
using UnityEngine;

namespace GartaRel.Familiars
{
   [Serializable]
   public class FamiliarStage
   {
      public Sprite icon;
      public GameObject prefab;
      public Talent talent;
   }
}
