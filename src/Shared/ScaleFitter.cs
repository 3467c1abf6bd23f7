/*
 * Scales its transform uniformly by a reference rect's height or width. It runs on enable and
 * every frame, in edit mode too because of ExecuteAlways.
 */
using UnityEngine;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Attributes;

namespace BeastBreaker.Shared {
    [ExecuteAlways]
    public class ScaleFitter : MonoBehaviour {
        public enum ScaleReference {
            None,
            Height,
            Width
        }
        public RectTransform rectReference;
        public ScaleReference scaleReference;

		[HideIfEnum("scaleReference", "None")]
		public float minScale = 0.5f;
		[HideIfEnum("scaleReference", "None")]
		public float maxScale = 1f;

		[ShowIfEnum("scaleReference", new string[] { "Height" })]
		public float minHeight;
		[ShowIfEnum("scaleReference", new string[] { "Height" })]
		public float maxHeight;

		[ShowIfEnum("scaleReference", new string[] { "Width" })]
		public float minWidth;
		[ShowIfEnum("scaleReference", new string[] { "Width" })]
		public float maxWidth;

		void OnEnable() {
			UpdateScale();
		}

		void Update() {
			UpdateScale();
		}

		void UpdateScale() {
			// Without a reference rect, or with None selected, the scale is left as it is.
			if(rectReference == null)
				return;

			switch(scaleReference) {
				case ScaleReference.Height: {
					// Mathf.Lerp clamps t to 0..1, so the scale stays between minScale and
					// maxScale whatever Delerp returns.
					float t = VoHelp.Delerp(minHeight, maxHeight, rectReference.rect.height);
					transform.localScale = Vector3.one * Mathf.Lerp(minScale, maxScale, t);
					break;
				}
				case ScaleReference.Width: {
					float t = VoHelp.Delerp(minWidth, maxWidth, rectReference.rect.width);
					transform.localScale = Vector3.one * Mathf.Lerp(minScale, maxScale, t);
					break;
				}
			}
		}
	}
}
