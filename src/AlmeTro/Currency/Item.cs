/*
 * Shop item definition stored as an asset and created from the "New Item/Item" menu. Its
 * serialized fields are edited in the Inspector and exposed read-only through expression-bodied
 * properties.
 */
using UnityEngine;

namespace AlmeTro.Currency
{
        [CreateAssetMenu(fileName = "Item", menuName = "New Item/Item", order = 0)]
        public class Item : ScriptableObject
        {
                [SerializeField] public string name;
                [SerializeField] public int price;
                [SerializeField] public Sprite sprite;
                [SerializeField] public string meta;
                [SerializeField] public Currencies currency;
                [SerializeField] public Rarity rarity;
                /// <summary>
                /// No matching property exists, so callers read this field directly.
                /// </summary>
                [SerializeField] public GameObject prefab;

                public string Name => name;
                public int Price => price;
                public Sprite Sprite => sprite;
                public string Meta => meta;
                public Currencies Currency => currency;
                public Rarity Rarity => rarity;
        }
}
