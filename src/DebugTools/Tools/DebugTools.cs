/*
 * Debug tools that change a running fight or engine settings from popups shown by the view
 * controller. Each Execute either acts at once or chains a choice popup and a value popup through
 * their Then callbacks. Most tools reach the fight through VoSingleton<FightManager>.I.
 * Asynchronous game changes are started with AsyncUtils.FireAndForget and are not awaited.
 * SetBeastTileHealth is the one toggle: Execute only stores a value, and Update applies it on each
 * click.
 */
using System.Linq;
using Galnefen;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;

namespace BeastBreaker.DebugTools.Tools {
    public class SetBeastCondition : DebugTool {
        public override string name => "Set Beast Condition";
        public override bool isToggle => false;

        public SetBeastCondition(DebugToolViewController viewController) : base(viewController) { }

        public override void Execute() {
            // The popup returns an index into this array, so the labels and the conditions must
            // stay in the same order.
            BeastConditionType[] choices = new BeastConditionType[] { BeastConditionType.Anger, BeastConditionType.Scar, BeastConditionType.Stun, BeastConditionType.Weaken };
            viewController.ShowChoicePopup(choices.Select(x => x.ToString()).ToArray()).Then(choice => {
                viewController.ShowValuePopup().Then(value => {
                    // Adds the entered amount as buildup toward the chosen condition on the
                    // current beast, without awaiting the call.
                    AsyncUtils.FireAndForget(() => VoSingleton<FightManager>.I.beast.AddConditionBuildup(choices[choice], value));
                });
            });
        }
    }

    public class SetBeastRampage : DebugTool {
        public override string name => "Set Beast Rampage";
        public override bool isToggle => false;

        public SetBeastRampage(DebugToolViewController viewController) : base(viewController) { }

        public override void Execute() {
            // The method group is bound now, so the flee object is taken from the fight when
            // Execute runs, not when the value is entered.
            viewController.ShowValuePopup().Then(VoSingleton<FightManager>.I.flee.SetAmount);
        }
    }

    public class SetBeastTileHealth : DebugTool {
        /// <summary>
        /// Stays null until a value is entered, and while it is null clicks do nothing. Once set,
        /// it applies to every later click until it is changed.
        /// </summary>
        System.Nullable<int> health;
        public override string name => "Set Beast Tile Health";
        public override bool isToggle => true;

        public SetBeastTileHealth(DebugToolViewController viewController) : base(viewController) { }

        public override void Update() {
            // Clicks over UI are skipped, so pressing popup buttons doesn't also hit beast parts
            // beneath them.
            if(health.HasValue && IsClicked() && !IsMouseOverUI()) {
                var colliders = UnityEngine.Physics2D.OverlapPointAll(cursorPosition);
                // Every collider under the cursor that has a BeastPart has its entity's health
                // set, so one click changes all overlapping parts.
                foreach(var collider in colliders) {
                    var part = collider.GetComponent<BeastPart>();
                    if(part != null) AsyncUtils.FireAndForget(() => part.entity.health.SetAmount(health.Value));
                }
            }
        }

        public override void Execute() {
            viewController.ShowValuePopup(1).Then(value => health = value);
        }
    }

    public class SetFrameRate : DebugTool {
        public override string name => "Set Frame Rate";
        public override bool isToggle => false;

        public SetFrameRate(DebugToolViewController viewController) : base(viewController) { }

        public override void Execute() {
            // Sets the engine's target frame rate to the entered number.
            viewController.ShowValuePopup().Then(x => { UnityEngine.Application.targetFrameRate = x; return x; });
        }
    }

    public class SetNextAnimation : DebugTool {
        public override string name => "Play Animation";
        public override bool isToggle => false;

        public SetNextAnimation(DebugToolViewController viewController) : base(viewController) { }

        public override void Execute() {
            var beast = VoSingleton<FightManager>.I.beast;
            var choices = new System.Collections.Generic.List<string>();
            // Only trigger parameters are offered. The chosen name is stored directly in
            // planOverride, so labels and stored values are the same strings.
            foreach(var parameter in beast.animator.parameters) {
                if(parameter.type == UnityEngine.AnimatorControllerParameterType.Trigger) {
                    choices.Add(parameter.name);
                }
            }
            viewController.ShowChoicePopup(choices.ToArray()).Then(async choice => {
                // The override is set before the avatar's weapon turn is ended.
                beast.planOverride = choices[choice];
                AsyncUtils.FireAndForget(() => VoSingleton<FightManager>.I.avatar.weapon.EndTurn());
            });
        }
    }

    public class ToggleAttackZoneVisibility : DebugTool {
        public override string name => "Toggle Attack Zone Visibility";
        public override bool isToggle => false;

        /// <summary>
        /// Starts true, so the first Execute hides the zones. Each call flips the flag and sends
        /// the new state to the fight manager.
        /// </summary>
        bool zonesVisible = true;

        public ToggleAttackZoneVisibility(DebugToolViewController viewController) : base(viewController) { }

        public override void Execute() {
            zonesVisible = !zonesVisible;
            VoSingleton<FightManager>.I.SetAttackVisibility(zonesVisible);
        }
    }
}
