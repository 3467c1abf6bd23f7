using System.Threading.Tasks;
using Galnefen;
using Galnefen.Localization;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.UI
{
    /// <summary>
    /// A full-width banner with a title and a subtitle, such as the intro of an ambush. The banner
    /// of the loaded scenes is reached through the static ShowBanner.
    /// </summary>
    public class BannerOverlay : OpenCloseView
    {
        private static BannerOverlay instance;

        [SerializeField] private TextView titleText;
        [SerializeField] private TextView subtitleText;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        /// <summary>
        /// Opens the banner with the texts, keeps it up for duration seconds and closes it. With no
        /// banner in the loaded scenes this returns at once.
        /// </summary>
        public static async Task ShowBanner(string title, string subtitle, float duration)
        {
            if (instance == null)
                return;

            instance.titleText.localizedString = title;
            instance.subtitleText.localizedString = subtitle;
            await instance.Open();
            await Await.Seconds(duration);
            await instance.Close();
        }
    }
}
