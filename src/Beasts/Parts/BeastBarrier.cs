/*
 * A beast part on the BeastBarrier layer and tag whose entity is made invulnerable in Awake. Hide
 * and Show switch its tile's visibility and collision together, so a hidden barrier has no
 * collision either.
 */
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Modding;
using UnityEngine;

namespace BeastBreaker.Beasts.Parts
{
    [DisallowMultipleComponent]
    public class BeastBarrier : BeastPart
    {
        protected override GameLayer layer => GameLayer.BeastBarrier;
        protected override string tag => "BeastBarrier";

        protected override void Awake()
        {
            base.Awake();
            entity.isInvulnerable = true;
        }

        private void OnDestroy()
        {
        }

        public void Hide()
        {
            tile.Hide();
            tile.DisableCollision();
        }
        public void Show()
        {
            tile.Show();
            tile.EnableCollision();
        }
    }
}
