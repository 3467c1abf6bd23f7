/*
 * Chooses the octopus attack each turn from the avatar's position, which tentacles survive, and a
 * flag that alternates side turns with top turns. It also decides whether the attack is mirrored
 * horizontally or vertically. SetupTurn compares that wanted mirroring with the state stored in
 * the flip constraint, tells the tile transitioner which axes change, stores the new state and
 * fires the plan as an animator trigger.
 */
using System.Threading.Tasks;
using BeastBreaker.Animation;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using Galnefen;

namespace BeastBreaker.Beasts.Brains
{
    public class OctopusBrain : BeastBrain
    {
        private bool sideTurn;
        private bool doFlipH;
        private bool doFlipV;
        
        [RequireReference]
        public TileData tentacleL1;
        [RequireReference]
        public TileData tentacleL2;
        [RequireReference]
        public TileData tentacleL3;
        
        [RequireReference]
        public TileData tentacleR1;
        [RequireReference]
        public TileData tentacleR2;
        [RequireReference]
        public TileData tentacleR3;

        [RequireReference]
        public FlipConstraint flipConstraint;

        public override async Task PlanTurn()
        {
            // Toggled on every plan, center turns included, so turns alternate between side and
            // top attacks; it starts false, so the first turn counts as a side turn. The flip
            // flags are cleared so each plan sets them from scratch.
            sideTurn = !sideTurn;
            doFlipH = false;
            doFlipV = false;
            // The center attack overrides the alternation and needs tentacles L3 and R3 both
            // alive.
            if (IsAvatarInArea(ArenaArea.CenterOfArena) && IsBeastPartAlive(tentacleL3) && IsBeastPartAlive(tentacleR3))
                plan = "AttackCenter";
            else if (sideTurn)
            {
                if (IsAvatarInArea(ArenaArea.WestQuadrant))
                {
                    // On the west side the left tentacles are preferred, and falling back to the
                    // right ones mirrors the attack horizontally. The backup attack is also
                    // mirrored horizontally, and vertically as well when the avatar is north.
                    if (IsBeastPartAlive(tentacleL1) || IsBeastPartAlive(tentacleL2))
                        plan = "AttackLeft";
                    else if (IsBeastPartAlive(tentacleR1) || IsBeastPartAlive(tentacleR2))
                    {
                        plan = "AttackRight";
                        doFlipH = true;
                    }
                    else
                    {
                        plan = "AttackBackup";
                        doFlipH = true;
                        if (IsAvatarInArea(ArenaArea.NorthQuadrant))
                            doFlipV = true;
                    }
                }
                else
                {
                    // Mirror of the west branch: right tentacles first, then left ones flipped
                    // horizontally, then a backup that flips only vertically, for a northern
                    // avatar.
                    if (IsBeastPartAlive(tentacleR1) || IsBeastPartAlive(tentacleR2))
                        plan = "AttackRight";
                    else if (IsBeastPartAlive(tentacleL1) || IsBeastPartAlive(tentacleL2))
                    {
                        plan = "AttackLeft";
                        doFlipH = true;
                    }
                    else
                    {
                        plan = "AttackBackup";
                        if (IsAvatarInArea(ArenaArea.NorthQuadrant))
                            doFlipV = true;
                    }
                }
            }
            else
            {
                if (IsBeastPartAlive(tentacleL1) && IsBeastPartAlive(tentacleR1))
                {
                    plan = "AttackTop";
                    if (IsAvatarInArea(ArenaArea.SouthQuadrant))
                        doFlipV = true;
                }
                else
                {
                    plan = "AttackBackup";
                    if (IsAvatarInArea(ArenaArea.WestQuadrant))
                        doFlipH = true;
                    if (IsAvatarInArea(ArenaArea.NorthQuadrant))
                        doFlipV = true;
                }
            }
        }

        public override async Task SetupTurn()
        {
            // Each transitioner flag is true when the wanted flip differs from the stored one, an
            // exclusive or. For example, stored horizontal true and doFlipH false gives
            // flipHorizontal true. This must be read before the stored state is overwritten below.
            beast.tileTransitioner.flipHorizontal = !(doFlipH == flipConstraint.data.flipHorizontally);
            beast.tileTransitioner.flipVertical = !(doFlipV == flipConstraint.data.flipVertically);
            
            flipConstraint.data.flipHorizontally = doFlipH;
            flipConstraint.data.flipVertically = doFlipV;
            
            beast.animator.SetTrigger(plan);
        }

        public override async Task ResolveTurn()
        {
        }

        protected override void OnGainCondition(BeastCondition condition)
        {
        }

        public override void Unflip()
        {
            flipConstraint.data.flipHorizontally = false;
            flipConstraint.data.flipVertically = false;
        }
    }
}
