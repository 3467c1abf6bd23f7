/*
 * Gives each layer an explicit index, so values matter, not order; BeastCore, 12, is mask bit
 * 4096.
 */
using UnityEngine;

namespace BeastBreaker
{
    public enum GameLayer
    {
        Default = 0,
        DamageZone = 9,
        BeastBarrier = 10,
        BeastCore = 12,
        BeastScale = 13,
        BeastBreakable = 17,
        AvatarAttack = 11,
        Wall = 14,
        PackingGuide = 15,
    }
}
