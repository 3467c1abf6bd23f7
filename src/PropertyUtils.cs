/*
 * Builds string paths for naming properties.
 */
using UnityEngine;

namespace BeastBreaker
{
    public static class PropertyUtils
    {
        /// <summary>
        /// For example "weight" becomes "m_Data.weight".
        /// </summary>
        public static string ConstructConstraintDataPropertyName(string property)
        {
            return $"m_Data.{property}";
        }
        
        
        /// <summary>
        /// Joins the transform's instance ID, the component's type name and the property with
        /// slashes.
        /// </summary>
        public static string ConstructCustomPropertyName(Component component, string property)
        {
            return $"{component.transform.GetInstanceID()}/{component.GetType()}/{property}";
        }
    }
}
