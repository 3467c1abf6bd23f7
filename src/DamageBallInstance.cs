/*
 * Controls a damage ball tied to a line-shaped warning zone. SetMoveDistance turns a step count
 * into a distance and sets it as the warning line's length, then refreshes the shape. Each time
 * the ball is enabled it starts hidden with its collider off. ResolveMovement shows it and starts
 * a movement coroutine. EvaluateAllOverlappingEntities rebuilds the overlap list from the warning
 * zone's candidate entities and calls OnEntityOverlap only for entities newly inside the circle.
 */
using System.Collections;
using System.Collections.Generic;
using BeastBreaker.Beasts;
using UnityEngine;
using Galnefen;

namespace BeastBreaker
{
    // script to control an ingame damage ball instance
    public class DamageBallInstance : MonoBehaviour
    {
        public BeastAttack warningZone;
        public CircleCollider2D circleCollider;

        public GameObject graphicObject;

        [Header("Tweaks")]
        public int maxSteps = 100;

        float maxMoveDistance => maxSteps * BBToolbox.I.gameSettings.stepSize;
        float moveDistance;

        public Entity entity { get; private set; }
        public List<Entity> overlappingEntities { get; private set; }

        void Awake()
        {
            entity = GetComponent<Entity>();
            overlappingEntities = new List<Entity>();
        }

        void OnEnable()
        {
            DisableBall();
        }

        void OnDisable()
        {
            overlappingEntities.Clear();
        }

        void EvaluateAllOverlappingEntities()
        {
            List<Entity> np = new List<Entity>();

            foreach (Entity e in warningZone.GetAllPossibleEntities())
            {
                // Only each entity's position point is tested, against the collider's radius
                // around this object's position.
                if (VoHelp2D.IsPointInCircle(e.transform.position, transform.position, circleCollider.radius))
                {
                    if (!overlappingEntities.Contains(e))
                    {
                        OnEntityOverlap(e);
                    }

                    np.Add(e);
                }
            }

            overlappingEntities = np;
        }

        public void SetMoveDistance(int steps)
        {
            // For example, 4 steps with a step size of 0.5 give a line length of 2.
            moveDistance = steps * BBToolbox.I.gameSettings.stepSize;

            warningZone.GetComponent<BeastBreaker.Beasts.Tiles.TileShape_Line>().length = moveDistance;

            warningZone.RefreshShape();
        }

        public void ResolveMovement()
        {
            EnableBall();

            StartCoroutine(ResolveMovementCo());
        }

        public void DisableBall()
        {
            circleCollider.enabled = false;
            graphicObject.SetActive(false);
        }

        public void EnableBall()
        {
            circleCollider.enabled = true;
            graphicObject.SetActive(true);
        }

        void OnEntityOverlap(Entity entity)
        {
        }

        IEnumerator ResolveMovementCo()
        {
            yield return null;
        }

    }
}
