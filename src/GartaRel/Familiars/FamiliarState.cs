/*
 * Saved XP of one familiar, read by id when building a Familiar.
 */
using System;
using UnityEngine.Serialization;

namespace GartaRel.Familiars
{
   [Serializable]
   public class FamiliarState
   {
      public string id;
      public int currentXp;
   }
}
