/*
 * Holds five trigger areas set in the inspector and adds no behavior.
 */
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Tiles;

namespace BeastBreaker.Beasts.Brains
{
    public class RoughDraftBrain : BeastBrain
    {
        public TriggerArea leftArea, rightArea, topArea, bottomArea, centerArea;
    }
}
