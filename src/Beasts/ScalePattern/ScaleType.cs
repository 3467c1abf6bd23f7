/*
 * Enumerates scale kinds; Scale, numbered 0, is the only value.
 */
namespace BeastBreaker.Beasts.ScalePattern
{
    public enum ScaleType
    {
        Scale
    }
}
