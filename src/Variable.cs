/*
 * An integer paired with a base value. It converts to and from int implicitly, and shows itself in
 * a positive or negative colour when its current value differs from the base.
 */
using UnityEngine;

namespace BeastBreaker
{
    public struct Variable
    {
        public int value;
        public int baseValue;

        public Variable(int value)
        {
            this.value = value;
            baseValue = value;
        }

        public Variable(int value, int baseValue)
        {
            this.value = value;
            this.baseValue = baseValue;
        }

        public static implicit operator int(Variable var)
        {
            return var.value;
        }

        /// <summary>
        /// Converting from int sets both fields equal, so the result displays plain.
        /// </summary>
        public static implicit operator Variable(int intValue)
        {
            return new Variable(intValue);
        }

        /// <summary>
        /// For example, value 7 with base 5 is wrapped in the positive colour tag, and 5 with base
        /// 5 gives plain "5". Coloured output reads BBToolbox.I.
        /// </summary>
        public string GetDisplayString()
        {
            if (value > baseValue)
            {
                return $"<color=#{Galnefen.VoHelp.ColorToHex(BBToolbox.I.visualSettings.varPositiveColor)}>{value}</color>";
            }
            if (value < baseValue)
            {
                return $"<color=#{Galnefen.VoHelp.ColorToHex(BBToolbox.I.visualSettings.varNegativeColor)}>{value}</color>";
            }

            return $"{value}";
        }
    }
}
