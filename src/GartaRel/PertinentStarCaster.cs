/*
 * After delayToCast seconds, asks PertinentStarManager to cast at the spot this object held when
 * enabled. The coroutine only yields on its first step, so targetPosition is stored before it is
 * read.
 */
using System.Collections;
using System.Collections.Generic;
using Lean.Pool;
using UnityEngine;

namespace GartaRel
{
   public class PertinentStarCaster : MonoBehaviour
   {
      public float delayToCast = 1;
      private Vector3 targetPosition;

      public void OnEnable()
      {
         StartCoroutine(CastSkill());
         this.targetPosition = this.transform.position;
      }

      IEnumerator CastSkill()
      {
         yield return new WaitForSeconds(delayToCast);
         PertinentStarManager.Instance.CastSkillOnPosition(targetPosition);
      }
   }
}
