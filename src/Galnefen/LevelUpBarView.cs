using System.Threading.Tasks;
using BeastBreaker.Data;
using TMPro;
using UnityAsync;
using UnityEngine;
using UnityEngine.Events;
using Galnefen;
using Galnefen.Attributes;
using Animator = UnityEngine.Animator;

namespace Galnefen
{
    /// <summary>
    /// Shows level and progress text for a total XP. SetValue snaps to a value at once;
    /// AnimateToNewValue walks there over frames and raises onGainXpTick and onLevelUp along the
    /// way.
    /// </summary>
    public class LevelUpBarView : MonoBehaviour
    {
        public enum LevelUpThresholdType
        {
            FixedXP,
            LinearTable,
        }
        
        public enum LevelUpAnimType
        {
            FixedTime,
            Speed,
        }

        /// <summary>
        /// The Animator must define a float "Progress" (0 to 1 within the current level) and a
        /// trigger "LevelUp".
        /// </summary>
        private static readonly int PROGRESS_HASH = Animator.StringToHash("Progress");
        private static readonly int LEVEL_UP_HASH = Animator.StringToHash("LevelUp");
        
        /// <summary>
        /// Raised with the displayed total XP, only when it rises above the last value reported by
        /// the running animation.
        /// </summary>
        public event System.Action<int> onGainXpTick;
        /// <summary>
        /// Raised with the new level from LevelUpValues, before levelStartsAtOne is applied, once
        /// per level crossed.
        /// </summary>
        public event System.Action<int> onLevelUp;
        
        [Header("Threshold")]
        public LevelUpThresholdType thresholdType;
        [ShowIfEnum(nameof(thresholdType), nameof(LevelUpThresholdType.FixedXP))]
        public int xpPerLevel;
        [ShowIfEnum(nameof(thresholdType), nameof(LevelUpThresholdType.LinearTable))]
        public LinearTable linearTable;
        
        [Header("Animation")]
        [Cached]
        public Animator animator;
        public LevelUpAnimType animType;
        
        [ShowIfEnum(nameof(animType), nameof(LevelUpAnimType.FixedTime))]
        public float animTime = 1f;
        [ShowIfEnum(nameof(animType), nameof(LevelUpAnimType.FixedTime))]
        public AnimationCurve animCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        
        [ShowIfEnum(nameof(animType), nameof(LevelUpAnimType.Speed))]
        public float speed = 1f;
        [ShowIfEnum(nameof(animType), nameof(LevelUpAnimType.Speed))]
        public float acceleration = 1f;
        [ShowIfEnum(nameof(animType), nameof(LevelUpAnimType.Speed))]
        public bool doDecelerate;
        [ShowIfBool(nameof(doDecelerate))]
        public float decelSeconds = 0.25f;
        /// <summary>
        /// Seconds PlayLevelUpAnimation waits after the trigger; zero or less skips the wait.
        /// </summary>
        public float pausePerLevel = 0.2f;
        
        public TMP_Text progressField;
        public TMP_Text levelField;
        [Header("Text")]
        public bool levelStartsAtOne = true;
        [Tooltip("{level} = current level\n{xp} = current xp\n{threshold} = next threshold\n" +
                 "{cumulativeXP} = total xp across levels\n{culumativeThreshold} = next threshold " +
                 "using cumulative math")]
        public string progressText = "{xp}/{threshold}";
        [Tooltip("{level} = current level\n{xp} = current xp\n{threshold} = next threshold\n" +
                 "{cumulativeXP} = total xp across levels\n{culumativeThreshold} = next threshold " +
                 "using cumulative math")]
        public string levelText = "{level}";

        /// <summary>
        /// Meaningful only once hasValue is true.
        /// </summary>
        public LevelUpValues values { get; private set; }
        public bool hasValue { get; private set; }

        /// <summary>
        /// Bumped by each animation start and by SkipAnimation. A running animation compares its
        /// captured copy after every await and returns if it changed.
        /// </summary>
        private int animId;
        /// <summary>
        /// Target of the running animation, so SkipAnimation can jump straight to it.
        /// </summary>
        private int goalXp;
        private bool isAnimating;
        
        /// <summary>
        /// SetValue calls made while inactive update values but not the view, so redraw from the
        /// stored total here.
        /// </summary>
        private void OnEnable()
        {
            if (hasValue)
            {
                SetValue(values.cumulative.xp);
            }
        }

