/*
 * Binds the fight HUD to the current beast, avatar and run resources when the fight starts, and
 * drops the avatar and beast event hooks when it ends. Every LateUpdate it drives the world camera
 * in two passes. UpdateZoomBehaviour eases a zoom value and a smoothed tracking point toward
 * targets that the avatar's movement events raise and lower. UpdateZoom then turns zoom into an
 * orthographic size and a position between the arena framing from AlignCameraToArena and that
 * tracking point, clamped to the arena. The controller also swaps stat tooltips on beast
 * conditions, flashes on damage, and runs the intro zoom and UI reveal as awaitable tweens.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Data;
using BeastBreaker.Player.StatusEffects;
using BeastBreaker.Battle;
using BeastBreaker.Battle.TileModifiers;
using Galnefen;
using BeastBreaker.Player.Armor;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Resources;
using BeastBreaker.UI;
using BeastBreaker.Battle.Companions;
using System.Linq;
using Galnefen.Audio;
using BeastBreaker.Battle.Essences;
using BeastBreaker.Records;
using BeastBreaker.Battle.SubStepAnimations;
using UnityAsync;
using System.Threading.Tasks;


namespace BeastBreaker.UI
{
    public class FightViewController : MonoBehaviour
    {
        /// <summary>
        /// Shared instance, assigned in Awake.
        /// </summary>
        public static FightViewController I = null;
        
        public FightView view;
        public RectTransform canvasTransform;
        public CanvasGroup damageFlashGroup;
        public CanvasGroup canvasGroup;
        public RectTransform uiTransform;

        [Header("Beast")] 
        public BeastStatsView beastView;
        public RampageCountView ramCountView;
        public RampageCountView resetsCountView;
        public RectTransform beastConditionViewParent;
        public TileModifierListView beastTileModifiersView;
        public TextAlertView rampageResetView;
        public TextAlertView distractView;
        
        public ShowTooltipWhenSelected grwStat;
        public TooltipData grwStatTooltipDefault;
        public TooltipData grwStatTooltipScarred;

        public ShowTooltipWhenSelected atkStat;
        public TooltipData atkStatTooltipDefault;
        public TooltipData atkStatTooltipDrained;

        public ShowTooltipWhenSelected ramStat;
        public TooltipData ramStatTooltipDefault;
        public TooltipData ramStatTooltipTaunted;


        [Header("Player")]
        public EssenceView essenceView;
        public CompanionsView companionsView;
        public StatusEffectListView statusEffectListView;
        public ArmorInfoListView armorInfoListView;
        public RelicListView relicListView;
        public ResourceView healthDisplay;
        public ResourceView healthDelayDisplay;
        public ResourceView blockDisplay;
        public ResourceView chargeDisplay;
        public ResourceView chargePerTurnDisplay;

        /// <summary>
        /// Camera zoom weight: 0 shows the arena framing from AlignCameraToArena. The position lerp
        /// uses it as a weight that Vector2.Lerp clamps to 0..1, so values above 1 only change the
        /// orthographic size.
        /// </summary>
        [Range(0f, 5f)]
        public float zoom = 0f;
        [Header("Juice")]
        public float maxZoomOrth = 0.5f;
        public float zoomClampConst = 2f;
        public ZoomBehaviour defaultZoomBehaviour;
        /// <summary>
        /// The intro methods turn this off so oversized intro zooms aren't pushed back inside the
        /// arena, and RevealUI turns it back on when it finishes.
        /// </summary>
        public bool doClampZoom = true;

        public float introZoomStart = 3f;
        public float introZoomEnd = 0.2f;
        public float introAnimDelay = 2f;
        public float introAnimDuration = 1f;
        public float introAnimFastDuration = 0.5f;
        public Ease introAnimEase = Ease.Linear;
        
        public float revealUIDuration = 1f;
        public Ease revealUIEase = Ease.Linear;

        [Header("External Pointers")] 
        public WorldCamera worldCamera;
        public FightManager fightManager;
        public FightOverView fightOver;

        
        /// <summary>
        /// Arena-centred camera framing computed by AlignCameraToArena. It stays zero until an
        /// arena with non-zero width has been aligned.
        /// </summary>
        private Vector3 basePosition = Vector3.zero;
        private float baseOrthographicSize = 0f;
        /// <summary>
        /// -1 marks the idle state: UpdateZoomBehaviour does nothing and UpdateZoom follows the
        /// live avatar position. Values of 0 and above are the zoom being eased toward, before the
        /// zoomIntensity setting is applied.
        /// </summary>
        private float targetZoom = -1f;
        /// <summary>
        /// Generation counter so that a newer damage flash stops an older FlashDamageCo.
        /// </summary>
        private int flashId = 0;

        /// <summary>
        /// True between the projectile's start-move and end-move events.
        /// </summary>
        private bool isTrackingAvatar = false;
        private Vector2 trackingPosition = Vector2.zero;
        /// <summary>
        /// Entity already credited with a zoom bump from a prediction, so that the actual impact on
        /// it is not counted a second time.
        /// </summary>
        private Entity predictedImpact = null;
        /// <summary>
        /// Approach flags choose which per-step zoom increment OnAvatarTakeStep uses. They are
        /// reset on every impact and at the end of a move.
        /// </summary>
        private bool approachingCore = false;
        private bool approachingScale = false;
        
        /// <summary>
        /// Uses the readied ability runner's override when the avatar has a readied ability and its
        /// runner supplies one; otherwise uses defaultZoomBehaviour.
        /// </summary>
        public ZoomBehaviour zoomBehaviour
        {
            get
            {
                if (fightManager.avatar == null)
                {
                    return defaultZoomBehaviour;
                }
                    
                if (fightManager.avatar.readiedAbility == null)
                {
                    return defaultZoomBehaviour;
                }

                if (fightManager.avatar.readiedAbilityRunner.zoomBehaviourOverride != null)
                {
                    return fightManager.avatar.readiedAbilityRunner.zoomBehaviourOverride;
                }

                return defaultZoomBehaviour;
            }
        }
        
        private void Awake()
        {
            if (I != null)
            {
                Destroy(gameObject);
            }
            
            I = this;
        }

        /// <summary>
        /// fightManager must already be assigned here. A screen size change re-runs the arena
        /// framing, because it depends on the canvas and playfield rects.
        /// </summary>
        private void OnEnable()
        {
            this.fightManager.onFightStart += OnFightStart;
            this.fightManager.onFightEnd += OnFightEnd;

            PlatformState.onChangeScreenSize += AlignCameraToArena;
        }

        private void OnDisable()
        {
            this.fightManager.onFightStart -= OnFightStart;
            this.fightManager.onFightEnd -= OnFightEnd;
            
            PlatformState.onChangeScreenSize -= AlignCameraToArena;
        }

        private void LateUpdate()
        {
            UpdateZoomBehaviour();
            UpdateZoom();
        }

        public void OnFightStart()
        {
            // Children without a BeastConditionView component are skipped by the null-conditional
            // call.
            foreach (Transform t in beastConditionViewParent)
            {
                t.GetComponent<BeastConditionView>()?.SetBeast(fightManager.beast);
            }
                        
            beastTileModifiersView.SetBeast(fightManager.beast);
            beastView.SetBeastStats(fightManager.beast.identity.displayName, fightManager.beast.stats, true);
            ramCountView.SetResource(fightManager.flee);

            // These subscriptions are mirrored in OnFightEnd. A fight that starts again without
            // ending would subscribe them twice.
            fightManager.beast.onGainCondition += OnGainCondition;
            fightManager.beast.onLoseCondition += OnLoseCondition;

            fightManager.avatar.entity.onDamaged += OnAvatarDamaged;

            fightManager.avatar.projectile.onStartMove += OnAvatarStartMove;
            fightManager.avatar.projectile.onTakeStep += OnAvatarTakeStep;
            fightManager.avatar.projectile.onPredictImpact += OnAvatarPredictImpact;
            fightManager.avatar.projectile.onImpact += OnAvatarImpact;
            fightManager.avatar.projectile.onEndMove += OnAvatarEndMove;

            healthDisplay.SetResource(fightManager.avatar.entity.health);
            healthDelayDisplay.SetResource(fightManager.avatar.entity.health);
            blockDisplay.SetResource(fightManager.avatar.entity.block);

            chargeDisplay.SetResource(fightManager.avatar.charge);
            chargePerTurnDisplay.SetResource(fightManager.avatar.chargePerTurn);

            statusEffectListView.SetAvatar(fightManager.avatar);
            armorInfoListView.SetAvatar(fightManager.avatar);
            relicListView.SetRelics((VoList<Relic>)fightManager.relics);
            // The resets counter comes from the roguelike run state, not from the fight manager.
            resetsCountView.SetResource(RoguelikeToolbox.I.runState.avatar.resets);

            essenceView.SetAvatar(fightManager.avatar);
            
            // The UI starts at double scale; RevealUI tweens it back to 1, and RevealUIInstant
            // sets it to 1 directly.
            uiTransform.localScale = Vector3.one * 2;
        }

        public void OnFightEnd(EndCondition endCondition)
        {
            // Fades the whole HUD out over one second. The tween runs while the unsubscribing
            // below happens immediately.
            canvasGroup.DOFade(0, 1);
            
            fightManager.avatar.entity.onDamaged -= OnAvatarDamaged;
            fightManager.avatar.projectile.onStartMove -= OnAvatarStartMove;
            fightManager.avatar.projectile.onTakeStep -= OnAvatarTakeStep;
            fightManager.avatar.projectile.onPredictImpact -= OnAvatarPredictImpact;
            fightManager.avatar.projectile.onImpact -= OnAvatarImpact;
            fightManager.avatar.projectile.onEndMove -= OnAvatarEndMove;
            
            fightManager.beast.onGainCondition -= OnGainCondition;
            fightManager.beast.onLoseCondition -= OnLoseCondition;
        }

        #region Fights Align
        
        public void AlignCameraToArena()
        {
            // With no arena width the ratios below would divide into nothing useful, so framing
            // waits for a real arena.
            if (VoSingleton<FightManager>.I.arena.width == 0)
            {
                return;
            }
            
            // Centre of the playfield, converted through world space into canvas-local
            // coordinates.
            var arenaViewPoint = view.playfield.parent.TransformPoint(view.playfield.rect.center);
            var arenaViewPointFinal = canvasTransform.InverseTransformPoint(arenaViewPoint);
            
            // World units spanned by the full canvas width when the playfield shows exactly the
            // arena width. Example: arena 10, canvas 1920, playfield 960 gives 20 units. At a 16:9
            // aspect the visible height is 20/1.778 ≈ 11.25, so the orthographic size becomes
            // 5.625.
            var arenaWidthCanvasSpace = VoSingleton<FightManager>.I.arena.width * (canvasTransform.rect.width / view.playfield.rect.width);
            var arenaWidthOrth = arenaWidthCanvasSpace / worldCamera.camera.aspect;
            var ratioBetweenPlayfieldAndCanvas = (arenaWidthCanvasSpace / canvasTransform.rect.width);

            // Shifts the camera opposite to the playfield's canvas offset so the arena lands
            // inside the playfield. Example: playfield centre at canvas x=+240 with 20/1920 units
            // per canvas unit gives x = -2.5.
            var offset = new Vector2(-arenaViewPointFinal.x, -arenaViewPointFinal.y) * ratioBetweenPlayfieldAndCanvas;
            
            baseOrthographicSize = arenaWidthOrth * 0.5f;
            basePosition = offset;

            UpdateZoom();
        }
        #endregion

        #region Zoom Behaviour

        private void UpdateZoom()
        {
            // Skipped until a fight manager with an avatar and a non-zero-width arena exist.
            if (VoSingleton<FightManager>.I == null || VoSingleton<FightManager>.I.avatar == null)
            {
                return; 
            }
            
            if (VoSingleton<FightManager>.I.arena.width == 0)
            {
                return;
            }
            
            // While tracking or easing back out, the camera follows the smoothed trackingPosition.
            // When idle it follows the avatar's actual position, weighted by zoom.
            var trackTarget = isTrackingAvatar || targetZoom != -1 ?
                (Vector3) trackingPosition :
                VoSingleton<FightManager>.I.avatar.transform.position;
            
            var mappedZoom = Galnefen.VoHelp.FreeLerp(1f, maxZoomOrth, zoom);
            worldCamera.camera.orthographicSize = baseOrthographicSize * mappedZoom;
            worldCamera.position = Vector2.Lerp(basePosition, trackTarget, zoom);
            
            if (!doClampZoom)
            {
                return;
            }

            var arenaHeight = VoSingleton<FightManager>.I.arena.height;
            var arenaWidth = VoSingleton<FightManager>.I.arena.width;
                
            // World height that the playfield part of the screen shows: the playfield's share of
            // canvas height times the camera's full view height. Example: playfield 540 of 1080
            // with orthographic size 5 gives 5 units.
            var orth = (view.playfield.rect.height / canvasTransform.rect.height) * worldCamera.camera.orthographicSize * 2;

            var zoomClampAmount = orth;

            
            var clampingExtraSize = 1.25f;
            // The horizontal extent is the visible height times 1.25, not the camera aspect.
            var zoomClampAmountX = orth * clampingExtraSize;

            
            // Only one side per axis is corrected. If the extent is wider than the arena, the left
            // check wins and places the view's left edge on the arena's left edge.
            if (worldCamera.position.x - zoomClampAmountX * 0.5f < -arenaWidth * 0.5f)
            {
                worldCamera.position = new Vector2(((-arenaWidth * 0.5f) + zoomClampAmountX * 0.5f), worldCamera.position.y);
            }
            else if (worldCamera.position.x + zoomClampAmountX * 0.5f > arenaWidth * 0.5f)
            {
                worldCamera.position = new Vector2(((arenaWidth * 0.5f) - zoomClampAmountX * 0.5f), worldCamera.position.y);
            }
                
            if (worldCamera.position.y - zoomClampAmount * 0.5f < -arenaHeight * 0.5f)
            {
                worldCamera.position = new Vector2(worldCamera.position.x, (-arenaHeight * 0.5f) + zoomClampAmount * 0.5f);
            }
            else if (worldCamera.position.y + zoomClampAmount * 0.5f > arenaHeight * 0.5f)
            {
                worldCamera.position = new Vector2(worldCamera.position.x, (arenaHeight * 0.5f) - zoomClampAmount * 0.5f);
            }
        }

        private void OnAvatarDamaged(DamageRecord damageRecord)
        {
            // StartCoroutine cannot run on an inactive object, so hits taken while the HUD is
            // disabled do not flash.
            if (!isActiveAndEnabled)
            {
                return;
            }
            
            if (damageRecord.damageApplied > 0)
            {
                StartCoroutine(FlashDamageCo());
            }

        }

        private void UpdateZoomBehaviour()
        {
            // Idle state: nothing to ease.
            if (!isTrackingAvatar && targetZoom == -1)
            {
                return;
            }
            
            var projectile = VoSingleton<FightManager>.I.avatar.projectile;
            // Leads the projectile by trackingLead seconds of travel. Example: moving right at 8
            // units/s with a lead of 0.25 aims 2 units ahead.
            var target = (Vector2) projectile.transform.position + projectile.moveDir * projectile.movePerSecond * zoomBehaviour.trackingLead; 
                
            // During the beast's death animation the camera aims at the last vital core instead.
            // Target zoom decays by 0.05 per second, floored at 0, and drops straight to 0 once
            // the big explosion has happened.
            if (fightManager.beast.deathEffect.hasBegunDeathAnimation)
            {
                target = fightManager.beast.deathEffect.lastVitalCore.tile.GetCenter();
                targetZoom = Mathf.Max(0, targetZoom - 0.05f * Time.deltaTime);

                if (fightManager.beast.deathEffect.didBigExplosion)
                {
                    targetZoom = 0f;
                }
            }
            
            // The player's zoom intensity setting scales the target, so a setting of 0 keeps the
            // camera at the arena framing.
            var zoomVal = targetZoom * ((Galnefen.SettingsController.I.state as BBSettings).game.zoomIntensity);
            trackingPosition = Vector2.Lerp(trackingPosition, target, Time.deltaTime * zoomBehaviour.trackingSnap);
            // Frame-rate scaled lerps. Zooming in uses zoomSnap while tracking and zooming out
            // uses unzoomSnap after the move. Mathf.Lerp clamps its weight, so a deltaTime times
            // snap of 1 or more jumps straight to the target.
            zoom = Mathf.Lerp(zoom, zoomVal, Time.deltaTime * (isTrackingAvatar ? zoomBehaviour.zoomSnap : zoomBehaviour.unzoomSnap));

            // After the move ends and zoom has settled near 0, return to the idle state.
            if (!isTrackingAvatar && Mathf.Approximately(zoom, 0))
            {
                targetZoom = -1;
            }
        }

        private void OnAvatarStartMove(Projectile projectile)
        {
            isTrackingAvatar = true;
            targetZoom = zoomBehaviour.startZoom;
            // Starts smoothing from the avatar's current spot so the camera does not sweep across
            // from a stale tracking point.
            trackingPosition = VoSingleton<FightManager>.I.avatar.transform.position;
        }

        /// <summary>
        /// Adds one increment per step; a core approach takes priority over a scale approach, and
        /// either one over neutral movement.
        /// </summary>
        private void OnAvatarTakeStep(Projectile projectile, int numStep, MovePath path)
        {
            if (approachingCore)
            {
                IncrementZoom(zoomBehaviour.zoomPerStepToCore);
            }
            else if (approachingScale)
            {
                IncrementZoom(zoomBehaviour.zoomPerStepToScale);
            }
            else
            {
                IncrementZoom(zoomBehaviour.zoomPerStepNeutral);
            }
        }

        private void OnAvatarPredictImpact(Projectile projectile, Entity entity, int numStepsAway)
        {
            // Ignores hits the projectile won't reach with its remaining steps, and repeats for
            // the entity already credited.
            if (numStepsAway > projectile.stepsRemaining)
            {
                return;
            }

            if (entity == predictedImpact)
            {
                return;
            }
            
            // A core or scale sets its approach flag at any distance, but adds its impact bump
            // only within the behaviour's prediction range. It then records the entity as
            // predictedImpact. Other entities change nothing.
            if (entity.isBeastCore)
            {
                approachingCore = true;
                
                if (numStepsAway <= zoomBehaviour.predictCoreImpactSteps)
                {
                    IncrementZoom(zoomBehaviour.zoomPerCoreImpact);
                    predictedImpact = entity;
                }
            } else if (entity.isBeastScale || entity.isBeastBreakable)
            {
                approachingScale = true;
                
                if (numStepsAway <= zoomBehaviour.predictScaleImpactSteps)
                {
                    IncrementZoom(zoomBehaviour.zoomPerScaleImpact);
                    predictedImpact = entity;
                }
            }
            
        }
        
        private void OnAvatarImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            // When the hit was not foreseen by a prediction, its bump is applied now: the core
            // bump if a core was hit, otherwise the scale bump if the impact can deal damage.
            // Example: a core predicted and bumped earlier that is now among hitEntities adds
            // nothing more.
            if (!impact.hitEntities.Contains(predictedImpact))
            {
                if (impact.didHitCore)
                {
                    IncrementZoom(zoomBehaviour.zoomPerCoreImpact);
                } else if (impact.canDoDamage)
                {
                    IncrementZoom(zoomBehaviour.zoomPerScaleImpact);
                }
            }

            // Clears prediction state so the next leg of the path starts fresh.
            predictedImpact = null;
            approachingCore = false;
            approachingScale = false;
        }

        private void OnAvatarEndMove(Projectile projectile, MovePath path)
        {
            isTrackingAvatar = false;
            // Target 0 rather than -1 lets UpdateZoomBehaviour ease the zoom out; it switches to
            // -1 itself once zoom reaches about 0.
            targetZoom = 0;

            predictedImpact = null;
            approachingScale = false;
            approachingCore = false;
        }

        private void IncrementZoom(float amount)
        {
            // Clamps to 0..maxZoom, which also lifts the idle value -1 into range. Example: 0.3
            // plus 0.2 with maxZoom 0.4 gives 0.4.
            targetZoom = Mathf.Clamp(targetZoom + amount, 0, zoomBehaviour.maxZoom);
        }
        #endregion Zoom Behaviour

        
        #region Conditions

        private void OnGainCondition(BeastCondition condition)
        {
            // Type patterns also match subclasses of these conditions. Any other condition leaves
            // the stat buttons unchanged.
            switch (condition)
            {
                case ScarCondition _:
                    grwStat.button.isUsable = false;
                    grwStat.defaultTooltip = grwStatTooltipScarred;
                    break;
                case WeakCondition _:
                    atkStat.button.isUsable = false;
                    atkStat.defaultTooltip = atkStatTooltipDrained;
                    break;
                case AngerCondition _:
                    ramStat.button.isUsable = false;
                    ramStat.defaultTooltip = ramStatTooltipTaunted;
                    break;
            }
        }

        private void OnLoseCondition(BeastCondition condition)
        {
            // Restores the button and default tooltip that OnGainCondition replaced for the same
            // condition type.
            switch (condition)
            {
                case ScarCondition _:
                    grwStat.button.isUsable = true;
                    grwStat.defaultTooltip = grwStatTooltipDefault;
                    break;
                case WeakCondition _:
                    atkStat.button.isUsable = true;
                    atkStat.defaultTooltip = atkStatTooltipDefault;
                    break;
                case AngerCondition _:
                    ramStat.button.isUsable = true;
                    ramStat.defaultTooltip = ramStatTooltipDefault;
                    break;
            }
        }
        #endregion Conditions

        #region Animations
        private IEnumerator FlashDamageCo()
        {
            // Claims a new generation; any older flash still running sees the change and stops.
            flashId += 1;
            var id = flashId;

            var flashTime = 0.75f;
            var t = 0f;
            // Fades alpha from 1 to 0 over 0.75 s with SmoothOut easing. Alpha is first written
            // after one frame of time has passed, so the first visible value is already slightly
            // below 1.
            while (t < flashTime)
            {
                t += Time.deltaTime;
                var f = VoHelp.SmoothOut(Mathf.Clamp01(t / flashTime));
                damageFlashGroup.alpha = 1 - f;
                
                yield return null;


                // Checked after each yield, so a newer flash takes over alpha from the next frame
                // on.
                if (id != flashId)
                {
                    yield break;
                }
            }
        }
        #endregion
        
        #region Introduction
        
        public async Task PlayIntroZoom()
        {
            // Starts zoomed past the tracking range with clamping off. A caller is expected to
            // restore clamping through RevealUI.
            zoom = introZoomStart;
            doClampZoom = false;
            
            await Await.Seconds(introAnimDelay);
            
            // The getter always returns introZoomStart, so the tween runs from introZoomStart to
            // introZoomEnd even if zoom was changed during the delay.
            await DOTween.To(() => introZoomStart, x => zoom = x, introZoomEnd, introAnimDuration).SetEase(introAnimEase).WaitForCompletion(); 
            
        }
        
        /// <summary>
        /// Same as PlayIntroZoom but without the initial delay and using the shorter duration.
        /// </summary>
        public async Task PlayIntroZoomFast()
        {
            zoom = introZoomStart;
            doClampZoom = false;
            
            await DOTween.To(() => introZoomStart, x => zoom = x, introZoomEnd, introAnimFastDuration).SetEase(introAnimEase).WaitForCompletion(); 
        }
        
        public async Task RevealUI()
        {
            float zoomStart = zoom;
            
            // One tween drives both changes: UI scale from 2 to 1 and zoom from its current value
            // to 0.
            await  DOTween.To(() => 0f, t =>
            {
                uiTransform.localScale = Vector3.one * Mathf.Lerp(2.0f, 1.0f, t);
                zoom = Mathf.Lerp(zoomStart, 0, t);
            }, 1f, revealUIDuration).SetEase(revealUIEase).WaitForCompletion();

            doClampZoom = true;
        }

        /// <summary>
        /// Sets only the UI scale; zoom and doClampZoom are left as they are.
        /// </summary>
        public void RevealUIInstant()
        {
            uiTransform.localScale = Vector3.one;
        }

        #endregion

    }
}
