/*
 * Drives the player's side of a battle turn. Equipping binds each weapon-part and consumable
 * ability to the avatar and wires its HUD toggle. ResolveTurn then loops through choosing, aiming
 * and firing abilities until the player ends the turn, nothing is affordable, or the beast or
 * avatar dies. Selections come from three sources: HUD toggles, hotkeys polled in Update, and
 * controller hotswap while aiming. All of them pass through SelectAbility and DeselectAbility and
 * share selectedAbility, the frame counters and resolveAbilityCTS. Cancelling that token ends the
 * aim loop, and clearing canUseAbilities ends the turn loop, so EquipTo must run before
 * ResolveTurn.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Battle.Consumables;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Data;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityAsync;
using BeastBreaker.Beasts.Tiles;
using Galnefen;
using System.Collections.Generic;

namespace BeastBreaker.Player.Weapons {
    /// <summary>
    /// Subclasses can override equipping, the turn flow, the cost check, payment and end-of-ability
    /// handling; selection and aiming stay fixed in this class.
    /// </summary>
    public abstract class WeaponViewController : MonoBehaviour {
        /// <summary>
        /// Must be filled, for example by SetWeaponParts, before EquipTo reads it; null entries are
        /// skipped when abilities are built.
        /// </summary>
        public List<WeaponPart> weaponParts { get; } = new List<WeaponPart>();
        public List<Consumable> consumables { get; } = new List<Consumable>();
        public Avatar avatar { get; private set; }
        /// <summary>
        /// Rebuilt on every EquipTo from the non-null weapon parts followed by the non-null
        /// consumables; the turn loop checks affordability across all of it.
        /// </summary>
        public List<Ability> playerAbilities { get; private set; }
        /// <summary>
        /// Null when nothing is selected; only SelectAbility sets it to an ability and only
        /// DeselectAbility clears it.
        /// </summary>
        public Ability selectedAbility { get; private set; }

        public PlayerHudView playerHud;
        public ToggleButton endTurnButton;
        public CanvasGroup canvasGroup;
        public ToggleButtonGroup toggleButtonGroup;

        /// <summary>
        /// When true, ResolveTurn keeps the HUD open after abilities run out and waits for an
        /// explicit end turn instead of ending by itself.
        /// </summary>
        public bool requireManualEndTurn { get; set; }
        public bool isAbilitySelected => selectedAbility != null;
        public bool isEquipped { get; private set; }
        public System.Action<Avatar> onEquip;
        public System.Action<Avatar> onUnequip;

        public bool enableHotkeys { get; set; } = true;

        public List<ConsumableSlotView> consumableViews => playerHud.consumableViews;
        public List<WeaponPartView> weaponViews => playerHud.weaponViews;

        /// <summary>
        /// Awaited before each choice that follows a resolved ability, so listeners can act before
        /// the player picks again.
        /// </summary>
        public AsyncCallback onBeginChoosingAction = new AsyncCallback();

        /// <summary>
        /// Includes consumables, which are tested against charge cost here even though selection
        /// lets them through regardless of cost.
        /// </summary>
        private bool canAffordAtLeastOneAbility => playerAbilities.Any(CanAffordAbility);

        /// <summary>
        /// Set true when a turn starts and false by EndTurn; clearing it releases every wait in the
        /// turn loop.
        /// </summary>
        private bool canUseAbilities;
        /// <summary>
        /// Created for each resolve in ChooseAndResolveAnAbility and disposed after it; Cancel from
        /// DeselectAbility or EndTurn stops the aim loop.
        /// </summary>
        private CancellationTokenSource resolveAbilityCTS;
        /// <summary>
        /// Frame of the last selection; aiming ignores Use Ability on that same frame, so the input
        /// that selected does not also fire.
        /// </summary>
        private int abilitySelectFrame;
        /// <summary>
        /// With lastDeselectedAbility, stops a toggle from reselecting the ability just deselected
        /// within four frames.
        /// </summary>
        private int abilityDeselectFrame;
        private Ability lastDeselectedAbility;
        /// <summary>
        /// Aim direction kept across abilities and turned into a vector with GetVector; it is
        /// compared through Mathf.DeltaAngle, so it is in degrees.
        /// </summary>
        private float aimAngle;
        /// <summary>
        /// Extra angular speed built up while a rotate input is held, reset to zero once neither is
        /// held.
        /// </summary>
        private float aimVelocity;
        /// <summary>
        /// Stick ratchet: the gamepad updates aim only while the stick is pushed at least this far,
        /// so spring-back toward centre leaves the aim alone.
        /// </summary>
        private float minStickMagnitude;
        /// <summary>
        /// Set while a controller hotswap has moved the selection during aiming; it makes the next
        /// ability aim interactively even if its movement type is None.
        /// </summary>
        private bool isHotswapping;

        /// <summary>
        /// Easing is the per-second factor for Mathf.LerpAngle, rotate speed and acceleration scale
        /// by trigger value per second, and nudge is a fixed step per repeat.
        /// </summary>
        private const float kControllerStickEasing = 1.5f;
        private const float kControllerRotateSpeed = 15f;
        private const float kControllerRotateAccel = 360f;
        private const float kControllerNudgeDegrees = 0.2f;

        /// <summary>
        /// Each non-null weapon part and consumable must carry a BattleAbilityRunner, or an
        /// exception is thrown; weapon-part runners receive their part, consumable runners receive
        /// null.
        /// </summary>
        public virtual async Task EquipTo(Avatar avatar) {
            // Paired with the removal in OnDestroy.
            endTurnButton.onConfirm += OnClickEndTurn;

            this.avatar = avatar;
            avatar.weapon = this;

            playerAbilities = new List<Ability>();

            Debug.Log($"Avatar's {GetType().Name} has {weaponParts.Count} {(weaponParts.Count == 1 ? "weapon part" : "weapon parts")} equipped");

            foreach (var weaponPart in weaponParts) {
                if (weaponPart != null) {
                    var ability = weaponPart.ability;

                    var abilityRunner = ability.GetComponent<BattleAbilityRunner>();
                    if (abilityRunner == null) {
                        throw new Exception($"Ability \"{ability.displayName}\" is missing a BattleAbilityRunner component");
                    }

                    abilityRunner.Initialize(avatar, weaponPart);
                    playerAbilities.Add(ability);
                    Debug.Log($"Adding ability \"{ability.displayName}\" to the avatar's {GetType().Name}");
                }
            }

            foreach (var consumable in consumables) {
                if (consumable != null) {
                    var ability = consumable.ability;

                    var abilityRunner = ability.GetComponent<BattleAbilityRunner>();
                    if (abilityRunner == null) {
                        throw new Exception($"Consumable \"{ability.displayName}\" is missing a BattleAbilityRunner component");
                    }

                    abilityRunner.Initialize(avatar, null);
                    playerAbilities.Add(ability);
                    Debug.Log($"Adding consumable \"{ability.displayName}\" to the avatar's {GetType().Name}");
                }
            }

            // Every view toggle routes to OnToggleAbility, which handles weapon parts and
            // consumables alike.
            foreach (var weaponView in weaponViews) {
                weaponView.onToggled += OnToggleAbility;
            }

            foreach (var consumableView in consumableViews) {
                consumableView.onToggled += OnToggleAbility;
            }

            // Buttons stay unusable until ChooseAndResolveAnAbility enables the affordable ones.
            DisableAllAbilities();
            Debug.Log("Equip: Disable Canvas Group Interactable");

            // Starts processing for the two nudge actions whose repeats the aim code polls;
            // OnDestroy stops them.
            BBToolbox.I.input.StartProcessingAction(BBToolbox.I.input.GetAction("Battle/Nudge Left"), -1f, -1f);
            BBToolbox.I.input.StartProcessingAction(BBToolbox.I.input.GetAction("Battle/Nudge Right"), -1f, -1f);
        
            DisableAllAbilities();
            // isEquipped gates Update, so hotkeys do nothing before this point.
            isEquipped = true;
            onEquip?.Invoke(avatar);
        }
    
        /// <summary>
        /// Uninitializes the weapon-part runners, unsubscribes and clears every view, then raises
        /// onUnequip while avatar is still set and drops it afterwards.
        /// </summary>
        public virtual void Unequip() {
            foreach (var weaponPart in weaponParts) {
                if (weaponPart != null) {
                    var ability = weaponPart.ability;

                    var abilityRunner = ability.GetComponent<BattleAbilityRunner>();
                    if (abilityRunner == null) {
                        throw new Exception($"Ability \"{ability.displayName}\" is missing a BattleAbilityRunner component");
                    }

                    abilityRunner.Uninitialize();
                }
            }

            foreach (var weaponView in weaponViews) {
                weaponView.onToggled -= OnToggleAbility;
                weaponView.Clear();
            }
            
            foreach (var consumableView in consumableViews) {
                consumableView.onToggled -= OnToggleAbility;
                consumableView.Clear();
            }

            isEquipped = false;
            onUnequip?.Invoke(avatar);
            avatar = null;
        }

        /// <summary>
        /// Replaces the list contents rather than the list itself, because weaponParts is a
        /// get-only property.
        /// </summary>
        public void SetWeaponParts(IList<WeaponPart> weaponParts) {
            Debug.Log($"Adding {weaponParts.Count} {(weaponParts.Count == 1 ? "weapon part" : "weapon parts")} to avatar's {GetType().Name}");
            this.weaponParts.Clear();
            this.weaponParts.AddRange(weaponParts);
        }

        public void SetConsumables(IList<Consumable> consumables) {
            Debug.Log($"Adding {consumables.Count} {(consumables.Count == 1 ? "consumable" : "consumables")} to avatar's {GetType().Name}");
            this.consumables.Clear();
            this.consumables.AddRange(consumables); 
        }

        /// <summary>
        /// True only while FireSelectedAbility runs; Update, OnToggleAbility and TryChoosingWeapon
        /// ignore input during that time.
        /// </summary>
        public bool isResolvingAbility { get; private set; }

        /// <summary>
        /// Handles one choice per loop pass until the turn is ended, nothing is affordable, or the
        /// beast or avatar dies.
        /// </summary>
        public virtual async Task ResolveTurn() {
            canUseAbilities = true;
            // Registers the button group for pending focus; it is unregistered again before
            // EndTurn below.
            ToggleButtonGroup.RegisterPendingFocus(toggleButtonGroup, 0);

            TileAfterImage.FadeAllAfterImages();

            // Starts true so onBeginChoosingAction runs before the first choice; a cancelled
            // choice leaves it false, so the callback is not repeated for the retry.
            bool hasResolvedAbility = true;
            while (canUseAbilities && canAffordAtLeastOneAbility && VoSingleton<FightManager>.I.beast.isAlive && avatar.isAlive) {
                if (hasResolvedAbility) {
                    await onBeginChoosingAction.Invoke();
                    // Rechecked after the callback, which may change the avatar's health or
                    // charge.
                    if (!avatar.isAlive || !canAffordAtLeastOneAbility) {
                        break;
                    }
                }

                hasResolvedAbility = await ChooseAndResolveAnAbility();
                TileAfterImage.FadeAllAfterImages();
            }

            // canUseAbilities is still true here only when the loop stopped for lack of charge or
            // a death; with manual end turn required, the HUD stays interactable until End Turn
            // clears the flag.
            if (canUseAbilities && requireManualEndTurn) {
                canvasGroup.interactable = true;
                toggleButtonGroup.BuildSortedToggleList();
                
                await Await.Until(() => !canUseAbilities);
            }

            ToggleButtonGroup.UnregisterPendingFocus(toggleButtonGroup);
            // Runs even when the player already ended the turn; EndTurn only cancels, clears the
            // flag and disables buttons, so repeating it changes nothing further.
            await EndTurn();
            await Await.Seconds(0.25f);
        }

        /// <summary>
        /// Returns true only when an ability was aimed and fired, and false when aiming was
        /// cancelled or the turn ended while waiting.
        /// </summary>
        public virtual async Task<bool> ChooseAndResolveAnAbility() {
            // An ability still selected from the previous pass is deselected, then selected again
            // if it is affordable and aims interactively, so the avatar readies it afresh; a
            // hotswap made during aiming reaches the next resolve this way.
            if (selectedAbility != null) {
                var ability = selectedAbility;

                await DeselectAbility();
                Debug.Log($"{ability}: " + isHotswapping + " / " + ability.movementType);
                if (CanAffordAbility(ability) && (ability.movementType != AbilityMovementType.None || isHotswapping)) {
                    await SelectAbility(ability);
                }
            }

            canvasGroup.interactable = true;
            EnableAffordableAbilities();

            // Waits for a selection from a toggle, a hotkey or the reselect above, or for the turn
            // to end.
            if (await WaitUntilAbilityIsSelected()) {
                toggleButtonGroup.LoseFocus();
                var ability = selectedAbility;

                // Created only when absent; it is disposed and nulled below, so each resolve gets
                // a fresh source.
                if (resolveAbilityCTS == null) {
                    resolveAbilityCTS = new CancellationTokenSource();
                }
                var hasResolvedAbility = await ResolveSelectedAbility(resolveAbilityCTS);
                resolveAbilityCTS?.Dispose();
                resolveAbilityCTS = null;

                // Skipped when aiming switched to another ability, so that new selection survives
                // for the next pass.
                if (selectedAbility == ability && selectedAbility != null) {
                    await DeselectAbility();
                }

                return hasResolvedAbility;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// BBToolbox.I may already be gone during teardown, in which case nothing is released.
        /// </summary>
        private void OnDestroy() {
            if (BBToolbox.I == null) {
                return;
            }
            if (BBToolbox.I.input.playerInput != null) {
                BBToolbox.I.input.StopProcessingAction(BBToolbox.I.input.GetAction("Battle/Nudge Left"));
                BBToolbox.I.input.StopProcessingAction(BBToolbox.I.input.GetAction("Battle/Nudge Right"));
            }
            if (ToggleButtonGroup.IsRegisteredPendingFocus(toggleButtonGroup)) {
                ToggleButtonGroup.UnregisterPendingFocus(toggleButtonGroup);
            }
            endTurnButton.onConfirm -= OnClickEndTurn;
        }

        /// <summary>
        /// async void, so the next frame's Update does not wait for an action awaited here. At most
        /// one action runs per frame, Cancel first and End Turn last; hotkeys 1 to 4 map to weapon
        /// views 0 to 3.
        /// </summary>
        private async void Update() {
            if (!isEquipped || isResolvingAbility) {
                return;
            }

            if (GalnefenInput.I.IsActionTriggered("Battle/Cancel")) {
                await DeselectAbility();
            }
            else if (GalnefenInput.I.IsActionTriggered("Battle/Ability Hotkey 1") && enableHotkeys) {
                await TryChoosingWeapon(0);
            }
            else if (GalnefenInput.I.IsActionTriggered("Battle/Ability Hotkey 2") && enableHotkeys) {
                await TryChoosingWeapon(1);
            }
            else if (GalnefenInput.I.IsActionTriggered("Battle/Ability Hotkey 3") && enableHotkeys) {
                await TryChoosingWeapon(2);
            }
            else if (GalnefenInput.I.IsActionTriggered("Battle/Ability Hotkey 4") && enableHotkeys) {
                await TryChoosingWeapon(3);
            }
            else if (GalnefenInput.I.IsActionTriggered("Battle/End Turn")) {
                await EndTurn();
            }
        }

        /// <summary>
        /// Returns true when an ability was selected, or false when EndTurn cleared canUseAbilities
        /// first.
        /// </summary>
        private async Task<bool> WaitUntilAbilityIsSelected() {
            await Await.Until(() => selectedAbility != null || !canUseAbilities);
            return canUseAbilities;
        }

        /// <summary>
        /// Abilities with a movement type, or any ability during a hotswap, go through the
        /// interactive aim loop; the others are aimed once at the current aimAngle and fire at
        /// once.
        /// </summary>
        private async Task<bool> ResolveSelectedAbility(CancellationTokenSource tokenSource) {
            var ability = selectedAbility;
            var abilityName = string.IsNullOrEmpty(ability.name) ? ability.ToString() : ability.name;

            Debug.Log($"Selected ability \"{abilityName}\"");

            canvasGroup.interactable = true;

            // The input disable request covers aiming only and is removed before firing.
            GalnefenInput.I.AddDisableRequest();

            bool hasSuccessfullyAimedAbility = true;
            Debug.Log($"Aiming ability \"{abilityName}\"");

            if (ability.movementType != AbilityMovementType.None || isHotswapping) {
                hasSuccessfullyAimedAbility = await AimSelectedAbility(tokenSource);
            }
            else {
                await avatar.AimProjectiles(aimAngle.GetVector());
            }
            
            GalnefenInput.I.RemoveDisableRequest();

            if (hasSuccessfullyAimedAbility) {
                Debug.Log($"Firing ability \"{abilityName}\"");

                // Buttons are disabled before firing; ChooseAndResolveAnAbility re-enables the
                // affordable ones on the next pass.
                DisableAllAbilities();

                isResolvingAbility = true;
                await FireSelectedAbility();
                isResolvingAbility = false;
                
                Debug.Log($"Done firing ability \"{abilityName}\"");
                
                return true;
            }
            else {
                Debug.Log($"Canceled ability \"{abilityName}\"");
                return false;
            }
        }

        /// <summary>
        /// Runs once per frame until the token is cancelled. It returns true only when Use Ability
        /// fires while aim is valid; on cancellation it stops aiming, clears the aiming cursor,
        /// re-enables tooltips and returns false.
        /// </summary>
        private async Task<bool> AimSelectedAbility(CancellationTokenSource tokenSource) {
            BBToolbox.I.cursor.SetAiming(true);

            while (!tokenSource.IsCancellationRequested) {
                if (await AimProjectilesOfSelectedAbility()) {
                    // For example, an ability selected on frame 500 first honours Use Ability on
                    // frame 501.
                    if (Time.frameCount > abilitySelectFrame) {
                        if (GalnefenInput.I.IsActionTriggered("Battle/Use Ability")) {
                            BBToolbox.I.cursor.SetAiming(false);
                            return true;
                        }
                        else if (!isHotswapping && selectedAbility != null) {
                            bool focused = false;
                            var selectedAbilityButton = GetAbilityButton(selectedAbility);

                            do {
                                if (GalnefenInput.I.IsUpButtonDown("Hotswap", PlayerIndex.Player1)) {
                                    if (!focused) {
                                        TooltipData.disableTooltips = true;
                                        toggleButtonGroup.Focus(selectedAbilityButton);
                                    }

                                    toggleButtonGroup.NavigateUp();
                                    isHotswapping = true;
                                }
                                else if (GalnefenInput.I.IsDownButtonDown("Hotswap", PlayerIndex.Player1)) {
                                    if (!focused) {
                                        TooltipData.disableTooltips = true;
                                        toggleButtonGroup.Focus(selectedAbilityButton);
                                    }
                                    
                                    toggleButtonGroup.NavigateDown();
                                    isHotswapping = true;
                                }
                                else if (GalnefenInput.I.IsLeftButtonDown("Hotswap", PlayerIndex.Player1)) {
                                    if (!focused) {
                                        TooltipData.disableTooltips = true;
                                        toggleButtonGroup.Focus(selectedAbilityButton);
                                    }
                                    
                                    toggleButtonGroup.NavigateLeft();
                                    isHotswapping = true;
                                }
                                else if (GalnefenInput.I.IsRightButtonDown("Hotswap", PlayerIndex.Player1)) {
                                    if (!focused) {
                                        TooltipData.disableTooltips = true;
                                        toggleButtonGroup.Focus(selectedAbilityButton);
                                    }
                                    
                                    toggleButtonGroup.NavigateRight();
                                    isHotswapping = true;
                                }
                                // focused turns true only when the button landed on is not usable;
                                // the loop then runs again and skips the refocus.
                                focused = false;
                                if (isHotswapping) {
                                    var selectedButton = toggleButtonGroup.selectedToggleButton;
                                    var selectedWeaponView = selectedButton ? selectedButton.GetComponent<WeaponPartView>() : null;
                                    var selectedConsumableView = selectedButton ? selectedButton.GetComponent<ConsumableSlotView>() : null;
                                    ToggleButton selectedAbilityButtonTwo = null;
                                    if (selectedWeaponView != null) {
                                        selectedAbilityButtonTwo = selectedWeaponView.button;
                                    } else if (selectedConsumableView != null) {
                                        selectedAbilityButtonTwo = selectedConsumableView.button;
                                    }
                                    if (selectedAbilityButtonTwo != null) {
                                        // A usable target replaces the selection: DeselectAbility
                                        // cancels the token, so this aim loop returns false once
                                        // the frame ends, and the target button is switched on.
                                        if (selectedAbilityButtonTwo.isUsable) {
                                            await DeselectAbility();
                                            await avatar.StopAiming();
                                            selectedAbilityButtonTwo.isOn = true;
                                        } else {
                                            focused = true;
                                        }
                                    }
                                    selectedAbilityButtonTwo = null;
                                }
                            } while (focused);

                            ToggleButtonGroup.LoseFocusAll("Default");
                            selectedAbilityButton = null;
                        } else if (isHotswapping) {
                            isHotswapping = false;
                        }
                    }
                }
                else if (GalnefenInput.I.IsActionTriggered("Battle/Use Ability") && !EventSystem.current.IsPointerOverGameObject()) {
                    await DeselectAbility();
                }

                await Await.NextUpdate();
            }

            await avatar.StopAiming();
            BBToolbox.I.cursor.SetAiming(false);

            TooltipData.disableTooltips = false;
            return false;
        }

        /// <summary>
        /// Returns false when the mouse is over UI or outside the screen; otherwise it updates
        /// aimAngle from nudges, rotate triggers and the mouse or stick, then aims the avatar.
        /// </summary>
        private async Task<bool> AimProjectilesOfSelectedAbility() {
            if (!PlatformState.isUsingGamepad && EventSystem.current.IsPointerOverGameObject()) {
                await avatar.StopAiming();
                return false;
            }

            bool isRotatingFromController = false;

            if (BBToolbox.I.input.IsActionRepeating("Battle/Nudge Left", repeat:true)) {
                // Each repeat adds 0.2; left raises the angle and right lowers it.
                aimAngle += kControllerNudgeDegrees;
            } else if (BBToolbox.I.input.IsActionRepeating("Battle/Nudge Right", repeat:true)) {
                aimAngle -= kControllerNudgeDegrees;
            }

            // Example: rotateLeft 1 at deltaTime 0.02 adds 15 × 0.02 = 0.3 to the angle and 360 ×
            // 0.02 = 7.2 to aimVelocity, which adds 7.2 × 0.02 = 0.144 more below; velocity keeps
            // growing while the input is held.
            float rotateLeft = BBToolbox.I.input.GetActionFloat("Battle/Rotate Left");
            if (rotateLeft > 0f) {
                aimAngle += kControllerRotateSpeed * rotateLeft * Time.deltaTime;
                aimVelocity += kControllerRotateAccel * rotateLeft * Time.deltaTime;
                isRotatingFromController = true;
            }

            float rotateRight = BBToolbox.I.input.GetActionFloat("Battle/Rotate Right");
            if (rotateRight > 0f) {
                aimAngle -= kControllerRotateSpeed * rotateRight * Time.deltaTime;
                aimVelocity -= kControllerRotateAccel * rotateRight * Time.deltaTime;
                isRotatingFromController = true;
            }

            var aimVector = BBToolbox.I.input.GetAction("Battle/Aim").ReadValue<Vector2>();

            // Mouse aim replaces nudge and rotation every frame: the angle points from the avatar
            // to the cursor's world position.
            if (PlatformState.isUsingMouse) {
                var mousePos = UnityEngine.InputSystem.Mouse.current.position.ReadValue();
                var pos = VoSingleton<WorldCamera>.I.GetWorldPos(mousePos);

                aimAngle = ((Vector2)(pos - avatar.transform.position)).GetAngle();

                // A cursor outside the screen rectangle drops the selection and reports invalid
                // aim.
                if (mousePos.x < 0 || mousePos.x > Screen.width || mousePos.y < 0 || mousePos.y > Screen.height) {
                    await DeselectAbility();
                    return false;
                }
            }
            else if (PlatformState.isUsingGamepad) {
                if (aimVector != Vector2.zero) {
                    var stickMagnitude = aimVector.magnitude;
                    var stickAngle = aimVector.normalized.GetAngle();

                    // Example: pushing to 0.8 sets the minimum to 0.8, easing back to 0.6 is
                    // ignored, and pushing to 1.0 updates aim and caps the minimum at 0.95;
                    // releasing the stick resets it to 0.
                    if (stickMagnitude >= minStickMagnitude) {
                        minStickMagnitude = Mathf.Min(stickMagnitude, 0.95f);
                        // A target more than 90 degrees away is snapped to; nearer ones ease by
                        // 1.5 × deltaTime of the gap per frame, for example 3% at deltaTime 0.02.
                        if (Mathf.Abs(Mathf.DeltaAngle(aimAngle, stickAngle)) > 90) {
                            aimAngle = stickAngle; // hop instead of slide
                        }
                        else {
                            aimAngle = Mathf.LerpAngle(aimAngle, stickAngle, kControllerStickEasing * Time.deltaTime);
                        }
                    }
                }
                else {
                    minStickMagnitude = 0;
                }
            }

            // aimVelocity builds only while a rotate input is held and is dropped as soon as
            // neither is.
            if (!isRotatingFromController) {
                aimVelocity = 0f;
            }
            else {
                aimAngle += aimVelocity * Time.deltaTime;
            }

            await avatar.AimProjectiles(aimAngle.GetVector());
            return true;
        }

        /// <summary>
        /// Charge is paid after StartAbility and before ResolveShoot, which takes its projectile
        /// behaviour from the ability's runner; the consumable use is deducted only after
        /// EndAbility.
        /// </summary>
        private async Task FireSelectedAbility() {
            await avatar.StartAbility();
            PayForAbility(selectedAbility);
            await avatar.ResolveShoot(selectedAbility.GetComponent<BattleAbilityRunner>().projectileData.behavior);
            await avatar.EndAbility();

            OnAbilityEnd(selectedAbility);
        }

        /// <summary>
        /// Example: chargeCost 3 against a charge that converts to 3 is affordable, while a cost of
        /// 4 is not.
        /// </summary>
        protected virtual bool CanAffordAbility(Ability ability) {
            return ability.chargeCost <= (int) avatar.charge;
        }

        /// <summary>
        /// Costs of zero or less leave charge untouched.
        /// </summary>
        protected virtual void PayForAbility(Ability ability) {
            if (ability.chargeCost > 0) {
                avatar.charge.Lose(ability.chargeCost);
            }
        }

        /// <summary>
        /// Consumables lose one use per firing; weapon-part abilities have no per-use cost here.
        /// </summary>
        protected virtual void OnAbilityEnd(Ability ability) {
            if (ability is ConsumableAbility) {
                (ability as ConsumableAbility).consumable.uses.Lose(1);
            }
        }

        private async void OnConsumableRemoved(Consumable consumable) {
            if (consumable.ability == selectedAbility) {
                await DeselectAbility();
            }
        }

        /// <summary>
        /// Turning a different ability on first deselects the current one; consumables skip the
        /// charge check.
        /// </summary>
        private async void OnToggleAbility(Ability ability, bool isOn) {
            if (isResolvingAbility) {
                return;
            }

            if (isOn && selectedAbility != ability) {
                await DeselectAbility();
                if (ability is ConsumableAbility || CanAffordAbility(ability)) {
                    // Example: deselected on frame 200, the same ability toggled on at frame 203
                    // is refused because 203 is not above 204, while frame 205 or a different
                    // ability is accepted.
                    if (ability != lastDeselectedAbility || Time.frameCount > abilityDeselectFrame + 4) {
                        await SelectAbility(ability);
                        return;
                    }
                }

                // Refused selections reach this line and turn off the button of whatever is
                // selected by then, if anything.
                var selectedAbilityButton = GetAbilityButton(selectedAbility);
                if (selectedAbilityButton != null) {
                    selectedAbilityButton.isOn = false;
                }
            }
            else if (!isOn && selectedAbility == ability) {
                await DeselectAbility();
            }
        }

        private async void OnClickEndTurn() {
            await EndTurn();
        }

        /// <summary>
        /// The hotkey of the selected ability deselects it, and an index past the weapon views is
        /// ignored.
        /// </summary>
        private async Task TryChoosingWeapon(int weaponIndex) {
            if (isResolvingAbility) {
                return;
            }

            if (weaponIndex >= weaponViews.Count) {
                return;
            }

            var ability = weaponViews[weaponIndex].ability;
            if (ability == selectedAbility) {
                await DeselectAbility();
            }
            else {
                await SelectAbility(ability);
            }
        }

        /// <summary>
        /// Does nothing for null, for the current ability, or for a weapon part the avatar cannot
        /// afford.
        /// </summary>
        private async Task SelectAbility(Ability ability) {
            bool canAfford = ability is ConsumableAbility || CanAffordAbility(ability);

            if (ability != null && ability != selectedAbility && canAfford) {
                if (selectedAbility != null) {
                    // skipCancelToken keeps an in-progress resolve alive while the selection
                    // switches.
                    await DeselectAbility(skipCancelToken: true);
                }

                selectedAbility = ability;
                GetAbilityButton(selectedAbility).isOn = true;

                // Recorded so AimSelectedAbility ignores Use Ability on this frame.
                abilitySelectFrame = Time.frameCount;

                // The button group gives up focus while the ability is readied; DeselectAbility
                // registers pending focus again.
                toggleButtonGroup.LoseFocus();
                ToggleButtonGroup.UnregisterPendingFocus(toggleButtonGroup);

                await avatar.ReadyAbility(ability);
            }
        }

        /// <summary>
        /// Does nothing when nothing is selected; selectedAbility is cleared before the awaits, so
        /// a repeat call during UnreadyAbility finds nothing to undo.
        /// </summary>
        protected async Task DeselectAbility(bool skipCancelToken = false) {
            if (selectedAbility != null) {
                if (!skipCancelToken) {
                    // Cancels any aim loop of the current resolve; callers switching abilities
                    // pass skipCancelToken to avoid this.
                    resolveAbilityCTS?.Cancel();
                }

                var ability = selectedAbility;
                selectedAbility = null;

                var selectedAbilityButton = GetAbilityButton(ability);
                if (selectedAbilityButton != null) {
                    selectedAbilityButton.isOn = false;
                }
                
                abilityDeselectFrame = Time.frameCount;
                lastDeselectedAbility = ability;

                ToggleButtonGroup.RegisterPendingFocus(toggleButtonGroup, sortZ: 0);

                await avatar.UnreadyAbility(ability);
            }
        }

        /// <summary>
        /// Weapon-part buttons follow affordability, while any filled consumable slot is always
        /// usable.
        /// </summary>
        private void EnableAffordableAbilities() {
            toggleButtonGroup.BuildSortedToggleList();

            foreach (var weaponView in weaponViews) {
                if (weaponView.ability != null) {
                    var canAfford = CanAffordAbility(weaponView.ability);
                    weaponView.button.isUsable = canAfford;
                }
            }
            
            foreach (var consumableView in consumableViews) {
                if (consumableView.consumable != null) {
                    consumableView.button.isUsable = true;
                }
            }
        }

        private void DisableAllAbilities() {
            foreach (var weaponView in weaponViews) {
                weaponView.button.isUsable = false;
            }
            
            foreach (var consumableView in consumableViews) {
                consumableView.button.isUsable = false;
            }
        }

        /// <summary>
        /// SingleOrDefault throws if two views hold the same ability, so each ability can belong to
        /// at most one view.
        /// </summary>
        private WeaponPartView GetWeaponView(Ability ability) {
            if (ability == null) {
                return null;
            }
            return weaponViews.SingleOrDefault(v => v.ability == ability);
        }
        
        private ConsumableSlotView GetConsumableView(Ability ability) {
            if (ability == null) {
                return null;
            }
            return consumableViews.SingleOrDefault(v => v.ability == ability);
        }
        
        /// <summary>
        /// Weapon views are checked before consumable views; the result is null when the ability is
        /// null or no view holds it.
        /// </summary>
        private ToggleButton GetAbilityButton(Ability ability) {
            var weaponView = GetWeaponView(ability);
            var consumableView = GetConsumableView(ability);
            
            if (weaponView != null) {
                return weaponView.button;
            } else if (consumableView != null) {
                return consumableView.button;
            }

            return null;
        }

        /// <summary>
        /// Cancel ends any aim loop, and clearing canUseAbilities releases
        /// WaitUntilAbilityIsSelected and the manual end-turn wait in ResolveTurn.
        /// </summary>
        public virtual async Task EndTurn() {
            resolveAbilityCTS?.Cancel();
            
            canUseAbilities = false;
            Debug.Log("End turn: Disable Canvas Group Interactable");
            DisableAllAbilities();
        }
    }
}
