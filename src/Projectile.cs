/*
 * Aims and flies a circular projectile through 2D physics, one frame at a time. Aim sweeps the
 * projectile's circle ahead to preview its first hit and whether it will bounce or grind, and
 * stores the result in aim data. Shoot requires that aim data, reads what it needs from it and
 * then clears it. Each frame, Shoot works out a distance budget and tries a bounce, then a pierce,
 * then free movement. It turns the distance travelled into whole steps and applies the impacts it
 * collected before waiting for the next frame. Listeners hook in through async callbacks that are
 * awaited in order; after most awaits a check throws ProjectileException if the object was
 * destroyed meanwhile, and QueueDestruction holds off destruction until a shot finishes.
 */
using BeastBreaker.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using Galnefen;

using Debug = UnityEngine.Debug;
using BeastBreaker.Player;
using BeastBreaker.Beasts.Tiles;
using System;
using Galnefen.Utils;
using BeastBreaker.Records;

namespace BeastBreaker
{
    [RequireComponent(typeof(Entity))]
    public class Projectile : MonoBehaviour
    {
        // Constant for caps
        private static readonly int MAX_IMPACT_COUNT = 350;
        /// <summary>
        /// Static registry shared by every instance; OnEnable adds and OnDisable removes, so it
        /// holds only enabled projectiles.
        /// </summary>
        public static List<Projectile> allProjectiles = new List<Projectile>();

        // Nested types
        [System.Serializable]
        public class ShootModifications
        {
            /// <summary>
            /// Added to the angle of the requested direction in Aim before the direction vector is
            /// rebuilt, so it skews both the preview and the shot that uses that aim.
            /// </summary>
            public float	angleOffset = 0;
            /// <summary>
            /// Seconds awaited by PauseBeforeShooting after aiming is torn down and before any
            /// movement begins.
            /// </summary>
            public float	delay = 0;
            public int		shotIndex = 0;
        }

        /// <summary>
        /// Thrown when Shoot is called without aiming, when aim data lacks projectile data, or when
        /// the object is found destroyed after an await; throwing ends the running Shoot call.
        /// </summary>
        public class ProjectileException : System.Exception
        {
            public ProjectileException() { }
            public ProjectileException(string message) : base(message) { }
            public ProjectileException(string message,System.Exception inner) : base(message,inner) { }
        }

        // Useful public stuff
        public Entity entity { get; private set; }
        /// <summary>
        /// Assigned at the start of each Shoot from its argument.
        /// </summary>
        public Entity shooter { get; private set; }
        public Player.Avatar avatar { get; private set; }
        public bool isAvatar => avatar != null;
        /// <summary>
        /// Built from startRadius in Awake; its amount is the radius of every circle cast and the
        /// sideways offset of the two edge rays in Aim.
        /// </summary>
        public Resources.Resource radius { get; private set; }
        /// <summary>
        /// Supplies the layer mask for aim and bounce casts; pierce detection and impact prediction
        /// use the settings' damageCollisionMask instead.
        /// </summary>
        public CollisionValue collision { get; private set; }
        public Player.AimView aimView { get; private set; }
        /// <summary>
        /// Current speed: set to behaviour.startSpeed when a shot starts, raised by accelSpeed each
        /// frame and changed by the bounce modifier on bounces and grinds.
        /// </summary>
        public float movePerSecond { get; private set; }
        public Vector2 moveDir { get; set; }
        /// <summary>
        /// Whole steps completed this shot; PerformMovement increments it each time distanceMoved
        /// crosses the next multiple of stepSize.
        /// </summary>
        public int stepsMoved { get; private set; }
        /// <summary>
        /// Distance already turned into steps plus any partial leftover; compared with
        /// totalDistance to cap each frame's movement.
        /// </summary>
        public float distanceMoved { get; private set; }
        public float goalDistance { get; private set; }
        public MovePath movePath { get; private set; }
        /// <summary>
        /// Whole shot's travel budget, stepsRemaining times stepSize at launch; each frame moves at
        /// most totalDistance minus distanceMoved, plus kRaycastFudge.
        /// </summary>
        public float totalDistance { get; set; }
        /// <summary>
        /// True from StartShootingProjectile until FinishShootingProjectile; QueueDestruction uses
        /// it to decide between deferring and destroying at once.
        /// </summary>
        public bool isBeingShot { get; private set; }
        public bool isAiming => aimData != null;
        /// <summary>
        /// Preview end point while aiming; otherwise the current position.
        /// </summary>
        public Vector2 aimTargetPos => isAiming ? aimData.end : (Vector2)transform.position;
        /// <summary>
        /// Extra scale on each frame's travel distance, applied on top of the speed and time
        /// factors in PrepForStepOfMovement.
        /// </summary>
        public float speedMultiplier { get; set; } = 1;
        public AoeData aoeData { get; set; }
        /// <summary>
        /// Distance a contact point is pushed out along the surface normal so the next cast does
        /// not start inside the collider; also slack added to the final frame's distance cap.
        /// </summary>
        public const float kRaycastFudge = 1f;
        
        // Callbacks
        public AsyncCallback<Projectile> onStartMove = new AsyncCallback<Projectile>();
        /// <summary>
        /// Awaited once per frame with the move path, after that frame's impacts have been
        /// processed.
        /// </summary>
        public AsyncCallback<MovePath> onUpdate = new AsyncCallback<MovePath>();
        /// <summary>
        /// Awaited once for every whole step crossed, with the new step count.
        /// </summary>
        public AsyncCallback<Projectile, int, MovePath> onTakeStep = new AsyncCallback<Projectile, int, MovePath>();
        /// <summary>
        /// Awaited after each step with the first damage-layer object ahead and the rounded number
        /// of steps to reach it.
        /// </summary>
        public AsyncCallback<Projectile, Entity, int> onPredictImpact = new AsyncCallback<Projectile, Entity, int>();
        /// <summary>
        /// Awaited for each impact record during end-of-frame processing, before the hit entities
        /// receive their own Impact call.
        /// </summary>
        public AsyncCallback<Projectile, ImpactRecord, MovePath> onImpact = new AsyncCallback<Projectile, ImpactRecord, MovePath>();
        public AsyncCallback<Projectile, MovePath> onGrindBegin = new AsyncCallback<Projectile, MovePath>();
        public AsyncCallback<Projectile, MovePath> onGrindEnd = new AsyncCallback<Projectile, MovePath>();
        /// <summary>
        /// Awaited on each step during which the projectile centre is still inside the collider of
        /// an entity it pierced.
        /// </summary>
        public AsyncCallback<Projectile, ImpactRecord, MovePath> onPierce = new AsyncCallback<Projectile, ImpactRecord, MovePath>();
        /// <summary>
        /// Last callback of a shot, after the end-of-move AoE and after the sorting layer has been
        /// restored.
        /// </summary>
        public AsyncCallback<Projectile, MovePath> onEndMove = new AsyncCallback<Projectile, MovePath>();

