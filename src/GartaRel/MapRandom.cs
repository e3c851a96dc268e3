/*
 * A decoration that randomly shows or hides itself. After Awake it searches up its parents, one
 * level per frame, for the owning Chunk. It registers with that chunk and then rolls: activated
 * comes from PXDice.GiveMe(chance), and the object's active state is set to match. The chunk
 * re-rolls it on each enable and distance-culls it while activated. forcedDeactivation makes every
 * later roll hide the object.
 */
using System.Collections;
using System.Collections.Generic;
using Dravirel.Helpers;
using UnityEngine;

namespace GartaRel
{
    public class MapRandom : MonoBehaviour
    {
        public bool activated;
        [Range(0, 100)] public float chance;
        public float maxDistance = 50;
        public Transform pivot;

        [SerializeField]
        private Chunk _chunk;

        public bool forcedDeactivation;

        public void Awake()
        {
            StartCoroutine(GetMapRoutine());
        }

        private IEnumerator GetMapRoutine()
        {
            Transform p = transform.parent;
            // Climbing one level per frame means registration and the first roll can come a few
            // frames after Awake.
            while (p != null && _chunk == null)
            {
                _chunk = p.GetComponent<Chunk>();
                p = p.parent;
                yield return null;
            }

            if (_chunk != null)
            {
                // Without a Chunk ancestor the object still rolls once but is never
                // distance-culled or re-rolled.
                _chunk.AddOnRandomList(this);
            }
            
            Roll();
        }

        public void ForcedDeactivationEnabled()
        {
            forcedDeactivation = true;
            gameObject.SetActive(false);
        }

        public virtual void Roll(){
            if (forcedDeactivation)
            {
                gameObject.SetActive(false);
                // activated is left as it was when the roll is skipped.
                return;
            }
            activated = PXDice.GiveMe(chance);
            gameObject.SetActive(activated);
        }
    }
}
