using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities
{
    public static class AbilityTextUtil
    {
        /// <summary>
        /// Fills a tooltip template from the ability: each "{Name}" becomes the current value of
        /// the ability's variable of that name. Unknown names stay as they are.
        /// </summary>
        public static string BuildTooltipString(Ability ability, string text)
        {
            if (ability == null || ability.variables == null || string.IsNullOrEmpty(text))
                return text;

            foreach (var variable in ability.variables)
            {
                text = text.Replace("{" + variable.name + "}", variable.currentValue.ToString());
            }

            return text;
        }
    }
}
