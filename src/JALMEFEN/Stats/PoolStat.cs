/*
 * Pool stat, such as health, with a current amount kept beside a computed maximum. Max runs the
 * full modifier pipeline (base percentage, flat, flat percentage, percentage), clamps to [0,
 * 9999999] and rounds; Flat stops after the flat stage. Remove and Add move the current amount and
 * clamp it to [0, Max], and Restore refills it. The constructor refills once, so modifiers added
 * later raise Max without filling the gap.
 */
using UnityEngine;

namespace JALMEFEN.Stats
{
    public class PoolStat : FloatStat
    {
        public override float Base
        {
            get => Mathf.Clamp(_base, minValue, maxValue); //Removi o arredondamento, porque ele está atrasado na hora de aumentar a vida, e estava fazendo a % da vida mudar quando adicionava valor
        }

        private float _lastMax = 0f;

        public float Max
        {
            get
            {
                // Base-percentage amounts come from Base, while flat-percentage and percentage
                // amounts compound on the running total.
                float finalValue = Base;
                foreach (AttributeModifier mod in modifiers)
                {
                    if (mod.type == AttributeType.BasePercentage)
                    {
                        float num = 0f;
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

                foreach (AttributeModifier mod in modifiers)
                {
                    if (mod.type == AttributeType.FlatPercentage)
                    {
                        float num = 0f;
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
                }

                foreach (AttributeModifier mod in modifiers)
                {
                    if (mod.type == AttributeType.Percentage)
                    {
                        float num = 0f;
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
                }

                // Example: Base 100 with a +20 base percentage and +10 flat gives 130; a +50 flat
                // percentage then makes 195.
                float returnValue = Mathf.Clamp(finalValue, 0, 9999999);
                if(_lastMax != 0f) //Estou recalculando quanto o HP está em porcentagem, pois se modificarmos o MaxHP fora daqui(Limite de MaxHP), o hp atual não sera modificado
                {
                    var percentage = returnValue / _lastMax;
                    _lastMax = returnValue;
                    _current = _current * percentage;
                }
                return Mathf.RoundToInt(returnValue);
            }
        }

        public override float Flat
        {
            get
            {
                // Base-percentage amounts come from Base and flat modifiers are added; the result
                // is clamped to [0, 100000000] without rounding.
                float finalValue = Base;
                foreach (AttributeModifier mod in modifiers)
                {
                    if (mod.type == AttributeType.BasePercentage)
                    {
                        float num = 0f;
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

                return Mathf.Clamp(finalValue, 0f, 100000000); //Sem arredondamento, porque se arredondar, o valor que aumenta o base da MaxHP é mantido pos-remoção, vendo que depois o MaxHP arredonda exatamente, o base não arredonda exatamente antes de sair.
            }
        }
        private float _current;
        public float Normalized
        {
            // Share of the pool filled, from 0 to 100; a Max of zero makes the float division give
            // a non-finite result.
            get => 100f * (_current / Max);
        }

        /// <summary>
        /// When true, Remove and Add round the clamped amount to a whole number.
        /// </summary>
        public bool intRoundedRemovalAndAdding = false;
        /// <summary>
        /// Max times Normalized over 100 reduces to the stored amount, so Current is _current
        /// rounded; for example, Max 200 and _current 150.4 give Normalized 75.2 and Current 150.
        /// </summary>
        public override float Current { get => Mathf.RoundToInt((Max * Normalized) / 100f); }
        
        public PoolStat(string name, float baseValue, float minValue, float maxValue, bool intRounding = false) : base(name, baseValue, minValue, maxValue)
        {
            intRoundedRemovalAndAdding = intRounding;
            // Fills the pool to Max as computed at construction, before any modifier exists.
            Restore();
        }

        public void Restore()
        {
            // Uses the rounded Max, so a refilled pool holds a whole number.
            _current = Max;
        }

        public void Remove(float value)
        {
            _current -= value;
            // Clamping keeps the amount between zero and the current Max; removing more than is
            // left stops at zero, so 30 minus 50 gives 0.
            _current = intRoundedRemovalAndAdding ? Mathf.RoundToInt(Mathf.Clamp(_current, 0, Max)) : Mathf.Clamp(_current, 0, Max);
        }

        public void Add(float value)
        {
            _current += value;
            // Adding past the maximum stops at Max, so any excess is discarded.
            _current = intRoundedRemovalAndAdding ? Mathf.RoundToInt(Mathf.Clamp(_current, 0, Max)) : Mathf.Clamp(_current, 0, Max);
        }

        public override string ToString()
        {
            return $" Name: {name}\n Base: {Base}\n Current: {Current}\n ================== \n";
        }
    }
}