        /// <summary>
        /// A levelCap of -1 means no cap. Animations pass the shown level + 1, and their level-up
        /// check expects at most one level gained per call.
        /// </summary>
        public LevelUpValues SetValue(int totalXP, int levelCap = -1)
        {
            switch (thresholdType)
            {
                case LevelUpThresholdType.FixedXP:
                {
                    if (xpPerLevel == 0)
                    {
                        Debug.LogError($"{name}: Cannot calculate Level Up Values, XP Per Level is zero!", this);
                    }

                    values = LevelUpValues.Calculate(totalXP, xpPerLevel, levelCap);
                    break;
                }
                    
                case LevelUpThresholdType.LinearTable:
                {
                    if (linearTable == null)
                    {
                        Debug.LogError($"{name}: Cannot calculate Level Up Values, Linear Table is null!", this);
                    }
                    
                    values = LevelUpValues.Calculate(totalXP, linearTable, levelCap);
                    break;
                }
            }

            // Values and hasValue still update while inactive; OnEnable draws them later.
            if (gameObject.activeInHierarchy)
            {
                if (progressField != null)
                {
                    progressField.text = HandleTextReplacement(progressText, values);
                }

                if (levelField != null)
                {
                    levelField.text = HandleTextReplacement(levelText, values);
                }

                // Fraction of the current level, e.g. 30 of a 120 threshold gives 0.25. This is
                // float division, so a zero threshold yields Infinity or NaN rather than throwing.
                float progress = (float)values.current.xp / (float)values.current.threshold;
                animator.SetFloat(PROGRESS_HASH, progress);
            }

            hasValue = true;
            
            return values;
        }

        private string HandleTextReplacement(string text, LevelUpValues values)
        {
            // With levelStartsAtOne false the shown number is one lower, e.g. level 1 displays as
            // 0.
            int levelUI = levelStartsAtOne ? values.level : values.level - 1;
            text = text.Replace("{level}", levelUI.ToString());
            text = text.Replace("{xp}", values.current.xp.ToString());
            text = text.Replace("{threshold}", values.current.threshold.ToString());
            text = text.Replace("{cumulativeXP}", values.cumulative.xp.ToString());
            text = text.Replace("{cumulativeThreshold}", values.cumulative.threshold.ToString());
            return text;
        }

        /// <summary>
        /// Finishes when the animation ends or is overtaken by a newer call or SkipAnimation. Both
        /// checks below only log, and the animation still runs.
        /// </summary>
        public async Task AnimateToNewValue(int totalXP)
        {
            if (!hasValue)
            {
                Debug.LogError($"Trying to animate LevelUpBar, but it was never given a starting value", this);
            }

            if (totalXP < values.cumulative.xp)
            {
                Debug.LogError($"LevelUpBar: Animating to a lower XP value is not currently supported!", this);
            }
            
            // Here's the thing. Animating to a new value can take multiple async awaits, which leads to stuff
            // like playing the level up animation on the next frame but before the "level" is actually shown.
            // There's not a super good way to handle this (like a command queue on this class), so as a workaround
            // animations check ids to verify they are still allowed to stomp the current view. higher ids win.
            // Not necessarily "pretty" but seems to work well for blocking or not blocking.
            switch (animType)
            {
                case LevelUpAnimType.FixedTime:
                    await AnimateOverFixedTime(totalXP, animTime);
                    break;
                case LevelUpAnimType.Speed:
                    await AnimateWithSpeed(totalXP);
                    break;
            }
        }

        /// <summary>
        /// Maps progress 0 to 1 onto the start total through goalXp, e.g. 100 to 300 at 0.5 gives
        /// 200. It also serves as the deceleration tail of AnimateWithSpeed, which calls it while
        /// animType is Speed.
        /// </summary>
        private async Task AnimateOverFixedTime(int goalXp, float time)
        {
            isAnimating = true;
            
            animId++;
            int currentId = animId;

            this.goalXp = goalXp;

            int lastXP = values.cumulative.xp;
            // Keeps onGainXpTick from firing twice when rounding produces the same XP on
            // consecutive frames.
            int highestXP = 0;
            LevelUpValues lastValues = values;
            
            // Animate XP normally
            float totalTime = 0;
            while (totalTime < time)
            {
                totalTime += Time.deltaTime;
                
                // The clamp lands the last frame on exactly 1 even when deltaTime overshoots.
                float progress = Mathf.Clamp01(totalTime / time);
                
                if (animType == LevelUpAnimType.FixedTime)
                {
                    progress = animCurve.Evaluate(progress);
                    // Caps curve overshoot before it reaches Progress. Mathf.Lerp below clamps its
                    // t on its own.
                    progress = Mathf.Min(progress, 1f);
                }
                else
                {
                    // Reached only from the AnimateWithSpeed deceleration tail.
                    progress = progress.SmoothOutHard();
                }
                
                int newXp = Mathf.RoundToInt(Mathf.Lerp(lastXP, goalXp, progress));

                LevelUpValues newValues = SetValue(newXp, lastValues.level + 1);

                // Is level up running; ending the xp for current level manually
                if (newValues.level == lastValues.level + 1)
                {
                    onLevelUp?.Invoke(newValues.level);
                    
                    // Play the level up graphic and use it to block that other stuff happens
                    // This is mostly for audio and the level increasing while the level up graphic is going
                    // Notable that's not always the case though, so you should be careful using blocking
                    await PlayLevelUpAnimation();
                    
                    if (currentId != animId)
                    {
                        // New Animation Started
                        return;
                    }
                    
                    // Force max XP for level interval
                    SetValue(GetXPForLevel(newValues.level));
                    
                    // Wait a frame so that the xp bar actually gets reset
                    await Await.NextUpdate();
                    
                    // SkipAnimation or a newer call may have run during the awaits above.
                    if (currentId != animId)
                    {
                        // New Animation Started
                        return;
                    }
                    
                    // Recompute under the raised cap so XP past the boundary shows in the new
                    // level.
                    lastValues = newValues;
                    newValues = SetValue(newXp, lastValues.level + 1);
                }
                    
                // The zero check keeps a bar that starts at zero from reporting a tick.
                if (highestXP < newXp && newXp != 0)
                {
                    highestXP = newXp;
                    onGainXpTick?.Invoke(newXp);
                }
                
                await Await.NextUpdate();
                
                if (currentId != animId)
                {
                    // New Animation Started
                    return;
                }
            }

            // Snap with no cap, so rounding or a level cap on the last frame still ends on goalXp.
            SetValue(goalXp);
            
            isAnimating = false;
        }

