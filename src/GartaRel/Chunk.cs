/*
 * A map chunk that distance-culls its MapRandom decorations. Each MapRandom registers itself
 * through AddOnRandomList. On enable the chunk re-rolls every registered entry and starts
 * LODRoutine. That loop runs until disable, enabling activated entries within their maxDistance of
 * the player and disabling those beyond it. The distance is measured from an entry's pivot when it
 * has one. To spread the work, the loop yields after every five entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace GartaRel
{
    public class Chunk : MonoBehaviour
    {
        public List<MapRandom> randoms = new List<MapRandom>();

        public void AddOnRandomList(MapRandom r)
        {
            randoms.Add(r);
        }

        public IEnumerator LODRoutine()
        {
            while (true)
            {
                
                // Counts entries visited in this batch. With 12 entries the loop yields after
                // entries 5 and 10, then once more at the end of the pass.
                int control = 0;
                for (int index = 0; index < randoms.Count; index++)
                {
                    control++;
                    var r = randoms[index];
                    // Null entries and entries whose roll failed are left exactly as their roll
                    // set them.
                    if (r == null || !r.activated)
                    {
                        continue;
                    }

                    float distance = 0;

                    if (r.pivot == null)
                    {
                        distance = Vector2.Distance(ScarletController.Instance.transform.position, r.transform.position);
                    }
                    else
                    {
                        distance = Vector2.Distance(ScarletController.Instance.transform.position, r.pivot.position);
                    }

                    if (distance < r.maxDistance)
                    {
                        // In range, an inactive entry is switched on unless a boss fight is
                        // happening, in which case it is kept off.
                        if(!r.gameObject.activeInHierarchy)
                        {
                            if (AlmeTro.GameManager.Instance != null)
                            {
                                if (AlmeTro.GameManager.Instance.bossFightIsHappening)
                                {
                                    r.gameObject.SetActive(false);
                                }
                                else
                                {
                                    r.gameObject.SetActive(true);
                                }
                            }
                            else
                            {
                                r.gameObject.SetActive(true);
                            }
                        }
                    }
                    else
                    {
                        // Out of range, active entries are switched off regardless of boss state.
                        if (r.gameObject.activeInHierarchy)
                        {
                            r.gameObject.SetActive(false);
                        }
                    }

                    if (control >= 5)
                    {
                        control = 0;
                        yield return null;
                    }
                }
                
                yield return null;
            }
        }

        void OnEnable()
        {
            foreach (var r in randoms)
            {
                // Re-rolling on every enable gives a pooled chunk a fresh decoration layout each
                // time it is respawned.
                r.Roll();
            }
            // Started by name so that StopCoroutine with the same name in OnDisable can stop it.
            StartCoroutine("LODRoutine");
        }

        void OnDisable()
        {
            StopCoroutine("LODRoutine");
        }
    }
}
