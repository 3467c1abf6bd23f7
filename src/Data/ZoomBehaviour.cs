/*
 * Holds zoom tuning values as a data asset made from the editor's Create menu; it has no behaviour
 * of its own, only serialized fields and their defaults.
 */
using UnityEngine;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(fileName = "NewZoomBehaviour", menuName = "Beast Breaker/Zoom Behaviour")]
    public class ZoomBehaviour : ScriptableObject
    {
        public float startZoom = 0.0f;
        /// <summary>
        /// With no initializer, this field starts at 0 in a new asset, as do zoomPerStepToCore and
        /// both impact fields.
        /// </summary>
        public float zoomPerStepToScale;
        public float zoomPerStepToCore;
        
        [Header("Impacts")]
        public float zoomPerScaleImpact;
        public float zoomPerCoreImpact;

        [Header("Steps")] 
        public float zoomPerStepNeutral = 0.01f;
        
        [Header("Prediction")]
        public int predictScaleImpactSteps = 1;
        public int predictCoreImpactSteps = 1;
        
        [Header("Tweaks")]
        public float maxZoom = 1.0f;
        
        public float zoomSnap = 15.0f;
        
        public float unzoomSnap = 4.0f;
        
        public float trackingSnap = 15.0f;
        
        public float trackingLead = 0.5f;

        public float positionSnap = 5.0f;
    }
}
