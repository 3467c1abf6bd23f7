/*
 * Holds tunable settings as a ScriptableObject asset: a base collision modifier, avatar and damage
 * layer masks, an end-of-turn rule flag, and battle step and timing numbers.
 */
using UnityEngine;

using BeastBreaker;

public class GameSettings : ScriptableObject
{
    [Header("Collision")]
    // all
    public CollisionModifier baseCollision;

    // avatar
    public LayerMask avatarCollisionMask;

    // damage
    public LayerMask damageCollisionMask;

    [Header("Logic")]
    //sniper
    public bool removeBlockAtEndOfTurn;

    [Header("Numbers")]
    // battle manager
    public float stepSize = 100f;
    public float secondsPerSecond = 1.5f;
    public float secondsSpeedUp = 0.5f;
}
