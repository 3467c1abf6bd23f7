/*
 * Tooltip shown by enabling its canvas and hidden by disabling it; Show hides the title or
 * description container when its string is empty.
 */
namespace BeastBreaker.UI
{
    using UnityEngine;
    using Galnefen.Attributes;
    using Galnefen.Localization;

    public class GenericTooltipView : MonoBehaviour
    {
        [SerializeField][Cached(CacheMode.GetComponent)] private TextView titleText;
        [SerializeField][Cached(CacheMode.GetComponent)] private TextView descriptionText;

        [Cached][SerializeField] private Canvas canvas;

        public void Show(string titleString, string descriptionString)
        {
            canvas.enabled = true;

            var showingTitle = !string.IsNullOrEmpty(titleString);

            if (showingTitle)
            {
                titleText.localizedString = titleString;
            }

            // Acts on the parent, so the whole title container is hidden for a null or empty
            // title, with its previous text left in place.
            titleText.transform.parent.gameObject.SetActive(showingTitle);

            // Null skips setting the text, but null and empty both hide the container below.
            if (descriptionString != null)
            {
                descriptionText.localizedString = descriptionString;
            }

            descriptionText.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(descriptionString));
        }

        public void Hide()
        {
            canvas.enabled = false;
        }
    }
}
