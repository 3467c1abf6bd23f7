/*
 * Shows a resource's amount as text through a localization TextView and a TextMeshPro label. A
 * change to the amount or max rebuilds the value string and hands it, with the max, to
 * TextView.SetString. TextView reports the finished string through onStringChanged, and
 * UpdateDisplay writes it to the label, may recolor it against the start amount and may toggle the
 * object. With autoActivate set, the component keeps listening while inactive so it can turn
 * itself back on.
 */
using UnityEngine;
using TMPro;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Resources
{
    public class ResourceLabelView : ResourceView
    {
        public enum AnimationType
        {
            None,
            Speed,
            Lerp
        }

        /// <summary>
        /// The TMP label receives the final text; localizedText only builds it.
        /// </summary>
        [Cached, SerializeField] TMP_Text label;
        [Cached] public TextView localizedText;

        public AnimationType animationType;
        /// <summary>
        /// Format string passed to TextView.SetString along with the amount text and the max.
        /// </summary>
        [TextArea] public string localizedString = "{0}";

        [Tooltip("Turn this on to have this GameObject automatically enable/disable if the value is >0")]
        public bool autoActivate = false;
        public bool insertArrows = false;
        public bool changeColor = false;

        [ShowIfBool(nameof(changeColor))] public Color defaultColor;
        [ShowIfBool(nameof(changeColor))] public Color aboveStartAmntColor;
        [ShowIfBool(nameof(changeColor))] public Color belowStartAmntColor;

        /// <summary>
        /// When the component is added or reset in the editor, this reuses a TextView on the object
        /// or adds one.
        /// </summary>
        void Reset ()
        {
            if( ! TryGetComponent(out localizedText) )
            {
                localizedText = gameObject.AddComponent<TextView>();
            }
        }

        void OnEnable ()
        {
            // With autoActivate, the subscription is made in SetResource and kept while inactive,
            // since an inactive object would otherwise never hear the amount rise above zero.
            if( ! autoActivate )
            {
                StartListening();

                if( resource != null )
                    RefreshString();
            }
        }

        void OnDisable ()
        {
            if( ! autoActivate )
            {
                StopListening();
            }
        }

        void StartListening ()
        {
            if( resource == null )
                return;

            // An empty format falls back to "{0}".
            if( string.IsNullOrEmpty(localizedString) )
                localizedString = "{0}";

            resource.onChangeAmount += OnChangeAmount;
            resource.onChangeMax += OnChangeMax;
            // The label's text comes back through this event, so without it RefreshString would
            // never reach the TMP label.
            localizedText.onStringChanged += OnStringChanged;
        }

        void StopListening ()
        {
            if( resource == null )
                return;

            resource.onChangeAmount -= OnChangeAmount;
            resource.onChangeMax -= OnChangeMax;
            localizedText.onStringChanged -= OnStringChanged;
        }

        void OnStringChanged ( string str )
        {
            UpdateDisplay(str);
        }

        void OnChangeMax ( int oldMax, int newMax )
        {
            RefreshString();
        }

        void OnChangeAmount ( ResourceChangeRecord record )
        {
            RefreshString();
        }

        void UpdateDisplay ( string str )
        {
            if( resource == null )
                return;

            if( autoActivate )
            {
                // Hides the object at zero or below and shows it above zero.
                gameObject.SetActive(resource.amount > 0);
            }

            label.text = str;

            // Example: with startAmount 10, an amount of 7 gives belowStartAmntColor, 10 gives
            // defaultColor and 12 gives aboveStartAmntColor.
            if( changeColor )
            {
                if( resource.amount > resource.startAmount )
                {
                    label.color = aboveStartAmntColor;
                }
                else if( resource.amount < resource.startAmount )
                {
                    label.color = belowStartAmntColor;
                }
                else
                {
                    label.color = defaultColor;
                }
            }

            // Speed and Lerp only log a warning; the text changes at once for every type.
            if( animationType != AnimationType.None )
                Debug.LogWarning("ResourceLabelView animation type " + animationType + " not implemented!", this);
        }

        void RefreshString ()
        {
            string value = resource.amount.ToString();
            if( insertArrows )
            {
                // Arrows use the same comparison to startAmount as the colors, so 12 against 10
                // appends the up-arrow sprite tag after "12".
                if( resource.amount > resource.startAmount )
                    value += "<size=-8><sprite name=\"ArrowUp\" tint=1></size>";
                else if( resource.amount < resource.startAmount )
                    value += "<size=-8><sprite name=\"ArrowDown\" tint=1></size>";
            }
            localizedText.SetString(localizedString, value, resource.max);
        }

        public override void SetResource ( Resource resource )
        {
            if( this.resource != null )
                StopListening();

            this.resource = resource;
            // autoActivate subscribes even when inactive, which matches OnEnable and OnDisable
            // leaving subscriptions alone in that mode.
            if( autoActivate || isActiveAndEnabled )
                StartListening();

            RefreshString();
        }

        public override void ClearResource ()
        {
            StopListening();
            resource = null;

            // Hides the object, since there is no amount to show.
            if( autoActivate )
                gameObject.SetActive(false);
        }

        public override void DisplayUnknown ()
        {
            ClearResource();
            // Both text paths get "?"; ClearResource has already unsubscribed, so the TextView's
            // event cannot overwrite the label afterwards.
            localizedText.SetString("?");
            label.text = "?";
        }
    }
}