        // Aiming callbacks
        public AsyncCallback<AimData> onAim = new AsyncCallback<AimData>();
        /// <summary>
        /// Fired only when StopAiming actually clears existing aim data, so repeated StopAiming
        /// calls notify once.
        /// </summary>
        public AsyncCallback onStopAiming = new AsyncCallback();

        // AoE callbacks
        public AsyncCallback<Projectile, AreaOfEffect> onAoeSpawn = new AsyncCallback<Projectile, AreaOfEffect>();
        /// <summary>
        /// Relays entity lists from every AoE this projectile creates, both the constant one and
        /// flashed ones, because each of them is subscribed to OnAoeOverlap.
        /// </summary>
        public AsyncCallback<Projectile,List<Entity>> onAoeOverlap = new AsyncCallback<Projectile, List<Entity>>();

        // Data modders
        [Header("Behaviour")]
        public ShootModifications		shootModifications;

        // Gameplay values
        [Header("Gameplay")]
        public int startRadius = 50;

        // Visuals
        [Header("Visuals")]
        public bool rotateTransform = true;

        // Other properties
        public AimView aimViewPrefab;

        // Editor stuff
        [SortingLayer]
        public string defaultSortingLayer = "Avatar";

        // Private stuff
        private bool isDestructionQueued = false;
        /// <summary>
        /// Total distance covered during the current frame; stuck detection reads it once the
        /// frame's movement is done.
        /// </summary>
        private float distanceActuallyMovedThisStep = 0;
        /// <summary>
        /// Distance budget left for the current frame; the bounce, pierce and free-move paths each
        /// spend it and set it to zero.
        /// </summary>
        private float moveDistanceRemainingThisStep = 0;
        /// <summary>
        /// Impacts gathered during the current frame; ProcessImpacts handles them at the end of the
        /// frame, and PrepForStepOfMovement empties the list at the start of the next.
        /// </summary>
        private List<ImpactRecord> impacts = new List<ImpactRecord>();
        /// <summary>
        /// Direction the aim preview predicted after the first bounce; the first real bounce reuses
        /// it so the flight matches the preview.
        /// </summary>
        private Vector2? bounceDir = null;
        /// <summary>
        /// Entities overlapped by the most recent pierce cast; replaced on every pierce and cleared
        /// after unobstructed movement, so an entity counts as newly pierced only after the
        /// projectile has left it.
        /// </summary>
        private List<Entity> piercedEntities = new List<Entity>();
        /// <summary>
        /// Consecutive frames with almost no movement but with impacts; more than 10 in a row ends
        /// the shot.
        /// </summary>
        private int consecutiveFramesOfSuspiciousMovement = 0;
        /// <summary>
        /// Time scale for movement: starts at secondsPerSecond plus timeFactor and grows by
        /// secondsSpeedUp times deltaTime every frame, so a long flight speeds up over time.
        /// </summary>
        private float timePerSec = 1.0f;
        /// <summary>
        /// Unscaled time since launch, used as the timestamp for move-path positions.
        /// </summary>
        private float totalTime = 0;
        /// <summary>
        /// Steps still to travel; the shoot loop runs while it is positive, and Stop, stuck
        /// detection and the impact cap end the shot by setting it to zero.
        /// </summary>
        public int stepsRemaining { get; set; }
        /// <summary>
        /// Non-null while aiming; Shoot requires it and StopAiming clears it.
        /// </summary>
        private AimData aimData = null;
        /// <summary>
        /// For the avatar with the "StepKit_ArenaStop" relic, the preview drops the bounce on an
        /// Arena hit and an actual Arena impact stops movement.
        /// </summary>
        public bool disabledArenaBounce => isAvatar && gameState.runState.HasRelic("StepKit_ArenaStop");
        
        private float projectileSpeedMultiplier => GameManager.I.projectileSpeed;

        private Roguelike.Prototype.GameState gameState => Roguelike.Prototype.RoguelikeToolbox.I.gameState;

        /// <summary>
        /// Must run before Aim or Shoot, since both read radius and collision, which exist only
        /// from here on.
        /// </summary>
        private void Awake()
        {
            entity = GetComponent<Entity>();
            avatar = GetComponent<Player.Avatar>();
            radius = new Resources.Resource(startRadius,-1,false);
            collision = new CollisionValue();
            collision.AddModifier(BBToolbox.I.gameSettings.baseCollision);
        }
        private void OnDestroy()
        {
            Debug.Log($"Destroying projectile \"{GetName()}\"");
        }
        /// <summary>
        /// Adds this projectile to the static registry.
        /// </summary>
        private void OnEnable()
        {
            allProjectiles.Add(this);
        }
        /// <summary>
        /// Declared async void, so nothing awaits it; it removes the projectile from the registry
        /// and then tears down any aim preview, which may fire onStopAiming.
        /// </summary>
        private async void OnDisable()
        {
            Debug.Log($"Disabling projectile \"{GetName()}\"");
            allProjectiles.Remove(this);
            await StopAiming();
        }

