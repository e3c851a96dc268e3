/*
 * Holds a list of biome names set in the Inspector. Start and Update are empty, so the component
 * has no behaviour of its own at runtime.
 */
using System.Collections.Generic;
using JALMEFEN.Stats;
using GartaRel.Familiars;
using AlmeTro.RPG;
using UnityEngine;

namespace AlmeTro
{
    public class World : MonoBehaviour
    {
        public List<string> biomes = new List<string>();

        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            
        }
    }
}
