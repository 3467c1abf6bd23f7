/*
 * Shows a resource as a localized string chosen by its amount, and renders it again whenever the
 * amount or max changes. While enabled, the view subscribes to the resource and refreshes at once.
 * SetResource moves the subscription to the new resource.
 */
using UnityEngine;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Resources
{
    public class ResourceTextView : ResourceView
    {
        [Cached(CacheMode.Self)] public TextView label;

        public string zeroString;
        public string oneString;
        public string valueString;

        void Reset ()
        {
        }

        void OnEnable ()
        {
            StartListening();
            UpdateDisplay();
        }

        void OnDisable ()
        {
            StopListening();
        }

        void StartListening ()
        {
            if( resource == null )
                return;

            resource.onChangeAmount += OnChangeAmount;
            resource.onChangeMax += OnChangeMax;
        }

        void StopListening ()
        {
            if( resource == null )
                return;

            resource.onChangeAmount -= OnChangeAmount;
            resource.onChangeMax -= OnChangeMax;
        }

        void OnChangeMax ( int oldMax, int newMax )
        {
            UpdateDisplay();
        }

        void OnChangeAmount ( ResourceChangeRecord record )
        {
            UpdateDisplay();
        }

        void UpdateDisplay ()
        {
            if( resource == null )
                return;

            // Example: 0 uses zeroString, 1 uses oneString, and 2, 5 or -3 use valueString; each
            // call gets the amount and max as arguments.
            switch( resource.amount )
            {
                case ( 0 ):
                    label.SetString(zeroString, resource.amount, resource.max);
                    break;
                case ( 1 ):
                    label.SetString(oneString, resource.amount, resource.max);
                    break;
                default:
                    label.SetString(valueString, resource.amount, resource.max);
                    break;
            }
        }

        public override void SetResource ( Resource resource )
        {
            if( this.resource != null )
                StopListening();

            this.resource = resource;
            // OnEnable subscribes too, so subscribing here only when active avoids adding the
            // handlers twice.
            if( isActiveAndEnabled )
                StartListening();

            UpdateDisplay();
        }

        public override void ClearResource ()
        {
            // Unsubscribe from the old resource before dropping it.
            StopListening();
            resource = null;
        }
    }
}