        #region Aiming
        /// <summary>
        /// Builds or refreshes the aim data and preview for the given direction. Two parallel rays
        /// at the circle's edges find which side meets geometry first, and a short circle cast near
        /// that hit gives the contact point. From that contact it decides between grind, bounce and
        /// straight travel, then shows the view and awaits onAim. It can be called repeatedly; the
        /// same AimData object is reused until StopAiming.
        /// </summary>
        public async Task Aim(Vector2 direction,Player.Abilities.PlayerAbilityProjectile projectileData,Roguelike.Prototype.Abilities.Ability ability = null)
        {
            if(aimView == null)
            {
                aimView = Instantiate(aimViewPrefab);
            }

            // A distance, not a count: for example, 5 steps with a stepSize of 2 gives a reach of
            // 10.
            float steps = stepsRemaining * BBToolbox.I.gameSettings.stepSize;
            
            float angle = direction.GetAngle();
            angle += shootModifications.angleOffset;
            direction = VoHelp2D.GetVector(angle,1f);

            if(aimData == null)
            {
                aimData = new AimData()
                {
                    ability = ability
                };
            }

            aimData.start = transform.position;
            aimData.startDir = direction;

            Vector2 pos0 = transform.position;
            // Sideways vector of length radius, so the two rays below run along the left and right
            // edges of the circle's path.
            Vector2 offset = Vector2.Perpendicular(direction) * radius.amount;

            RaycastHit2D projectileRayBackup = new RaycastHit2D();

            RaycastHit2D pos0Test = Physics2D.Raycast(pos0 + offset,direction,steps,collision.layerMask);
            RaycastHit2D pos1Test = Physics2D.Raycast(pos0 - offset,direction,steps,collision.layerMask);

            // When only one edge ray hits, the missed ray reports distance 0, so neither
            // comparison holds and the full circle cast below is used; equal distances fall
            // through the same way. When the second edge is nearer, the offset is flipped so it
            // still points to the hitting edge.
            if(pos0Test && pos0Test.distance < pos1Test.distance)
                projectileRayBackup = pos0Test;
            else if(pos1Test && pos1Test.distance < pos0Test.distance)
            {
                offset *= -1;
                projectileRayBackup = pos1Test;
            }

            RaycastHit2D projectileRay = new RaycastHit2D();
            if(projectileRayBackup)
            {
                // Backs up 30% of the hit distance from the hit point, moved back to the centre
                // line, and sweeps the circle over that span; for a hit at 10 units the cast
                // starts 3 units short and covers 3 units.
                float buffer = projectileRayBackup.distance * 0.3f;
                projectileRay = Physics2D.CircleCast(projectileRayBackup.point - offset - direction * buffer,radius.amount,direction,buffer,collision.layerMask);
            }
            else
            {
                projectileRay = Raycast(direction,steps,collision.layerMask);
            }
            
            
            RaycastHit2D raycastHit = projectileRay;
            if(raycastHit)
            {
                Tile tile = raycastHit.collider.GetComponent<Tile>();

                // Surface tangent, made by rotating the normal a quarter turn and flipping it to
                // point along the direction of travel.
                Vector2 normal = new Vector2(-raycastHit.normal.y,raycastHit.normal.x);
                if(Vector2.Dot(direction,normal) < 0)
                    normal *= -1;
                // Grinds only on a grindable tile approached within 30 degrees of the tangent; the
                // path then continues along the surface, otherwise it reflects off the surface.
                aimData.doesGrind = tile && tile.data.isGrindable && Vector2.Angle(direction,normal) < 30f;
                if(aimData.doesGrind)
                    aimData.endDir = normal * direction.magnitude;
                else
                    aimData.endDir = GameManager.BounceAndSnapVectorOffOfSurface(direction,raycastHit.normal,false);
                aimData.doesBounce = projectileData.doesBounce;
                aimData.isFullMovement = !aimData.doesBounce;
                // End point is the circle's centre at contact, pushed off the surface.
                aimData.end = raycastHit.centroid + raycastHit.normal * kRaycastFudge;
                // Reach left after the first contact, e.g. a reach of 10 with contact 4 away
                // leaves 6.
                aimData.remainingDist = steps - (raycastHit.centroid - aimData.start).magnitude;

                if(this.disabledArenaBounce && raycastHit.collider.CompareTag("Arena"))
                {
                    aimData.doesBounce = false;
                }
            }
            else
            {
                // Nothing in reach, so the preview is a straight line over the full distance.
                aimData.doesBounce = false;
                aimData.isFullMovement = true;
                aimData.endDir = direction;
                aimData.end = aimData.start + direction * steps;
                aimData.remainingDist = 0;
            }


            // Reads the fight's avatar rather than this projectile, so a dazed avatar removes the
            // bounce from every projectile's preview.
            if(FightManager.I.avatar.isDazed)
                aimData.doesBounce = false;    

            aimData.radius = radius.amount;
            aimData.aoeData = aoeData;
            aimData.projectileData = projectileData;

            // The view is updated before listeners run, so onAim handlers see the preview already
            // shown.
            aimView.ShowAim(aimData,ability);
            await onAim.Invoke(aimData);
        }
        /// <summary>
        /// Tears down the preview object and the aim state; safe to repeat, since each part is
        /// checked before it is cleared.
        /// </summary>
        public async Task StopAiming()
        {
            if(aimView != null)
            {
                Destroy(aimView.gameObject);
                aimView = null;
            }
            
            if(aimData != null)
            {
                aimData = null;
                await InvokeOnStopAiming();
            }
        }
        /// <summary>
        /// Listeners may destroy the projectile, so the check after them aborts the caller.
        /// </summary>
        private async Task InvokeOnStopAiming()
        {
            await onStopAiming.Invoke();
            CheckIfProjectileHasBeenDestroyed("after aiming");
        }
        /// <summary>
        /// Snaps distanceMoved back to the last whole-step boundary before setting a new step
        /// count, e.g. stepsMoved 3 with stepSize 2 gives 6. totalDistance is left as it was set at
        /// launch, and the per-frame cap still uses it.
        /// </summary>
        public void ResetStepsRemaining(int newRemaining)
        {
            distanceMoved = stepsMoved * BBToolbox.I.gameSettings.stepSize;
            stepsRemaining = newRemaining;
        }
        #endregion

