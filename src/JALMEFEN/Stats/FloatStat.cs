/*
 * Holds the stat value types and an inspector description that builds them. FloatStat turns a
 * stored base and the modifiers list it gets from Stat into effective values. The base is clamped
 * to [minValue, maxValue], and base-percentage plus flat modifiers give Flat. Current goes on to
 * apply flat-percentage and then percentage modifiers to the running total before clamping again.
 * InspectorStat keeps fields for every kind of stat and builds only the kind its type selects.
 */
using UnityEngine;
using System.Linq;
using Sirenix.OdinInspector;

namespace JALMEFEN.Stats {
    [InlineProperty(LabelWidth = 100)]
    public class BoolStat : Stat {
        [ToggleLeft] public bool value;

        public BoolStat(bool value) {
            this.value = value;
        }
    }

    [System.Serializable]
    public class FloatStat : Stat {
        [SerializeField] protected float _base;
        /// <summary>
        /// The stored value is not clamped when set, only on every read, so changing minValue or
        /// maxValue later changes Base as well.
        /// </summary>
        public virtual float Base => Mathf.Clamp(_base, minValue, maxValue);
        public float minValue;
        public float maxValue;

        /// <summary>
        /// Sums the base with base-percentage and flat modifiers only, leaving out both
        /// percentage-of-total kinds. Example: Base 100, a +10 base-percentage and a +5 flat give
        /// 115.
        /// </summary>
        public virtual float Flat {
            get {
                float total = Base;

                foreach (AttributeModifier mod in modifiers) {
                    if (mod.type == AttributeType.BasePercentage) {
                        float value = 0f;
                        // The percentage is always of Base, never of the running total, so two +10
                        // entries on a base of 100 add 10 each for 120; the sign of mod.value
                        // decides whether the amount is added or taken away.
                        value = Mathf.Abs(mod.value / 100f * Base);
                        if (mod.value >= 0) total += value;
                        else total -= value;
                    }
                }

                foreach (AttributeModifier mod in modifiers) {
                    if (mod.type == AttributeType.Flat) {
                        total += mod.value;
                    }
                }
                return Mathf.Clamp(total, minValue, maxValue);
            }
        }

        /// <summary>
        /// Applies four passes in a fixed order: base-percentage of Base, flat, flat-percentage of
        /// the running total, then percentage of the running total. Example: Base 100, +10
        /// base-percentage gives 110, +5 flat gives 115, +20 flat-percentage gives 138, and -50
        /// percentage takes 69 away, leaving 69 before the clamp.
        /// </summary>
        public virtual float Current {
            get {
                float total = Base;
                foreach (AttributeModifier mod in modifiers) {
                    if (mod.type == AttributeType.BasePercentage) {
                        float value = 0f;
                        value = Mathf.Abs(mod.value / 100f * Base);
                        if (mod.value >= 0) total += value;
                        else total -= value;
                    }
                }
                    
                foreach (AttributeModifier mod in modifiers) {
                    if (mod.type == AttributeType.Flat) {
                        total += mod.value;
                    }
                }

                foreach (AttributeModifier mod in modifiers) {
                    if (mod.type == AttributeType.FlatPercentage) {
                        float value = 0f;
                        // Each flat-percentage modifier works on the total left by the one before
                        // it, so two +10 entries on 100 compound to 110 and then 121.
                        value = Mathf.Abs(mod.value / 100f * total);
                        if (mod.value >= 0) total += value;
                        else total -= value;
                    }
                }

                foreach (AttributeModifier mod in modifiers) {
                    if (mod.type == AttributeType.Percentage) {
                        float value = 0f;
                        value = Mathf.Abs(mod.value / 100f * total);
                        if (mod.value >= 0) total += value;
                        else total -= value;
                    }
                }
                
                return Mathf.Clamp(total, minValue, maxValue);
            }
        }

        /// <summary>
        /// Mathf.RoundToInt sends halves to the even integer, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public int BaseInt => Mathf.RoundToInt(Base);
        public int CurrentInt => Mathf.RoundToInt(Current);
        public int FlatInt => Mathf.RoundToInt(Flat);

        public void SetBase(float value) {
            this._base = value;
        }

        protected FloatStat() { }

        /// <summary>
        /// With the default bounds, a negative base reads as 0.
        /// </summary>
        public FloatStat(string name, float baseValue, float minValue = 0f, float maxValue = float.MaxValue) {
            this.name = name;
            this._base = baseValue;
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        public void AddModifier(AttributeModifier mod) {
            modifiers.Add(mod);
        }

        public bool HasModifier(string source) {
            return modifiers.FirstOrDefault(m => m.source == source) != null;
        }
        
        public bool HasModifier(string source, int sk) {
            return modifiers.FirstOrDefault(m => m.source == source && m.sk == sk) != null;
        }

        /// <summary>
        /// Removes every modifier with this source, not only the first, and reports whether at
        /// least one went.
        /// </summary>
        public bool RemoveModifier(string source) {
            return modifiers.RemoveAll(m => m.source.Equals(source)) > 0;
        }

        public void RemoveModifier(string source, int sk) {
            modifiers.RemoveAll(m => m.source.Equals(source) && m.sk == sk);
        }

    }
    
    [System.Serializable]
    public class InspectorStat{
        public string name;
        public StatTypes type;
        public bool boolValue;
        
        /// <summary>
        /// Value fields are hidden in the inspector for boolean stats, but the min and max fields
        /// stay visible for every type.
        /// </summary>
        [HideIf(
            "IsBoolean", true)]
        public float floatValue;
        public float minFloat;
        public float maxFloat;

        [Space] [HideIf(
            "IsBoolean", true)]
        public int intValue;
        public int minInt;
        public int maxInt;
        
        [Space] [HideIf(
            "IsBoolean", true)]
        public string stringValue;

        [Space] [ReadOnly] public string currentValue;
        [ReadOnly] public string currentMaxValue;

        private bool IsBoolean() {
            return type == StatTypes.Boolean;
        }

        private bool IsFloat() {
            return type == StatTypes.Float;
        }

        private bool IsInt() {
            return type == StatTypes.Int;
        }

        private bool IsString() {
            return type == StatTypes.String;
        }

        /// <summary>
        /// Returns null unless type is Float, and each builder does the same for its own type, so
        /// callers must pick the builder matching type or check for null.
        /// </summary>
        public FloatStat BuildFloat() {
            if (IsFloat()) {
                return new FloatStat(
                    name: name,
                    baseValue: floatValue,
                    minValue: minFloat,
                    maxValue: maxFloat                   
                );
            }
            return null;
        }
        
        public IntStat BuildInt() {
            if (IsInt()) {
                return new IntStat(
                    name: name,
                    baseValue: intValue,
                    minValue: minInt,
                    maxValue: maxInt                   
                );
            }
            return null;
        }
        
        public BoolStat BuildBool() {
            if (IsBoolean()) {
                return new BoolStat(
                    value: boolValue  
                );
            }
            return null;
        }

        public StringStat BuildString() {
            if (IsString()) {
                return new StringStat(
                    stringValue  
                );
            }
            return null;
        }
    }
}
