/*
 * Holds a beast's level and three combat stats as Resource objects. One constructor reads them
 * from the beast identity's stat-table progression at a given level; the other takes the four
 * numbers directly. The strength and weakness modifiers are optional and are assigned after
 * construction.
 */
using BeastBreaker.Data;
using BeastBreaker.Main;
using BeastBreaker.Resources;
using FMODUnity;
using JetBrains.Annotations;
using UnityEngine;

namespace BeastBreaker.Beasts
{
    public class BeastStats
    {
        public Resource level { get; private set; }
        public Resource strength { get; private set; }
        public Resource defense  { get; private set; }
        public Resource aggro { get; private set; }
        
        [CanBeNull]
        public BeastModifier strengthModifier { get; set; }
        [CanBeNull]
        public BeastModifier weaknessModifier  { get; set; }

        public const int kDefaultMinRam = 2;

        public BeastStats([NotNull] BeastIdentity beastIdentity, int level)
        {
            // A missing stat table only logs an error. Execution continues to the Get call below.
            if (!beastIdentity.statTable.isValid)
            {
                Debug.LogError("Missing Stat Table for Beast "+beastIdentity.name+"!", beastIdentity);
            }
        
            var progression = beastIdentity.statTable.Get<BeastStatProgression>();
        
            // The three progression values map to the stats like this: Str becomes strength, Grw
            // becomes defense and Ram becomes aggro.
            var str = progression.GetStr(level);
            var grw = progression.GetGrw(level);
            var ram = progression.GetRam(level);

            // Every stat is built with the same extra Resource arguments, -1 and false, and both
            // constructors do this.
            this.level    = new Resource(level, -1, false);
            strength = new Resource(str, -1, false);
            defense  = new Resource(grw, -1, false);
            aggro    = new Resource(ram, -1, false);
        }

        public BeastStats(int level, int strength, int defense, int aggro)
        {
            this.level    = new Resource(level, -1, false);
            this.strength = new Resource(strength, -1, false);
            this.defense  = new Resource(defense, -1, false);
            this.aggro    = new Resource(aggro, -1, false);
        }
    }
}
