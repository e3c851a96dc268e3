/*
 * Moves a minion to a DevourerManager's minionPoint and keeps its sprite facing the eater. Init
 * starts a timeToReachEater-second DOTween move of the Rigidbody2D. Face flips only when the
 * wanted side differs from IsFacingRight.
 */
using DG.Tweening;
using UnityEngine;

namespace GartaRel
{
   public class WorldEaterMinion : MonoBehaviour
   {
      private DevourerManager _eater;
      private Rigidbody2D _rigidbody2D;
      public SpriteRenderer spriteRenderer;
      public bool IsFacingRight = true;
      public float timeToReachEater = 10;

      public void Init(DevourerManager eater)
      {
         _rigidbody2D = GetComponent<Rigidbody2D>();
         _eater = eater;
         // The end point is read once here, so later movement of minionPoint does not retarget the
         // tween.
         tween = _rigidbody2D.DOMove(_eater.minionPoint.transform.position, timeToReachEater);
      }

      DG.Tweening.Core.TweenerCore<Vector2, Vector2, DG.Tweening.Plugins.Options.VectorOptions> tween;

      private void OnDestroy()
      {
         // Killing the tween keeps it from driving the Rigidbody2D of a destroyed object.
         if (tween != null)
         {
            tween.Kill();
         }
      }

      public void Update()
      {
         if (_eater != null)
         {
            // A zero horizontal offset counts as left.
            if ((_eater.transform.position - transform.position).normalized.x > 0)
            {
               Face(FacingDirections.Right);
            }
            else
            {
               Face(FacingDirections.Left);
            }
         }
      }

      public virtual void Face(FacingDirections facingDirection)
      {
         if (facingDirection == FacingDirections.Left)
         {
            if (IsFacingRight)
            {
               Flip();
            }
         }
         else
         {
            if (!IsFacingRight)
            {
               Flip();
            }
         }
      }

      /// <summary>
      /// Toggles the facing flag and flips the sprite over the x axis accordingly
      /// </summary>
      public virtual void Flip()
      {
         // Switch the way the player is labelled as facing.
         IsFacingRight = !IsFacingRight;
         // flipX is true while facing right, so the sprite is mirrored for right and drawn as is
         // for left.
         spriteRenderer.flipX = IsFacingRight;
      }
   }
}
