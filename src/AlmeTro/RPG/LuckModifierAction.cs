/*
 * Adds a flat modifier to one of the wallet system's two luck rates, drop rate or collect rate,
 * when the pipeline triggers this action, and removes it again on disposal. Act picks the rate
 * from luckType and the sign from rateChange, and tags the modifier with the inherited _tempId.
 * Dispose removes by that same id from the rate that luckType names.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using AlmeTro.Currency;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class LuckModifierAction : Action
    {
        /// <summary>
        /// Magnitude of the modifier. SubRate negates it, so a value of 5 becomes -5 on the rate.
        /// </summary>
        [SerializeField] public int value;
        [SerializeField] public LuckChange luckType;
        [SerializeField] public RateChange rateChange;
        [SerializeField] public JALMEFEN.Stats.AttributeType attributeType;
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            // A rateChange outside the two listed cases adds no modifier.
            switch (luckType){
                case LuckChange.DropRate:
                    switch (rateChange)
                    {
                        case RateChange.AddRate:
                            WalletSystem.Instance.DropRate.AddModifier(new JALMEFEN.Stats.AttributeModifier(value, _tempId, 0, attributeType));
                            break;
                        case RateChange.SubRate:
                            WalletSystem.Instance.DropRate.AddModifier(new JALMEFEN.Stats.AttributeModifier(-value, _tempId, 0, attributeType));
                            break;
                    }
                    break;
                
                case LuckChange.CollectRate:
                    switch (rateChange)
                    {
                        case RateChange.AddRate:
                            WalletSystem.Instance.CollectRate.AddModifier(new JALMEFEN.Stats.AttributeModifier(value, _tempId, 0, attributeType));
                            break;
                        case RateChange.SubRate:
                            WalletSystem.Instance.CollectRate.AddModifier(new JALMEFEN.Stats.AttributeModifier(-value, _tempId, 0, attributeType));
                            break;
                    }   
                   break;
            }
        }

        public override void Dispose()
        {
            // Removal goes by _tempId alone, so it relies on luckType still naming the rate that
            // Act wrote to.
            switch (luckType)
            {
                case LuckChange.DropRate:
                    WalletSystem.Instance.DropRate.RemoveModifier(_tempId);
                    break;
                case LuckChange.CollectRate:
                    WalletSystem.Instance.CollectRate.RemoveModifier(_tempId);
                    break;
            }
        }
    }
}
