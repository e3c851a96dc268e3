/*
 * A MapRandom whose roll works on a list of child decorations rather than on itself. It hides
 * every listed decoration, picks one through PXDice.Range and shows it only if
 * PXDice.GiveMe(chance) succeeds. Its own active state and activated flag are left untouched, and
 * forcedDeactivation is not consulted.
 */
using System.Collections.Generic;
using Dravirel.Helpers;
using UnityEngine;

namespace GartaRel
{
    public class MapRandomMulti : MapRandom
    {
        private Chunk _chunk;
        
        [Range(0, 100)]public List<GameObject> decorations = new List<GameObject>();

        public override void Roll()
        {
            foreach (GameObject g in decorations)
            {
                g.SetActive(false);
            }

            if (decorations.Count > 0)
            {
                // With an empty list all decorations stay hidden and nothing is rolled.
                decorations[PXDice.Range(0, decorations.Count)].SetActive(PXDice.GiveMe(chance));
            }
        }
    }
}
