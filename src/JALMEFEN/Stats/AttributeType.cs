using JALMEFEN.ActionPipelineSystem;
using Sirenix.OdinInspector;
using UnityEngine;

namespace JALMEFEN.Stats
{
    // It helps us identify how a value should be calculated.
    public enum AttributeType
    {
        /// <summary>
        /// Flat shares Simple's value, so a modifier built with the default type is summed as Flat
        /// by FloatStat.
        /// </summary>
        Simple, Percentage, BasePercentage, FlatPercentage, Flat = Simple
    }   
}
