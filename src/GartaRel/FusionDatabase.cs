/*
 * A component holding a fusion prefab and two item object references, set in the inspector, with
 * no logic of its own.
 */
using UnityEngine;

namespace GartaRel
{
    public class FusionDatabase : MonoBehaviour
    {
        public GameObject fusionPrefab;
        public GameObject fusionItem1;
        public GameObject fusionItem2;
    }
}
