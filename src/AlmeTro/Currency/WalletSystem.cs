/*
 * Singleton wallet that keeps three capped balances (cores, tears and gold) and lets other code
 * add, subtract or set them by Currencies value. Each change first raises its event with the
 * requested amount, then applies it only if the balance passes a guard. Caps are enforced loosely:
 * additions and subtractions may overshoot, and Update clamps every balance back into 0..max each
 * frame. CollectRate scales every addition, and both rate stats are created in Awake, so
 * AddCurrency needs the singleton to have woken first.
 */
using UnityEngine;
using JALMEFEN.Stats;

namespace AlmeTro.Currency
{
    public sealed class WalletSystem : MonoBehaviour
    {
        public static WalletSystem Instance;

        [SerializeField] private int tears;
        [SerializeField] private int tearsMax;
        [SerializeField] private int cores;
        [SerializeField] private int coreMax;
        [SerializeField] private int gold;
        [SerializeField] private int goldMax;

        public event WalletSystemCurrencyHandle OnAddCurrency;
        public event WalletSystemCurrencyHandle OnSubCurrency;
        public event WalletSystemCurrencyHandle OnSetCurrency;
        public int Cores => cores;
        public int Tears => tears;
        public int Gold => gold;
        public FloatStat DropRate { get; private set; }
        public FloatStat CollectRate { get; private set; }

        private void Awake()
        {
           
            // A second wallet destroys its own GameObject and returns, so the first instance and
            // its balances stay in place.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            
            Instance = this;
            
            DropRate = new FloatStat("dropRate", 1, 1, 999);
            CollectRate = new FloatStat("collectRate", 1, 1, 999);
        }

        private void Update()
        {
            cores = Mathf.Clamp(cores, 0, coreMax);
            tears = Mathf.Clamp(tears, 0, tearsMax);
            gold = Mathf.Clamp(gold, 0, goldMax);
        }

        /// <summary>
        /// Example with coreMax 100, cores 95 and a collect rate of 1: adding 10 gives 105 until
        /// the next Update clamps it to 100. With cores already at 100, the guard skips the
        /// addition entirely.
        /// </summary>
        public void AddCurrency(Currencies currency, int value)
        {
            // Listeners receive the unscaled value, even when the guard below then rejects the
            // change.
            OnAddCurrency?.Invoke(currency, value);
            switch (currency)
            {
                case Currencies.Core:
                    if (cores >= 0 && cores < coreMax)
                    {
                      cores += value*CollectRate.CurrentInt;
                    }
                    break;
                case Currencies.Tears:
                    if (tears >= 0 && tears < tearsMax)
                    {
                        tears += value*CollectRate.CurrentInt;
                    }
                    break;
                case Currencies.Gold:
                    if (gold >= 0 && gold < goldMax)
                    {
                        gold += value* CollectRate.CurrentInt;
                    }
                    break;
            }
        }
        
        /// <summary>
        /// There is no lower bound here: 5 cores minus 8 leaves -3 until Update clamps it to 0, and
        /// the event still carries the full 8.
        /// </summary>
        public void SubCurrency(Currencies currency, int value)
        {
            OnSubCurrency?.Invoke(currency, value);
            switch (currency)
            {
                case Currencies.Core:
                    if (cores >= 0)
                    {
                        cores -= value;
                    }
                    break;
                case Currencies.Tears:
                    if (tears >= 0)
                    {
                        tears -= value;
                    }
                    break;
                case Currencies.Gold:
                    if (gold >= 0)
                    {
                        gold -= value;
                    }
                    break;
            }
        }
        /// <summary>
        /// The value must be strictly below the cap, so setting a balance exactly to its maximum is
        /// ignored, as are negatives. The event fires either way.
        /// </summary>
        public void SetCurrency(Currencies currency, int value)
        {
            OnSetCurrency?.Invoke(currency, value);
            switch (currency)
            {
                case Currencies.Core:
                    if (value >= 0 && value < coreMax)
                    {
                        cores = value;
                    }
                    break;
                case Currencies.Tears:
                    if (value >= 0 && value < tearsMax)
                    {
                        tears = value;
                    }
                    break;
                case Currencies.Gold:
                    if (value >= 0 && value < goldMax)
                    {
                        gold = value;
                    }
                    break;
            }
        }
    }
}
