/*
 * Shows a watched entity's health number, glyph icon and vital marker, and refreshes them whenever
 * the entity's health changes. WatchEntity must run before either update method, because both read
 * the entity. Each frame it also keeps itself upright and undoes any mirroring from its parent.
 */
using UnityEngine;
using TMPro;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Beasts.Parts;

namespace BeastBreaker.Beasts {
	[SelectionBase]
	public class BeastHealthDisplay : MonoBehaviour {
		public TMP_Text text;
		public UnityEngine.UI.Image glyph;
		public UnityEngine.UI.Image vital;
		public Canvas canvas;

		Entity entity;
		GlyphTile glyphTile;
		Color glyphColor;

		Transform t;
		Transform parent;

		public int orderInLayer {
			get {
				return canvas.sortingOrder;
			}
			set {
				canvas.sortingOrder = value;
			}
		}

		void Awake() {
			t = transform;
			parent = t.parent;
		}

		public void WatchEntity(Entity entity) {
			glyphTile = entity.GetComponent<GlyphTile>();

			this.entity = entity;
			entity.health.onChangeAmount += UpdateDisplay;

			// Remembers the glyph's starting color so it can be restored after being grayed out.
			glyphColor = glyph.color;
			UpdateDisplay(null);
		}

		public void StopWatchingEntity() {
			entity.health.onChangeAmount -= UpdateDisplay;

			entity = null;
		}

		void Update() {
			t.up = Vector3.up;

			Vector3 scale = t.localScale;
			var parentScale = parent.lossyScale;
			// Copies the sign of the parent's world scale into the local scale, so a flipped
			// parent gets flipped back and the text is never drawn mirrored.
			scale.x = Mathf.Abs(scale.x) * (parentScale.x < 0f ? -1f : 1f);
			scale.y = Mathf.Abs(scale.y) * (parentScale.y < 0f ? -1f : 1f);
			t.localScale = scale;
		}

		public void UpdateGlyphDisplay(ArcaneGlyphsData.GlyphData glyphData) {
			glyph.gameObject.SetActive(glyphData != null);
			glyph.sprite = glyphData != null ? glyphData.sprite : null;

			// The glyph keeps its original color only for beast scales, or for invulnerable
			// entities that have a glyph tile; everything else is grayed.
			glyph.color = (entity.isBeastScale || (entity.isInvulnerable && glyphTile != null)) ? glyphColor : Color.gray;
		}

		public void UpdateDisplay(ResourceChangeRecord record) {
			UpdateGlyphDisplay(glyphTile != null ? glyphTile.glyph : null);

			var beast = entity.GetComponent<BeastCore>()?.beast;
			vital.gameObject.SetActive(beast != null && beast.vitalEntities.Contains(entity));

			// A beast scale with a maximum health of 1 shows no number.
			if (entity.isBeastScale && entity.health.max == 1) {
				text.gameObject.SetActive(false);
				return;
			}

			var value = entity.health.amount;
			text.text = value.ToString();
			text.gameObject.SetActive(true);
		}
	}
}
