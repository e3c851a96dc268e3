/*
 * Holds the scene's SkillNonRegular and casts it at positions passed in through the static
 * Instance, which is set in Start.
 */
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
   public class PertinentStarManager : MonoBehaviour
   {
      public static PertinentStarManager Instance;
      private SkillNonRegular _skill;

      private void Start()
      {
         Instance = this;
         _skill = GetComponent<SkillNonRegular>();
      }

      public void CastSkillOnPosition(Vector3 position)
      {
         _skill.CastOnExactPosition(position);
      }
   }
}
