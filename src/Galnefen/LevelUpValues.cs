/*
 * Converts a total XP amount into a 1-based level, with progress toward the next level and
 * overall. It uses either a fixed XP cost per level or per-level costs from a LinearTable. Level
 * caps are passed 1-based, with -1 for none, and shifted to 0-based internally.
 * CalculateXPForLevel gives the reverse: the total XP at which the returned level first reaches
 * level + 1.
 */
using UnityEngine;
using BeastBreaker.Data;

namespace Galnefen
{
    public struct LevelUpValues
    {
        /// <summary>
        /// The current level.
        /// </summary>
        public int level;
        
        public struct LevelUpSubValues
        {
            /// <summary>
            /// The amount of XP gained.
            /// </summary>
            public int xp;

            /// <summary>
            /// The amount of XP required to level up.
            /// </summary>
            public int threshold;
        }
        
        /// <summary>
        /// Progress towards the next level, in XP.
        /// </summary>
        public LevelUpSubValues current;
        
        /// <summary>
        /// Total progress, in XP.
        /// </summary>
        public LevelUpSubValues cumulative;

        /// <summary>
        /// Calculates the level values for the given parameters.
        /// </summary>
        public static LevelUpValues Calculate(int totalXp, int xpPerLevel, int levelCap = -1)
        {
            // This guards the division below. The result is an all-default value with level 0.
            if (xpPerLevel == 0)
            {
                Debug.LogError($"{nameof(LevelUpValues)}.{nameof(Calculate)}() failed because we were passed zero for {nameof(xpPerLevel)}!");
                return new LevelUpValues();
            }
            
            if (levelCap != -1)
            {
                levelCap--;
            }

            LevelUpValues values = new LevelUpValues();
            
            // Integer division counts completed levels. With 250 XP at 100 per level this gives 2,
            // so current progress is 50 of 100, cumulative progress is 250 of 300, and the final
            // increment returns level 3.
            values.level = (int)Mathf.Floor((float)(totalXp / xpPerLevel));
            // With a cap of 3 (2 internally) and 900 XP, the level clamps to 2 and XP clamps to
            // 200, so current progress reads 0 of 100 at the cap.
            if (levelCap != -1 && values.level > levelCap)
            {
                values.level = levelCap;
                totalXp = levelCap * xpPerLevel;
            }
            
            values.current.xp = totalXp - (values.level * xpPerLevel);
            values.current.threshold = xpPerLevel;
            
            values.cumulative.threshold = (values.level + 1) * xpPerLevel;
            values.cumulative.xp  = totalXp;

            values.level++;

            return values;
        }

        /// <summary>
        /// Calculates the level values for the given parameters.
        /// </summary>
        public static LevelUpValues Calculate(int totalXp, LinearTable linearTable, int levelCap = -1)
        {
            if (linearTable == null)
            {
                Debug.LogError($"{nameof(LevelUpValues)}.{nameof(Calculate)}() failed because we were passed a null {nameof(LinearTable)}!");
                return new LevelUpValues();
            }
            
            // Without a cap, the table's max level is used as the cap.
            if (levelCap == -1)
            {
                levelCap = linearTable.GetMaxLevel();
            }
            
            if (levelCap != -1)
            {
                levelCap--;
            }
            
            LevelUpValues values = new LevelUpValues();
            values.cumulative.xp = totalXp;
            values.level = 0;
            values.current.threshold = linearTable.GetValueAtIndex(0);
            values.cumulative.threshold = values.current.threshold;
            values.current.xp = totalXp;

            // Each pass pays one level's cost. With costs [100, 150, 200] and a cap that isn't
            // hit, 300 XP pays 100 and then 150. That ends at level 3 with 50 of 200 current and
            // 300 of 450 cumulative.
            while (values.current.xp >= values.current.threshold)
            {
                values.level++;

                if (values.level < linearTable.count && (levelCap == -1 || values.level <= levelCap))
                {
                    values.current.xp -= values.current.threshold;
                    values.current.threshold = linearTable.GetValueAtIndex(values.level);

                    values.cumulative.threshold += values.current.threshold;
                }
                else
                {
                    // Past the last table entry or the cap, the level steps back and both progress
                    // values are set to full. With the costs above, 1000 XP ends at level 3 with
                    // 200 of 200 current and 450 of 450 cumulative.
                    values.level--;
                    
                    values.current.xp = values.current.threshold;
                    values.cumulative.xp = values.cumulative.threshold;
                    
                    break;
                }
            }

            values.level++;

            return values;
        }

        public static int CalculateXPForLevel(int level, int xpPerLevel)
        {
            return level * xpPerLevel;
        }

        /// <summary>
        /// This sums the costs of the first level entries, so level 2 with the costs above gives
        /// 250.
        /// </summary>
        public static int CalculateXPForLevel(int level, LinearTable linearTable)
        {
            int xpSum = 0;
            for (int i = 0; i < level; i++)
            {
                xpSum += linearTable.GetValueAtIndex(i);
            }
            
            return xpSum;
        }
    }
}
