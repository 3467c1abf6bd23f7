/*
 * Couples a modifier kind, which is None or a strength or weakness, with the condition type it
 * refers to.
 */
namespace BeastBreaker.Data
{
    public class BeastModifier
    {
        public Type type;
        public BeastConditionType conditionType;
        
        public enum Type
        {
            None,
            StrongVsCondition,
            WeakVsCondition,
        }
    }
}
