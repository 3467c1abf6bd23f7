using System.Collections.Generic;

/// <summary>
/// The framework's name for a shuffled draw deck: the project's BeastBreaker.Deck, filled with the
/// given items and shuffled.
/// </summary>
public class VoDeck<T> : BeastBreaker.Deck<T>
{
    public VoDeck(IEnumerable<T> items, int randomness = 1) : base(items, randomness) { }
}
