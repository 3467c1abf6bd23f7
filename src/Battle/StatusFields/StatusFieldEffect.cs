/*
 * Base for effects that a status field awaits on the avatar it catches.
 */
using System.Threading.Tasks;
using BeastBreaker.Player;
using UnityEngine;

namespace BeastBreaker.Battle.StatusFields
{
public abstract class StatusFieldEffect : MonoBehaviour
{
    public abstract Task Apply(BeastBreaker.Player.Avatar target);
}
}
