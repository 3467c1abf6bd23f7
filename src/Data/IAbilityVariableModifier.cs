namespace BeastBreaker.Data
{
    /// <summary>
    /// A step in the calculation of an ability variable. Modifiers that should apply are sorted by
    /// priority, lowest first, and each takes the previous result.
    /// </summary>
    public interface IAbilityVariableModifier
    {
        int GetPriority();

        bool ShouldApplyModifier();

        int ApplyModifier(int value);
    }
}