        #region Shooting
        /// <summary>
        /// Runs a whole shot and completes only when movement, end pauses, AoE and callbacks are
        /// done. The order matters: aim data is read before StopAiming clears it, and the per-frame
        /// loop runs until stepsRemaining reaches zero. Any ProjectileException thrown along the
        /// way ends the shot before FinishShootingProjectile, so isBeingShot stays true and queued
        /// destruction does not happen.
        /// </summary>
        public async Task Shoot(Entity shooter,ProjectileBehaviour behavior,float timeFactor = 1,Roguelike.Prototype.Abilities.Ability ability = null)
        {
            // Ensure necessary data is loaded so we can function

            CheckForMissingAimData();

            // An aim with no movement ends the shot here, before isBeingShot is ever set.
            if(await CheckForNoMovement())
                return;

            CheckForMissingProjectileData();

            if(behavior == null)
                behavior = GameManager.I.defaultProjectile;

            // Must come before StopAiming because it reads aimData to capture the bounce
            // direction.
            StartShootingProjectile(shooter);
            
            // Copied now because StopAiming below sets aimData to null.
            Vector2 startDir = aimData.startDir;
            bool moveToAboveLayer = aimData.projectileData.moveToAboveLayer;

            await StopAiming();

            await PauseBeforeShooting();

            InitializeMovementVariables(behavior,startDir);
            
            AreaOfEffect constantAoe = await InitializeAreaOfEffect();
            if(rotateTransform)
                transform.right = this.moveDir;

            // Emptied so entities pierced on an earlier shot are treated as new hits.
            piercedEntities.Clear();

            await InvokeStartMove();

            AdjustSortingLayerBeforeMovement(moveToAboveLayer);

            // With the default timeFactor of 1 and secondsPerSecond of 1, movement starts at twice
            // normal time.
            this.timePerSec = BBToolbox.I.gameSettings.secondsPerSecond + timeFactor;

            // Move forward a number of steps
            while(stepsRemaining > 0)
            {
                CheckIfProjectileHasBeenDestroyed("while advancing forward another step");

                // Advance this step (divide the movement into smaller parts as a failsafe)
                PrepForStepOfMovement(behavior);

                // Each branch below sets the frame's budget to zero, so in practice the body runs
                // once per frame; the counter still bounds it at 25 passes.
                int moveAttemptsLeft = 25;

                while(moveDistanceRemainingThisStep > 0 && moveAttemptsLeft-- > 0)
                {
                    Vector3	startPosition = transform.position;
                    Vector2	startDirection = this.moveDir;

                    // If we're bouncing, change direction and finish remaining movement after doing so
                    bool bounced = await PerformBounceCheck();
                    // Check for piercing impacts
                    bool pierced = !bounced && await PerformPierceCheck();

                    if(!bounced && !pierced)
                    {
                        UseUpRemainingMovement();
                    }

                    // Handle the grinding detection mess
                    await CheckForEndOfGrind();
                    
                    // Update the record of this projectile's movement
                    movePath.AddPosition(transform.position,totalTime);

                    // Turns this pass's displacement into whole steps and fires the per-step
                    // callbacks.
                    await PerformMovement(startPosition,startDirection,ability);
                }

                // Check for tunneling
                ChecKForSuspiciousMovement();

                // Update area-of-effect if we've got any constant ones
                if(constantAoe != null)
                    await constantAoe.UpdateOverlap();

                // Impacts are applied only after the frame's movement, so entity reactions and
                // speed changes take effect from the next frame on.
                await ProcessImpacts(behavior);
                
                await InvokeOnUpdate();

                // Wait for the next frame
                await PauseAfterStepOfMovement();

                // Actively prevent infinite movement paths
                int maxImpacts = MAX_IMPACT_COUNT;
                // Counts every recorded impact, pierces included, not just bounces.
                if(movePath != null && movePath.impacts != null && movePath.impacts.Count > maxImpacts)
                {
                    stepsRemaining = 0;
                    Debug.Log($"Ending projectile movement early due to reaching max impact count of {maxImpacts}");
                    break;
                }
            }

            CheckIfProjectileHasBeenDestroyed("after finishing movement");
            // Movement has ended; the rest closes out the path, fires end-of-move effects and
            // clears the shooting state.
            await CompleteMovement(behavior,constantAoe);

            await TriggerAoEAtEndOfMovement();

            AdjustSortingLayerAfterMovement(moveToAboveLayer);

            await InvokeEndMove();

            FinishShootingProjectile();
        }

        /// <summary>
        /// Falls back to "???" if reading the name or instance ID throws, which can happen once the
        /// object has been destroyed.
        /// </summary>
        private string GetName()
        {
            try
            {
                return $"{name} {gameObject.GetInstanceID()}";
            }
            catch
            {
                return "???";
            }
        }

        private void CheckForMissingAimData()
        {
            if(aimData == null)
            {
                throw new ProjectileException($"Trying to shoot projectile \"{GetName()}\" without aiming first");
            }
        }

        private void CheckForMissingProjectileData()
        {
            if(aimData.projectileData == null)
            {
                throw new ProjectileException($"Aim data is missing projectile data for projectile \"{GetName()}\"");
            }
        }

