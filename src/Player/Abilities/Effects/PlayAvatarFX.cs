/*
 * Plays one randomly picked clip from fx on the battle avatar's view, after cancelling the view's
 * squash and stretch. When isBlocking is set, the effect ends only once the clip stops being the
 * view's current effect; otherwise it ends after two updates.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using Galnefen;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class PlayAvatarFX : UniversalBattleAbilityEffect
    {
        [SerializeField] [Tooltip("A random one will be selected")]
        private List<AnimationClip> fx;

        [SerializeField] private bool isBlocking = true;

        protected override async Task Execute()
        {
            var avatarView = FightManager.I.avatar.view;
            var fxClip = fx.PickRandom();
            avatarView.CancelSquashAndStretch();
            avatarView.PlayFX(fxClip);
            if (isBlocking)
            {
                // Polled every update: it completes as soon as avatarView.currentFx is anything
                // other than the clip started above.
                await Await.Until(() => avatarView.currentFx != fxClip);
            }
            else
            {
                await Await.NextUpdate();
                await Await.NextUpdate();
            }
        }
    }
}
