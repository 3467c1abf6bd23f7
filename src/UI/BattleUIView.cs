/*
 * Drives the battle HUD and the world camera during a fight. Entering a battle subscribes to fight
 * start and end, and fight start wires the beast stat and condition views and hooks the avatar's
 * damage and projectile events. Projectile events raise or reset targetZoom. Each LateUpdate while
 * open, UpdateZoomBehaviour eases zoom and trackingPosition toward those targets, then UpdateZoom
 * turns zoom into an orthographic size relative to the base set by AlignCameraToArena, moves the
 * camera and clamps it inside the arena.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityAsync;
using Galnefen;
using BeastBreaker.Data;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Battle.AdventureMap;
using BeastBreaker.Battle;
using BeastBreaker.Battle.Abilities;
using BeastBreaker.Records;
using TMPro;

namespace BeastBreaker.UI {
    public class BattleUIView : OpenCloseView {
        FightManager fightManager => VoSingleton<FightManager>.I;

        WorldCamera worldCamera => fightManager.worldCamera;
        /// <summary>
        /// Uses the readied ability runner's override only when an avatar exists, has a readied
        /// ability and that override is non-null; otherwise it uses the game's default. It is read
        /// again on every use, so changing the readied ability changes the tuning on the next
        /// frame.
        /// </summary>
        public ZoomBehaviour zoomBehaviour {
            get {
                if(fightManager.avatar == null) {
                    return VoSingleton<GameManager>.I.defaultZoom;
                }
                if(fightManager.avatar.readiedAbility == null) {
                    return VoSingleton<GameManager>.I.defaultZoom;
                }
                if(fightManager.avatar.readiedAbilityRunner.zoomBehaviourOverride != null) {
                    return fightManager.avatar.readiedAbilityRunner.zoomBehaviourOverride;
                }
                return VoSingleton<GameManager>.I.defaultZoom;
            }
        }

        [Header("Beast")]
            public BeastStatsView beastView;
            public Beasts.RampageCountView ramCountView;
            public RectTransform beastConditionViewParent;
            public TileModifierListView beastTileModifiersView;

        /// <summary>
        /// These stat buttons are made unusable and get a different tooltip while the matching
        /// beast condition is active.
        /// </summary>
        [SerializeField] ShowTooltipWhenSelected grwStat;
        [SerializeField] ShowTooltipWhenSelected atkStat;
        [SerializeField] ShowTooltipWhenSelected ramStat;

        [SerializeField] TooltipData grwStatTooltipDefault;
        [SerializeField] TooltipData grwStatTooltipScarred;
        [SerializeField] TooltipData atkStatTooltipDefault;
        [SerializeField] TooltipData atkStatTooltipDrained;
        [SerializeField] TooltipData ramStatTooltipDefault;
        [SerializeField] TooltipData ramStatTooltipTaunted;

        [Header("Juice")]
            public float maxZoomOrth = 0.5f;
            public float zoomClampConst = 2f;
            public bool doClampZoom = true;
            /// <summary>
            /// Eased toward the scaled targetZoom by UpdateZoomBehaviour, and set directly by the
            /// intro tweens.
            /// </summary>
            [Range(0f,5f)] public float zoom;
            public float introZoomStart = 3f;
            public float introZoomEnd = 0.2f;
            public float introAnimDelay = 2f;
            public float introAnimDuration = 1f;
            public float introAnimFastDuration = 0.5f;
            public Ease introAnimEase = Ease.Linear;
            public float revealUIDuration = 1f;
            public Ease revealUIEase = Ease.Linear;
            /// <summary>
            /// Set by AlignCameraToArena; basePosition is the arena's center in camera space and
            /// offsets the clamp bounds in UpdateZoom.
            /// </summary>
            Vector3 basePosition = Vector3.zero;
            float baseOrthographicSize;

            /// <summary>
            /// -1 means no zoom activity: UpdateZoomBehaviour returns early and UpdateZoom follows
            /// the avatar's own position. It leaves -1 when a move starts and returns to -1 once
            /// zoom has eased back to about 0 after the move.
            /// </summary>
            public float targetZoom = -1f;

            int flashId;

            /// <summary>
            /// True from the projectile's start-move event to its end-move event.
            /// </summary>
            bool isTrackingAvatar;

            Vector2 trackingPosition;
            /// <summary>
            /// Entity already credited with a zoom bonus, so repeated predictions and the impact
            /// itself do not add the same bonus twice.
            /// </summary>
            Entity predictedImpact;
            /// <summary>
            /// These flags pick the per-step zoom increment and are cleared on every impact and at
            /// the end of the move.
            /// </summary>
            bool approachingCore;
            bool approachingScale;

        RectTransform canvasTransform;
        RectTransform playfield;

        RunAlertsView alerts;

        protected override void Awake() {
            base.Awake();
        }
        /// <summary>
        /// Must run before AlignCameraToArena or UpdateZoom, which dereference canvasTransform and
        /// playfield.
        /// </summary>
        public void Init(
            RunUIView runUI,
            RunAlertsView alerts
        ) {
            canvasTransform = runUI.canvasTransform;
            playfield = runUI.playfield;
            this.alerts = alerts;
        }
        /// <summary>
        /// Paired with OnExitBattle; subscribing twice without exiting would make each handler run
        /// twice per event.
        /// </summary>
        public void OnEnterBattle() {
            fightManager.onFightStart += OnFightStart;
            fightManager.onFightEnd += OnFightEnd;
            Open();
        }
        public void OnExitBattle() {
            fightManager.onFightStart -= OnFightStart;
            fightManager.onFightEnd -= OnFightEnd;
            Close();
        }
        void LateUpdate() {
            // Zoom behaviour is updated first so UpdateZoom applies this frame's zoom and tracking
            // position.
            if(!isOpen) { return; }
            UpdateZoomBehaviour();
            UpdateZoom();
        }
        /// <summary>
        /// Every subscription made here is removed in OnFightEnd, which expects the same beast and
        /// avatar objects.
        /// </summary>
        public void OnFightStart() {
            // Only children that carry a BeastConditionView are given the beast; other children
            // are skipped.
            foreach (Transform t in beastConditionViewParent) {
                var view = t.GetComponent<Beasts.BeastConditionView>();
                if(view != null) {
                    view.SetBeast(fightManager.beast);
                }
            }
            beastTileModifiersView.SetBeast(fightManager.beast);

            beastView.SetBeastStats(
                displayName: fightManager.beast.identity.displayName,
                stats: fightManager.beast.stats,
                revealAll: fightManager.beast.identity.element != null
            );

            ramCountView.SetResource(fightManager.flee);

            fightManager.beast.onGainCondition += OnGainCondition;
            fightManager.beast.onLoseCondition += OnLoseCondition;

            fightManager.avatar.entity.onDamaged += OnAvatarDamaged;

            fightManager.avatar.projectile.onStartMove += OnAvatarStartMove;
            fightManager.avatar.projectile.onTakeStep += OnAvatarTakeStep;
            fightManager.avatar.projectile.onPredictImpact += OnAvatarPredictImpact;
            fightManager.avatar.projectile.onImpact += OnAvatarImpact;
            fightManager.avatar.projectile.onEndMove += OnAvatarEndMove;

            OpenInstantly();
        }
        public void OnFightEnd(EndCondition endCondition) {

            fightManager.avatar.entity.onDamaged -= OnAvatarDamaged;

            fightManager.avatar.projectile.onStartMove -= OnAvatarStartMove;
            fightManager.avatar.projectile.onTakeStep -= OnAvatarTakeStep;
            fightManager.avatar.projectile.onPredictImpact -= OnAvatarPredictImpact;
            fightManager.avatar.projectile.onImpact -= OnAvatarImpact;
            fightManager.avatar.projectile.onEndMove -= OnAvatarEndMove;

            fightManager.beast.onGainCondition -= OnGainCondition;
            fightManager.beast.onLoseCondition -= OnLoseCondition;
        }
        /// <summary>
        /// Fits the arena's width to the playfield, not the whole canvas. Example: a 1920-wide
        /// canvas with a 1280-wide playfield gives a ratio of 1.5, so a 10-unit arena needs 15
        /// units across the screen. At a 16:9 aspect that gives 8.4375, so the base size is
        /// 4.21875. A playfield center 320 canvas pixels right of the canvas center gives a base
        /// position of (-2.5, 0).
        /// </summary>
        public void AlignCameraToArena() {
            // A zero arena width would give a zero base orthographic size, so nothing is computed
            // until the arena has a size.
            if(VoSingleton<FightManager>.I.arena.width == 0f) {
                return;
            }
            Vector3 playfieldCenter = playfield.parent.TransformPoint(playfield.rect.center);
            Vector3 playfieldCenterCanvasLocal = canvasTransform.InverseTransformPoint(playfieldCenter);

            var canvasPixelsPerPlayfieldPixel = canvasTransform.rect.width / playfield.rect.width;
            var desiredUnitsWide = VoSingleton<FightManager>.I.arena.width * canvasPixelsPerPlayfieldPixel;
            var orthographicSize = desiredUnitsWide / worldCamera.camera.aspect;

            var canvasUnitsPerPixel = desiredUnitsWide / canvasTransform.rect.width;
            var correctCenter = new Vector2(-playfieldCenterCanvasLocal.x, -playfieldCenterCanvasLocal.y) * canvasUnitsPerPixel;

            baseOrthographicSize = orthographicSize * 0.5f;
            basePosition = correctCenter;
            
            // Applied immediately so the new base takes effect without waiting for LateUpdate.
            UpdateZoom();
        }
        void UpdateZoom() {
            if(VoSingleton<FightManager>.I == null || VoSingleton<FightManager>.I.avatar == null) {
                return;
            }
            if(VoSingleton<FightManager>.I.arena.width == 0f) {
                return;
            }

            // While tracking or still unzooming, the smoothed trackingPosition is used; otherwise
            // the camera heads for the avatar itself.
            var zoomTarget = (isTrackingAvatar || targetZoom != -1f) ? (Vector3)trackingPosition : VoSingleton<FightManager>.I.avatar.transform.position;

            var t = VoHelp.FreeLerp(1f, maxZoomOrth, zoom);
            worldCamera.camera.orthographicSize = baseOrthographicSize * t;

            // The lerp factor is positionSnap times the frame time, so the camera covers a fixed
            // fraction of the remaining distance each frame. Vector3.Lerp clamps that fraction at
            // 1.
            worldCamera.position = Vector3.Lerp(
                worldCamera.position,
                zoomTarget,
                zoomBehaviour.positionSnap * Time.deltaTime
            );

            if(doClampZoom) {
                float arenaHeight = VoSingleton<FightManager>.I.arena.height;
                float arenaWidth = VoSingleton<FightManager>.I.arena.width;
                
                // how big is the frustrum in world units?
                float hVisFrustrum = (playfield.rect.height / canvasTransform.rect.height) * worldCamera.camera.orthographicSize * 2f;
                
                // The horizontal extent is a fixed multiple of the visible height, not derived
                // from the camera aspect.
                float hVisFrustrum2 = hVisFrustrum * 1.285f;
                float vVisFrustrum2 = hVisFrustrum;

                // The arena is treated as centered on basePosition, so these are its edges in
                // camera space.
                float minX = (-arenaWidth * 0.5f) + basePosition.x;
                float maxX = (arenaWidth * 0.5f) + basePosition.x;
                float maxY = (arenaHeight * 0.5f) + basePosition.y;
                float minY = (-arenaHeight * 0.5f) + basePosition.y;

                // Each axis is pushed back so the visible edge sits on the arena edge. The low
                // edge is tested first, so when the view is wider than the arena, only the low
                // edge is honored.
                if((worldCamera.position.x) - (hVisFrustrum2 * 0.5f) < minX) {
                    worldCamera.position = new Vector2((minX + (hVisFrustrum2 * 0.5f)), worldCamera.position.y);
                } else if((worldCamera.position.x) + (hVisFrustrum2 * 0.5f) > maxX) {
                    worldCamera.position = new Vector2((maxX - (hVisFrustrum2 * 0.5f)), worldCamera.position.y);
                }

                if((worldCamera.position.y) - (vVisFrustrum2 * 0.5f) < minY) {
                    worldCamera.position = new Vector2(worldCamera.position.x, (minY + (vVisFrustrum2 * 0.5f)));
                } else if((worldCamera.position.y) + (vVisFrustrum2 * 0.5f) > maxY) {
                    worldCamera.position = new Vector2(worldCamera.position.x, (maxY - (vVisFrustrum2 * 0.5f)));
                }
            }
        }
        void OnAvatarDamaged(DamageRecord damageRecord) {
            if(!isActiveAndEnabled) {
                return;
            }
            // Only damage that actually applied triggers the flash; zero-damage hits are ignored.
            if(damageRecord.damageApplied > 0) {
                alerts.FlashDamage();
            }
        }
        void UpdateZoomBehaviour() {
            if(!isTrackingAvatar && targetZoom == -1f) { return; }
            if(VoSingleton<FightManager>.I == null) { return; }
            if(VoSingleton<FightManager>.I.avatar == null) { return; }
            var projectile = VoSingleton<FightManager>.I.avatar.projectile;

            // Leads the projectile along its direction by speed times trackingLead. For example,
            // 10 units per second with a lead of 0.2 aims 2 units ahead.
            var trackingTarget = (Vector2)projectile.transform.position + (projectile.moveDir * projectile.movePerSecond * zoomBehaviour.trackingLead);

            // A fixed 1/60 step is used instead of Time.deltaTime, so the easing per call is the
            // same whatever the real frame time.
            float dt = 1f / 60f;
            
            // During the beast's death, the camera targets the last vital core, and targetZoom
            // decays by 0.05/60 per call until the big explosion zeroes it.
            if(fightManager.beast.deathEffect.hasBegunDeathAnimation) {
                trackingTarget = fightManager.beast.deathEffect.lastVitalCore.tile.GetCenter();
                targetZoom = Mathf.Max(0f, targetZoom - (0.05f * dt));

                if(fightManager.beast.deathEffect.didBigExplosion) {
                    targetZoom = 0f;
                }
            }

            // The player's zoomIntensity setting scales the target, so an intensity of 0 always
            // eases zoom back to 0.
            float t = targetZoom * (SettingsController.I.state as BBSettings).game.zoomIntensity;

            trackingPosition = Vector2.Lerp(trackingPosition, trackingTarget, dt * zoomBehaviour.trackingSnap);
            // zoomSnap is used while the avatar moves and unzoomSnap after it stops, so zooming in
            // and out can run at different speeds.
            zoom = Mathf.Lerp(zoom, t, dt * (isTrackingAvatar ? zoomBehaviour.zoomSnap : zoomBehaviour.unzoomSnap));

            // Once the view is fully unzoomed after a move, the -1 sentinel is restored and
            // UpdateZoom follows the avatar directly again.
            if(!isTrackingAvatar && Mathf.Approximately(zoom, 0f)) {
                targetZoom = -1f;
            }
        }
        void OnAvatarStartMove(Projectile projectile) {
            isTrackingAvatar = true;
            // startZoom is assigned, not added, so each move starts from the current ability's
            // zoom.
            targetZoom = zoomBehaviour.startZoom;
        }
        void OnAvatarEndMove(Projectile projectile, MovePath path) {
            isTrackingAvatar = false;
            // Zero makes UpdateZoomBehaviour ease zoom back out with unzoomSnap.
            targetZoom = 0f;
            predictedImpact = null;
            approachingScale = false;
            approachingCore = false;
        }
        /// <summary>
        /// Every step adds an increment chosen by what has been predicted ahead, with a core taking
        /// precedence over a scale.
        /// </summary>
        void OnAvatarTakeStep(Projectile projectile, int numStep, MovePath path) {
            if(approachingCore) {
                IncrementZoom(zoomBehaviour.zoomPerStepToCore);
            } else if(approachingScale) {
                IncrementZoom(zoomBehaviour.zoomPerStepToScale);
            } else {
                IncrementZoom(zoomBehaviour.zoomPerStepNeutral);
            }
        }
        void OnAvatarPredictImpact(Projectile projectile, Entity entity, int numStepsAway) {
            if(numStepsAway > projectile.stepsRemaining) { return; } // only count forward impacts for zoom
            // An entity that already received its bonus is ignored.
            if(entity == predictedImpact) { return; }
            if(entity.isBeastCore) {
                approachingCore = true;
                // The approach flag is set as soon as the entity is predicted. The one-off bonus
                // is given, and the entity recorded, only within predictCoreImpactSteps, so a
                // later, closer prediction can still award it.
                if(numStepsAway <= zoomBehaviour.predictCoreImpactSteps) {
                    IncrementZoom(zoomBehaviour.zoomPerCoreImpact);
                    predictedImpact = entity;
                }
            } else if(entity.isBeastScale || entity.isBeastBreakable) {
                approachingScale = true;
                if(numStepsAway <= zoomBehaviour.predictScaleImpactSteps) {
                    IncrementZoom(zoomBehaviour.zoomPerScaleImpact);                    
                    predictedImpact = entity;
                }
            }
        }
        void OnAvatarImpact(Projectile projectile, ImpactRecord impact, MovePath path) {
            // The bonus is given here only if the hit entities do not include the one already
            // credited, with a core hit taking precedence over a damaging hit.
            if(!impact.hitEntities.Contains(predictedImpact)) {
                if(impact.didHitCore) {
                    IncrementZoom(zoomBehaviour.zoomPerCoreImpact);
                } else if(impact.canDoDamage) {
                    IncrementZoom(zoomBehaviour.zoomPerScaleImpact);
                }
            }
            // Cleared after every impact so the next leg of the move predicts afresh.
            predictedImpact = null;
            approachingCore = false;
            approachingScale = false;
        }
        void IncrementZoom(float amount) {
            // The lower clamp of 0 also lifts the -1 sentinel; for example, -1 + 0.3 becomes 0.
            targetZoom = Mathf.Clamp(targetZoom + amount, 0, zoomBehaviour.maxZoom);
        }
        void OnGainCondition(BeastCondition condition) {
            // Any other condition type leaves the stat buttons unchanged.
            switch(condition) {
                case ScarCondition scarred:
                    grwStat.button.isUsable = false;
                    grwStat.defaultTooltip = grwStatTooltipScarred;
                    break;
                case WeakCondition drained:
                    atkStat.button.isUsable = false;
                    atkStat.defaultTooltip = atkStatTooltipDrained;
                    break;
                case AngerCondition taunted:
                    ramStat.button.isUsable = false;
                    ramStat.defaultTooltip = ramStatTooltipTaunted;
                    break;
            }
        }
        void OnLoseCondition(BeastCondition condition) {
            // Restores the usable button and default tooltip that OnGainCondition replaced.
            switch(condition) {
                case ScarCondition scarred:
                    grwStat.button.isUsable = true;
                    grwStat.defaultTooltip = grwStatTooltipDefault;
                    break;
                case WeakCondition drained:
                    atkStat.button.isUsable = true;
                    atkStat.defaultTooltip = atkStatTooltipDefault;
                    break;
                case AngerCondition taunted:
                    ramStat.button.isUsable = true;
                    ramStat.defaultTooltip = ramStatTooltipDefault;
                    break;
            }
        }

        /// <summary>
        /// Starts at introZoomStart with arena clamping off, so the zoomed-out view may extend past
        /// the arena. It then waits introAnimDelay and tweens zoom to introZoomEnd. The getter
        /// always returns introZoomStart, which is read only as the tween's start value, and
        /// doClampZoom is left false when the task completes.
        /// </summary>
        public async Task PlayIntroZoom() {
            zoom = introZoomStart;
            doClampZoom = false;

            await UnityAsync.Await.Seconds(introAnimDelay);
            await DOTween.To(
                () => introZoomStart,
                (x) => zoom = x,
                introZoomEnd,
                introAnimDuration
            ).SetEase(introAnimEase).WaitForCompletion();
        }

        /// <summary>
        /// Same as PlayIntroZoom but with no delay and the shorter introAnimFastDuration.
        /// </summary>
        public async Task PlayIntroZoomFast() {
            zoom = introZoomStart;
            doClampZoom = false;

            await DOTween.To(
                () => introZoomStart,
                (x) => zoom = x,
                introZoomEnd,
                introAnimFastDuration
            ).SetEase(introAnimEase).WaitForCompletion();
        }
    }
}
