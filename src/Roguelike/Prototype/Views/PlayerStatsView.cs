/*
 * Stats bar that hands the avatar's health, coins and sparks resources to their labels each time
 * new data is set.
 */
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Views
{
    public class PlayerStatsView : BaseView<PlayerStatsView.Data>
    {
        public record Data(AvatarState avatarState);
        
        [SerializeField] private ResourceLabelView health;
        [SerializeField] private ResourceLabelView coins;
        [SerializeField] private ResourceLabelView sparks;

        protected override void OnDataChanged()
        {
            // The avatar's resources are handed over as they are, so any updates after that depend
            // on ResourceLabelView.
            health.SetResource(data.avatarState.health);
            coins.SetResource(data.avatarState.coins);
            sparks.SetResource(data.avatarState.sparks);
        }

    }
}
