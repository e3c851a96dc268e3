/*
 * Pickup that, when a collider tagged "Player" enters its 2D trigger, credits collectableValue of
 * collectableCurrency to the wallet singleton and then destroys itself.
 */
using UnityEngine;

namespace AlmeTro.Currency
{
    public class CollectCurrency: MonoBehaviour
    {
        public int collectableValue;
        public Currencies collectableCurrency;

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag.Equals("Player"))
            {
                // The wallet multiplies this amount by its collect rate, so the field holds a base
                // amount.
                WalletSystem.Instance.AddCurrency(collectableCurrency, collectableValue);
                Destroy(gameObject);
            }
        }
    }
}