        /// <summary>
        /// Counts up at a rate that grows by acceleration per second, e.g. speed 10 and
        /// acceleration 5 reach 20 XP/s after two seconds.
        /// </summary>
        private async Task AnimateWithSpeed(int goalXp)
        {
            isAnimating = true;
            
            animId++;
            int currentId = animId;
            
            this.goalXp = goalXp;
            
            float totalValue = values.cumulative.xp;
            float currentSpeed = speed;
            LevelUpValues lastValues = values;

            int lastXp = 0;
            
            // Animate XP normally
            totalValue++;   // For right now, don't animate first xp
            while (totalValue < goalXp)
            { 
                currentSpeed += Time.deltaTime * acceleration;
                totalValue += currentSpeed * Time.deltaTime;
                // The clamp makes the last step land on goalXp so the loop can exit.
                totalValue = Mathf.Min(totalValue, goalXp);
                
                // Hands off once the remaining XP would take under decelSeconds at the current
                // rate, e.g. 20 XP at 100 XP/s is 0.2 s. The tail takes a new id, and this method
                // returns right away.
                if (doDecelerate && (Mathf.Abs(goalXp - totalValue) / currentSpeed < decelSeconds))
                {
                    await AnimateOverFixedTime(goalXp, decelSeconds);
                    return;
                }

                int newXp = Mathf.RoundToInt(totalValue);

                LevelUpValues newValues = SetValue(newXp, lastValues.level + 1);

                // Is level up running; ending the xp for current level manually
                if (newValues.level == lastValues.level + 1)
                {
                    onLevelUp?.Invoke(newValues.level);
                    
                    // Play the level up graphic and use it to block *everything*
                    await PlayLevelUpAnimation();
                    
                    if (currentId != animId)
                    {
                        // New Animation Started
                        return;
                    }
                    
                    // Force max XP for level interval
                    SetValue(GetXPForLevel(newValues.level));
                    
                    // Wait a frame so that the xp bar actually gets reset
                    await Await.NextUpdate();
                    
                    if (currentId != animId)
                    {
                        // New Animation Started
                        return;
                    }
                    
                    // One special thing is that we need to make sure we don't reset the xp we should be starting at
                    lastValues = newValues;
                    newValues = SetValue(newXp, lastValues.level + 1);
                    lastXp = newValues.current.xp;
                }
                
                if (lastXp < newXp && newXp != 0)
                {
                    lastXp = newXp;
                    onGainXpTick?.Invoke(newXp);
                }
                
                // Yield
                await Await.NextUpdate();
                
                if (currentId != animId)
                {
                    // New Animation Started
                    return;
                }
            }

            // Final snap with no cap.
            SetValue(goalXp, -1);
            isAnimating = false;
        }

        /// <summary>
        /// The awaiting animation holds its progress during the pause after the trigger.
        /// </summary>
        public async Task PlayLevelUpAnimation()
        {
            animator.SetTrigger(LEVEL_UP_HASH);
            if (pausePerLevel > 0)
            {
                await Await.Seconds(pausePerLevel);
            }
        }
        
        /// <summary>
        /// Does nothing when no animation is running. Bumping animId makes the running loop return
        /// at its next check, after the bar has snapped to goalXp.
        /// </summary>
        public void SkipAnimation()
        {
            if (!isAnimating)
            {
                return;
            }
            
            animId++;
            isAnimating = false;
            SetValue(goalXp, -1);
        }

        /// <summary>
        /// Returns the cumulative XP that starts the given level in the current threshold mode, or
        /// 0 for any other mode.
        /// </summary>
        private int GetXPForLevel(int level)
        {
            switch (thresholdType)
            {
                case LevelUpThresholdType.FixedXP:
                    return LevelUpValues.CalculateXPForLevel(level, xpPerLevel);
                
                case LevelUpThresholdType.LinearTable:
                    return LevelUpValues.CalculateXPForLevel(level, linearTable);
            }
            
            return 0;
        }
    }
}
