/*
 * Adds, subtracts or sets an amount of one currency in the WalletSystem singleton, with the amount
 * either fixed or taken from the talent's level value.
 */
using UnityEngine;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;
using AlmeTro.Currency;

namespace AlmeTro.RPG
{
    public class CurrencyModifierAction : TalvoNo.Action
    {
        public bool canScale;
        public float changeValue;
        public CurrencyChange currencyChangeType;
        public Currencies currency;

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            // Scaling overwrites changeValue itself, so the level value replaces the inspector
            // value.
            if(canScale)
                changeValue = OwnerTalent.LevelValue<float>();

            // Each case floors the amount to an int first: 2.9 becomes 2, and -0.5 becomes -1.
            switch (currencyChangeType)
            {
                case CurrencyChange.Add:
                    WalletSystem.Instance.AddCurrency(currency, Mathf.FloorToInt(changeValue));
                    break;
                case CurrencyChange.Subtract:
                    WalletSystem.Instance.SubCurrency(currency, Mathf.FloorToInt(changeValue));
                    break;
                case CurrencyChange.Set:
                    WalletSystem.Instance.SetCurrency(currency, Mathf.FloorToInt(changeValue));
                    break;
            }
        }
    }
}