        /// <summary>
        /// When the aim data says there is no movement, it removes the preview, flashes a
        /// start-of-move AoE if one is configured, and returns true so Shoot exits.
        /// </summary>
        private async Task<bool> CheckForNoMovement()
        {
            // Special case: projectile with no movement -> just show AoE
            if(aimData != null && !aimData.hasMovement)
            {
                Vector2 aoeDir = aimData.startDir;
                await StopAiming();

                if(aoeData != null && aoeData.behavior == AoeBehavior.StartOfMove)
                    await FlashAoe(transform.position,aoeDir);

                Debug.Log($"Done shooting projectile \"{GetName()}\" early since it has no movement");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts the shot: a bounce direction is stored only when the aim predicted a bounce, and
        /// it is used for the first bounce alone.
        /// </summary>
        private void StartShootingProjectile(Entity shooter)
        {
            Debug.Log($"Shooting projectile \"{GetName()}\"");
            isBeingShot = true;
            totalTime = 0;
            this.shooter = shooter;
            bounceDir = aimData.doesBounce ? (Vector2?)aimData.endDir : null;
        }

        private async Task PauseBeforeShooting()
        {
            // A null shootModifications counts as no delay.
            await Await.Seconds(shootModifications?.delay ?? 0);
            CheckIfProjectileHasBeenDestroyed("after pausing for a brief movement before actually beginning to travel");
        }

        /// <summary>
        /// Resets per-shot state and seeds the move path with the start position at time 0;
        /// totalDistance is fixed from the steps remaining at this moment.
        /// </summary>
        private void InitializeMovementVariables(ProjectileBehaviour behavior,Vector2 startDir)
        {
            totalDistance = stepsRemaining * BBToolbox.I.gameSettings.stepSize;
            stepsMoved = 0;
            distanceMoved = 0;
            movePath = new MovePath(transform.position,startDir);
            movePath.AddPosition(transform.position,totalTime);
            movePerSecond = behavior.startSpeed;
            moveDir = startDir;
            consecutiveFramesOfSuspiciousMovement = 0;
        }

        /// <summary>
        /// A constant AoE is made a child of the projectile so it follows the flight and is
        /// returned for per-frame overlap updates; a start-of-move AoE flashes once here and null
        /// is returned.
        /// </summary>
        private async Task<AreaOfEffect> InitializeAreaOfEffect()
        {
            if(aoeData != null)
            {
                if(aoeData.behavior == AoeBehavior.Constant)
                {
                    AreaOfEffect constantAoe = Instantiate(aoeData.prefab);
                    constantAoe.transform.position = transform.position;
                    constantAoe.transform.up = this.moveDir;
                    constantAoe.transform.localScale = Vector3.one * aoeData.scale;
                    // SetParent comes after the world position, rotation and scale are assigned.
                    constantAoe.transform.SetParent(this.transform);
                    constantAoe.onAddEntities += OnAoeOverlap;
                    constantAoe.isConstant = true;

                    constantAoe.ShowAsConstant();

                    return constantAoe;
                }
                else if(aoeData.behavior == AoeBehavior.StartOfMove)
                {
                    await FlashAoe(transform.position,moveDir);
                    CheckIfProjectileHasBeenDestroyed("after initializing area of effect");
                }
            }

            return null;
        }

        private async Task InvokeStartMove()
        {
            await onStartMove.Invoke(this);
            CheckIfProjectileHasBeenDestroyed("after invoking onStartMove");
        }

        private void AdjustSortingLayerBeforeMovement(bool moveToAboveLayer)
        {
            if(moveToAboveLayer)
                gameObject.SetSortingLayer("Above");
        }

        /// <summary>
        /// Works out the frame's travel budget. Example: deltaTime 0.02, timePerSec 2 and
        /// projectileSpeed 1 give a scaled time of 0.04, so a speed of 100 allows 4 units. With 2
        /// units of the total left, the cap of 2 + 1 fudge limits the frame to 3.
        /// </summary>
        private void PrepForStepOfMovement(ProjectileBehaviour behavior)
        {
            timePerSec += BBToolbox.I.gameSettings.secondsSpeedUp * World.deltaTime;
            float deltaTime = World.deltaTime * timePerSec * projectileSpeedMultiplier;
            
            // Accelerate if it's specified
            movePerSecond += behavior.accelSpeed * deltaTime;
            // Unscaled, unlike the movement above.
            totalTime += World.deltaTime;

            if(this.rotateTransform)
                transform.right = this.moveDir;

            float remainingDistance = totalDistance - distanceMoved;
            moveDistanceRemainingThisStep = Mathf.Min(movePerSecond * deltaTime * speedMultiplier,remainingDistance + kRaycastFudge);
            distanceActuallyMovedThisStep = 0;

            // Clear out this step's impacts
            impacts.Clear();
        }

        /// <summary>
        /// Sweeps the circle across this frame's budget on the collision mask; any hit counts as a
        /// bounce. The projectile moves to the contact point, turns and discards the rest of the
        /// frame's budget, then records one impact for the object hit.
        /// </summary>
        private async Task<bool> PerformBounceCheck()
        {
            RaycastHit2D ray = Raycast(moveDir,moveDistanceRemainingThisStep,collision.layerMask);
            if(ray)
            {
                Entity targetEntity = ray.collider.GetComponent<Entity>();
                Tile tile = ray.collider.GetComponent<Tile>();

                // Check on our remaining stuff
                float distanceMoved = (ray.centroid - (Vector2)transform.position).magnitude;
                Vector2 normal = new Vector2(-ray.normal.y,ray.normal.x);
                if(Vector2.Dot(moveDir,normal) < 0)
                    normal *= -1;

                Vector2 preBounceDir = moveDir;
                float diffFromNormal = Vector2.Angle(moveDir,normal);

                // Update for the distance traveled before the bounce
                distanceActuallyMovedThisStep += distanceMoved;
                moveDistanceRemainingThisStep = 0;
                // Only the first bounce of the path uses the direction from the aim preview, and
                // only when it differs from the current direction; later bounces reflect and snap
                // off the surface.
                if(this.movePath.bounceCount == 0 && bounceDir.HasValue && bounceDir.Value != preBounceDir)
                    this.moveDir = bounceDir.Value;
                else
                    this.moveDir = GameManager.BounceAndSnapVectorOffOfSurface(this.moveDir,ray.normal,true);

                // Update the actual position
                transform.position = ray.centroid + ray.normal * kRaycastFudge;

                // Update the move path
                ImpactRecord impact = new ImpactRecord(
                    projectile:         this,
                    pos:                transform.position,
                    preImpactDir:       preBounceDir,
                    postImpactDir:      moveDir,
                    normalDir:          ray.normal,
                    numObjectsHit:      1,
                    isPierce:           false,
                    isGrind:            false,
                    isAreaOfEffect:     false
                );
                // Arena hits are flagged so ProcessImpact can stop movement when arena bounces are
                // disabled.
                impact.didHitArena = ray.collider.CompareTag("Arena");
                impact.AddEntity(targetEntity);
                impacts.Add(impact);

                // let our movement system know we bounced
                return true;
            }

            return false;
        }

        /// <summary>
        /// When the damage mask lies ahead, it collects up to 16 overlaps along the path and moves
        /// through them over the full budget. Entities linked to the previous pierce set are left
        /// out of the impact, so an entity stays hit once while the projectile remains inside it.
        /// The impact is recorded only if it has new entities, but a pierce always returns true.
        /// </summary>
        private async Task<bool> PerformPierceCheck()
        {
            bool foundPierce = Raycast(moveDir,moveDistanceRemainingThisStep,BBToolbox.I.gameSettings.damageCollisionMask);
            if(foundPierce)
            {
                // Detect piercable impacts via CircleCastAll
                RaycastHit2D[] hits = new RaycastHit2D[16];
                ContactFilter2D filter = new ContactFilter2D();
                filter.SetLayerMask(BBToolbox.I.gameSettings.damageCollisionMask);
                List<Entity> hitEntities = new List<Entity>();

                bool hitArena = false;

                int hitCount = Physics2D.CircleCast(transform.position,radius.amount,moveDir,filter,hits,moveDistanceRemainingThisStep);
                // The i < 16 guard matches the buffer size, so hits beyond 16 are ignored.
                for(int i=0 ; i<hitCount && i < 16 ; i++)
                {
                    Entity entity = hits[i].collider.GetComponent<Entity>();
                    if(entity != null && !hitEntities.Contains(entity))
                        hitEntities.Add(entity);
                    
                    if(hits[i].collider.CompareTag("Arena"))
                        hitArena = true;
                }

                // Update distance-traveled variables
                this.transform.position += (Vector3)moveDir * moveDistanceRemainingThisStep;
                distanceActuallyMovedThisStep += moveDistanceRemainingThisStep;
                moveDistanceRemainingThisStep = 0;

                // Create a pierce impact
                ImpactRecord impact = new ImpactRecord(
                    projectile:         this,
                    pos:                transform.position,
                    preImpactDir:       moveDir,
                    postImpactDir:      moveDir,
                    normalDir:          -moveDir,
                    numObjectsHit:      hitCount,
                    isPierce:           true,
                    isGrind:            false,
                    isAreaOfEffect:     false
                );
                impact.didHitArena = hitArena;

                List<Entity> newPiercedEntities = new List<Entity>();
                foreach(Entity entity in hitEntities)
                {
                    newPiercedEntities.Add(entity);

                    // Check each hit entity to see if this pierce detects a new entity or if it's an ".isPiercable" collider of one of the entities pierced so far
                    bool wasAlreadyPierced = false;
                    foreach(Entity old in piercedEntities)
                    {
                        if(Entity.IsLinked(old,entity))
                        {
                            wasAlreadyPierced = true;
                            break;
                        }
                    }

                    if(!wasAlreadyPierced)
                    {
                        impact.AddEntity(entity);
                    }
                }

                // Replaced by every entity from this cast, including already-pierced ones, so the
                // link check stays continuous while the projectile is inside.
                piercedEntities = newPiercedEntities;

                if(impact.hitEntities.Count > 0)
                    impacts.Add(impact);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Nothing was hit, so the whole remaining budget is travelled in a straight line.
        /// </summary>
        private void UseUpRemainingMovement()
        {
            // If we don't hit anything, just finish moving
            this.transform.position += (Vector3)moveDir * moveDistanceRemainingThisStep;
            distanceActuallyMovedThisStep += moveDistanceRemainingThisStep;
            moveDistanceRemainingThisStep = 0;

            // Leaving all pierced colliders resets the set, so re-entering the same entity later
            // counts as a new pierce.
            if(piercedEntities.Count > 0)
                piercedEntities.Clear();
        }

        private async Task CheckForEndOfGrind()
        {
        }
        private async Task InvokeGrindEnd()
        {
            await this.onGrindEnd.Invoke(this,movePath);
        }

        /// <summary>
        /// Splits this pass's displacement at each step boundary it crosses. Example: stepSize 2,
        /// distanceMoved 3, stepsMoved 1, displacement 4. The first step gives stepDist 1 and t
        /// 0.25; the second gives stepDist 2 and t 0.75; 8 is not below 7, so the loop stops and
        /// distanceMoved ends at 7. During each step the position and direction are temporarily set
        /// to that boundary, so callbacks see where and which way the step happened.
        /// </summary>
        private async Task PerformMovement(Vector3 startPosition,Vector2 startDirection,Roguelike.Prototype.Abilities.Ability ability)
        {
            // Record our final position
            Vector3 endPosition = transform.position;
            Vector2 endDirection = moveDir;
            float distanceMovedThisPartialStep = (endPosition - startPosition).magnitude;
            float moveDistanceLeftToProcess = distanceMovedThisPartialStep;

            // Record step-by-step movement as long as we've moved enough to count a step
            while(((stepsMoved + 1) * BBToolbox.I.gameSettings.stepSize) < distanceMoved + moveDistanceLeftToProcess)
            {
                // Update step-by-step variables
                stepsMoved++;
                stepsRemaining--;
                float stepDist = stepsMoved * BBToolbox.I.gameSettings.stepSize - distanceMoved;
                this.distanceMoved += stepDist;
                moveDistanceLeftToProcess -= stepDist;

                // Move step by step
                this.transform.position = Vector3.Lerp(startPosition,endPosition,1 - moveDistanceLeftToProcess/distanceMovedThisPartialStep);
                this.moveDir = startDirection;

                if(aoeData != null && aoeData.behavior == AoeBehavior.StepInterval)
                {
                    // Without an ability the interval is 0 and no interval AoE is flashed.
                    int interval = ability == null ? 0 : aoeData.stepInterval.currentValue;
                    if(interval > 0 && stepsMoved % interval == 0)
                    {
                        await FlashAoe(transform.position,moveDir);
                        CheckIfProjectileHasBeenDestroyed("after flashing AoE that occurs after a certain number of steps");
                    }
                }

                // Notify about pierced entities we're still overlapping
                foreach(Entity piercedEntity in piercedEntities)
                {
                    await HandlePiercedEntity(piercedEntity);
                }

                // Provide step-by-step movement callback
                await onTakeStep.Invoke(this,stepsMoved,movePath);
                CheckIfProjectileHasBeenDestroyed("after invoking onTakeStep");

                // Predict the next impact ahead of us
                RaycastHit2D predictRay = Raycast(moveDir,10000f,BBToolbox.I.gameSettings.damageCollisionMask);
                if(predictRay)
                {
                    Entity predictedEntity = predictRay.collider.GetComponent<Entity>();
                    int stepsToImpact = Mathf.RoundToInt(((Vector2)transform.position - predictRay.centroid).magnitude / BBToolbox.I.gameSettings.stepSize);
                    await onPredictImpact?.Invoke(this,predictedEntity,stepsToImpact);
                    CheckIfProjectileHasBeenDestroyed("after invoking onPredictImpact");
                }
            }

            // Finalize movement
            this.distanceMoved += moveDistanceLeftToProcess;
            transform.position = endPosition;
            this.moveDir = endDirection;
        }

        /// <summary>
        /// Fires onPierce only while the projectile centre is inside the entity's collider. It
        /// copies the latest pierce impact that hit this entity, moved to the current position and
        /// with the same hit entities.
        /// </summary>
        private async Task HandlePiercedEntity(Entity piercedEntity)
        {
            Collider2D collider;
            if(piercedEntity.TryGetComponent(out collider) && collider.OverlapPoint(transform.position))
            {
                // Find the appropriate impact to use
                ImpactRecord pierceImpact = null;
                for(int i=movePath.impacts.Count-1; i>=0 ; i--)
                {
                    ImpactRecord impact = movePath.impacts[i];
                    if(impact.isPierce && impact.hitEntities.Contains(piercedEntity))
                    {
                        pierceImpact = new ImpactRecord(impact.projectile,this.transform.position,impact.preImpactDir,impact.postImpactDir,impact.normalDir,impact.numObjectsHit,impact.isPierce,impact.isGrind,impact.isAreaOfEffect);
                        pierceImpact.hitEntities.AddRange(impact.hitEntities);
                        break;
                    }
                }

                // Only fire onPierce if we found an impact
                if(pierceImpact != null)
                {
                    // Send the callback to the side
                    await InvokeOnPierce(pierceImpact);
                    CheckIfProjectileHasBeenDestroyed("after invoking onPierce");
                }
            }
        }
        private async Task InvokeOnPierce(ImpactRecord pierceImpact)
        {
            await this.onPierce.Invoke(this,pierceImpact,movePath);
        }

        /// <summary>
        /// Counts frames that barely move but still record impacts. After more than 10 in a row,
        /// the 11th such frame ends the shot.
        /// </summary>
        private void ChecKForSuspiciousMovement()
        {
            if(distanceActuallyMovedThisStep < 0.01f && impacts.Count > 0)
            {
                // Prevent extremely long loops from happening due to weird collider configurations pushing us around oddly/"friction"
                consecutiveFramesOfSuspiciousMovement += 1;
            }
            else
            {
                consecutiveFramesOfSuspiciousMovement = 0;
            }

            if(consecutiveFramesOfSuspiciousMovement > 10)
            {
                Debug.LogWarning($"Ending the movement of projectile {GetName()} early because it seems to be stuck");
                this.stepsRemaining = 0;
            }
        }

        /// <summary>
        /// Impacts are applied in the order they were recorded this frame.
        /// </summary>
        private async Task ProcessImpacts(ProjectileBehaviour behavior)
        {
            foreach(ImpactRecord impact in impacts)
                await ProcessImpact(behavior,impact);
        }
        /// <summary>
        /// Order per impact: record it, flash an AoE if configured, await onImpact, hit each
        /// entity, adjust speed, then apply the arena stop.
        /// </summary>
        private async Task ProcessImpact(ProjectileBehaviour behavior,ImpactRecord impact)
        {
            // Add this impact to the move path
            movePath.AddImpact(impact);

            // Flash area-of-effect if applicable
            if(aoeData != null)
            {
                // Count is 1 just after adding, so only the path's first impact qualifies, and a
                // pierce counts as that first impact too.
                bool firstImpact = aoeData.behavior == AoeBehavior.FirstBounce && movePath.impacts.Count == 1;
                if(aoeData.behavior == AoeBehavior.EveryBounce || firstImpact)
                {
                    await FlashAoe(impact);
                    CheckIfProjectileHasBeenDestroyed("after flashing AoE due to impact");
                }
            }

            // Provide impact callback
            await onImpact.Invoke(this,impact,movePath);
            CheckIfProjectileHasBeenDestroyed("after invoking onImpact");

            // Affect objects
            foreach(Entity hitEntity in impact.hitEntities)
            {
                await hitEntity.Impact(impact);
                CheckIfProjectileHasBeenDestroyed("after impacting a hit entity");
            }

            // Modify speed on bounces and grinds if it's specified to do so
            if(impact.isBounce || impact.isGrind)
            {
                // Example: speed 100 with Multiply 0.8 becomes 80; with Add 10 it becomes 110;
                // with Set 50 it becomes 50.
                switch(behavior.bounceMod)
                {
                    case ProjectileBehaviour.BounceMod.Add:
                        movePerSecond += behavior.bounceModAmount;
                        break;
                    case ProjectileBehaviour.BounceMod.Multiply:
                        movePerSecond *= behavior.bounceModAmount;
                        break;
                    case ProjectileBehaviour.BounceMod.Set:
                        movePerSecond = behavior.bounceModAmount;
                        break;
                }
            }

            if(this.disabledArenaBounce && impact.didHitArena)
            {
                // Stop only zeroes the step count, so the rest of this frame's processing and
                // callbacks still run before the loop ends.
                this.Stop();
            }
        }

        private async Task InvokeOnUpdate()
        {
            await this.onUpdate.Invoke(movePath);
            CheckIfProjectileHasBeenDestroyed("after invoking onUpdate");
        }

        private async Task PauseAfterStepOfMovement()
        {
            await Await.NextUpdate();
            CheckIfProjectileHasBeenDestroyed("after waiting a frame");
        }

        /// <summary>
        /// Removes the constant AoE before the path is completed and before the post-move pause.
        /// </summary>
        private async Task CompleteMovement(ProjectileBehaviour behavior,AreaOfEffect constantAoe)
        {
            // Delete the constant area-of-effect if we have one
            if(constantAoe != null)
                Destroy(constantAoe.gameObject);

            // End the movement path
            movePath.Complete(this.transform.position,this.moveDir);

            // Add pause post-movement
            await Await.Seconds(behavior.postMovePause);
            CheckIfProjectileHasBeenDestroyed("after pausing for a brief moment after finishing movement");
        }

        private async Task TriggerAoEAtEndOfMovement()
        {
            if(aoeData != null && aoeData.behavior == AoeBehavior.EndOfMove)
            {
                // Calculate direction
                Vector2 aoeDir = moveDir;
                // Direction of the last recorded segment, falling back to the current direction
                // when there are fewer than two points.
                if(movePath.history.Count >= 2)
                {
                    int dirCount = movePath.history.Count;
                    aoeDir = (movePath.history[dirCount-1].position - movePath.history[dirCount-2].position).normalized;
                }

                // Create area-of-effect
                await FlashAoe(transform.position,aoeDir);
                CheckIfProjectileHasBeenDestroyed("after flashing AoE at end of movement");
            }
        }

        /// <summary>
        /// Reverses the switch to the "Above" layer by setting the "Avatar" layer.
        /// </summary>
        private void AdjustSortingLayerAfterMovement(bool moveToAboveLayer)
        {
            if(moveToAboveLayer)
                gameObject.SetSortingLayer("Avatar");
        }

        private async Task InvokeEndMove()
        {
            await onEndMove.Invoke(this,movePath);
            CheckIfProjectileHasBeenDestroyed("after invoking onEndMove");
        }

        /// <summary>
        /// Clears the shooting flag and carries out any destruction requested during the flight.
        /// </summary>
        private void FinishShootingProjectile()
        {
            Debug.Log($"Done shooting projectile \"{GetName()}\"");
            isBeingShot = false;

            if(isDestructionQueued)
            {
                Debug.Log($"Destroying projectile \"{GetName()}\" now that it's finished being shot (and was queued for destruction)");
                Destroy(gameObject);
            }
        }
        #endregion

        #region Public misc functions
        /// <summary>
        /// Unity's null check catches an already destroyed object. During a shot, destruction is
        /// deferred and optionally combined with zeroing the step count; otherwise the object is
        /// destroyed right away.
        /// </summary>
        public void QueueDestruction(bool terminateMovement = false)
        {
            if(this == null)
                return;

            if(isBeingShot)
            {
                Debug.Log($"Queuing projectile \"{GetName()}\" for destruction");
                isDestructionQueued = true;
                if(terminateMovement)
                {
                    Stop();
                }
            }
            else
            {
                Debug.Log($"Destroying projectile \"{GetName()}\" immediately since it isn't being shot");
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Uses the impact's position and its direction before the impact.
        /// </summary>
        public async Task FlashAoe(ImpactRecord impact)
        {
            await FlashAoe(impact.pos,impact.preImpactDir,impact);
        }
        /// <summary>
        /// Uses the given prefab with this projectile's AoE scale, or scale 1 when none is
        /// configured.
        /// </summary>
        public async Task FlashAoe(AreaOfEffect prefab,ImpactRecord impact)
        {
            await FlashAoe(prefab,impact.pos,impact.preImpactDir,aoeData?.scale ?? 1f,impact);
        }
        /// <summary>
        /// Does nothing unless an AoE with a prefab is configured.
        /// </summary>
        public async Task FlashAoe(Vector3 position,Vector3 direction,ImpactRecord impact = null)
        {
            if(aoeData == null || aoeData.prefab == null)
                return;

            await FlashAoe(aoeData.prefab,position,direction,aoeData.scale,impact);
        }
        /// <summary>
        /// Creates and places the AoE, lets onAoeSpawn listeners change it, subscribes it to the
        /// overlap relay and then awaits its flash, so the caller resumes only after the AoE is
        /// gone.
        /// </summary>
        public async Task FlashAoe(AreaOfEffect prefab,Vector3 position,Vector3 direction,float scale,ImpactRecord impact = null)
        {
            // Create the area-of-effect
            AreaOfEffect aoe = Instantiate(prefab);
            aoe.impact = impact;
            aoe.transform.position = position;
            aoe.transform.up = direction;
            aoe.transform.localScale = Vector3.one * scale;
            await onAoeSpawn?.Invoke(this,aoe);

            aoe.onAddEntities += OnAoeOverlap;
            await aoe.FlashAndDie();
        }
        private async Task OnAoeOverlap(List<Entity> aoeOverlaps)
        {
            // Invoke regular callback
            await onAoeOverlap?.Invoke(this,aoeOverlaps);
        }

        /// <summary>
        /// Zeroes the step count so the shoot loop ends after the current frame; the end-of-shot
        /// work still runs.
        /// </summary>
        public void Stop()
        {
            stepsRemaining = 0;
        }
        #endregion

        #region Utilities

        private RaycastHit2D Raycast(Vector2 vector,LayerMask collisionMask)
        {
            return Raycast(vector.normalized,vector.magnitude,collisionMask);
        }

        /// <summary>
        /// Despite the name, sweeps a circle of the current radius from the current position.
        /// </summary>
        private RaycastHit2D Raycast(Vector2 direction,float distance,LayerMask collisionMask)
        {
            var origin2D = transform.position;
            return Physics2D.CircleCast(origin2D,radius.amount,direction,distance,collisionMask);
        }

        /// <summary>
        /// Draws startRadius, not the live radius amount.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position,startRadius);
        }

        /// <summary>
        /// A destroyed component compares equal to null through Unity's overloaded equality;
        /// throwing here ends the awaiting chain instead of letting it touch the dead object.
        /// </summary>
        private void CheckIfProjectileHasBeenDestroyed(string message)
        {
            if(this == null)
                throw new ProjectileException($"Projectile {GetName()} has been destroyed {message}");
        }
        #endregion
    }
}
