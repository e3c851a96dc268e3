/*
 * Integer stat built from a clamped base and a list of modifiers. Flat applies the base-percentage
 * and flat modifiers, while Current goes on to apply flat-percentage and percentage modifiers to
 * the running total. Both results are clamped to [minValue, maxValue] and rounded. Modifiers are
 * added, and removed by their source string.
 */
using UnityEngine;
using System.Linq;

namespace JALMEFEN.Stats
{
    public class IntStat : Stat
    {
        public int rawValue;

        private int _base;
        public int Base
        {
            // The stored base is clamped before any modifier sees it.
            get => Mathf.RoundToInt(Mathf.Clamp(_base, minValue, maxValue));
        }

        public int minValue;
        public int maxValue;

        public int Flat
        {
            get
            {
                float finalValue = Base;
                foreach (AttributeModifier mod in modifiers)
                {
                    if (mod.type == AttributeType.BasePercentage)
                    {
                        float num = 0f;
                        // Base-percentage amounts always scale the clamped Base, not the running
                        // total, so several of them add up instead of compounding. The sign of
                        // mod.value alone decides whether the amount is added or taken away.
                        num = Mathf.Abs((mod.value / 100f) * Base);

                        if (mod.value >= 0)
                        {
                            finalValue += num;
                        }
                        else
                        {
                            finalValue -= num;
                        }
                    }
                }

                foreach (AttributeModifier mod in modifiers)
                {
                    if (mod.type == AttributeType.Flat)
                    {
                        finalValue += mod.value;
                    }
                }

                // Example: Base 100 with a +10 base percentage and +5 flat gives 110, then 115.
                return Mathf.RoundToInt(Mathf.Clamp(finalValue, minValue, maxValue));
            }
        }
        

        public int Current
        {
            get
            {
                float finalValue = Base;
                foreach (AttributeModifier mod in modifiers)
                    if (mod.type == AttributeType.BasePercentage)
                    {
                        float num = 0;
                        num = Mathf.Abs((mod.value / 100f) * Base);

                        if (mod.value >= 0)
                        {
                            finalValue += num;
                        }
                        else
                        {
                            finalValue -= num;
                        }
                    }

                foreach (AttributeModifier mod in modifiers)
                    if (mod.type == AttributeType.Flat)
                    {
                        finalValue += mod.value;
                    }

                foreach (AttributeModifier mod in modifiers)
                    if (mod.type == AttributeType.FlatPercentage)
                    {
                        float num = 0;
                        // These two passes scale the running total, so order matters: flat
                        // percentage compounds on top of flat, and each percentage modifier
                        // compounds on the one before it.
                        num = Mathf.Abs((mod.value / 100f) * finalValue);

                        if (mod.value >= 0)
                        {
                            finalValue += num;
                        }
                        else
                        {
                            finalValue -= num;
                        }
                    }

                foreach (AttributeModifier mod in modifiers)
                    if (mod.type == AttributeType.Percentage)
                    {
                        float num = 0;
                        num = Mathf.Abs((mod.value / 100f) * finalValue);

                        if (mod.value >= 0)
                        {
                            finalValue += num;
                        }
                        else
                        {
                            finalValue -= num;
                        }
                    }

                // Example: Base 100 with +10 base percentage, +5 flat, +20 flat percentage and -10
                // percentage steps through 110, 115, 138 and 124.2, which rounds to 124.
                return Mathf.RoundToInt(Mathf.Clamp(finalValue, minValue, maxValue));
            }
        }

        public void SetBase(int value)
        {
            _base = value;
        }

        public void AddModifier(AttributeModifier mod)
        {
            modifiers.Add(mod);
        }

        public bool HasModifier(string source)
        {
            // True if any modifier has this source; matching is exact string equality.
            var modifier = modifiers.FirstOrDefault(m => m.source == source);
            return modifier != null;
        }

        public void RemoveModifier(string source)
        {
            // Removes every modifier from that source, not just the first.
            modifiers.RemoveAll(m => m.source.Equals(source));
        }

        public IntStat(string name, int baseValue, int minValue, int maxValue)
        {
            this.name = name;
            // The base is stored unclamped; clamping happens each time Base is read.
            _base = baseValue;
            this.minValue = minValue;
            this.maxValue = maxValue;
        }
    }
}
