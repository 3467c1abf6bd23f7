/*
 * Defines a scale part of a beast. On Awake it hooks its entity's death and resurrection and adds
 * itself to the beast's scale list. Death is reported to the beast, and resurrection reactivates
 * the object and flashes its tile. Setup can kill the scale at once through startDead.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Appearance;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts.Parts
{
    [DisallowMultipleComponent]
    public class BeastScale : BeastBreakable
    {
        public const float kFlashIntensity = 0.5f;
        
        /// <summary>
        /// If true, the scale will die immediately in Setup().
        /// </summary>
        [SerializeField]
        public bool startDead;

        private BeastAppearance beastAppearance;
        
        protected override GameLayer layer => GameLayer.BeastScale;
        protected override string tag => "BeastScale";

        protected override void Awake()
        {
            base.Awake();
            entity.onDie += OnDie;
            entity.onResurrect += OnResurrect;
            beast.allScales.Add(this);
            beastAppearance = beast.GetComponent<BeastAppearance>();
        }

        public override void Setup()
        {
            base.Setup();

            // A dead start runs through the normal Die path, so the beast still hears of the loss.
            if (startDead)
            {
#pragma warning disable
                // The death is started without awaiting it, so Setup returns before the death and
                // its report to the beast finish.
                AsyncUtils.FireAndForget(() => entity.Die(entity, false));
#pragma warning restore
            }
        }

        private void OnDestroy()
        {
            entity.onDie -= OnDie;
            entity.onResurrect -= OnResurrect;
        }

        private async Task OnDie(DeathRecord death)
        {
            // The null check lets a death after the beast is gone pass without a report.
            if (beast != null)
                await beast.OnScaleDestroyed(this);
        }

        private void OnResurrect()
        {
            gameObject.SetActive(true);
            // The red channel of the flash color is kFlashIntensity.
            tile.Flash(new Color(kFlashIntensity, 0.084f, 0.26f), 1f);
        }
    }
}
