/*
 * Links a thorn attack to a beast-part entity, showing it while the entity lives, hiding it on
 * death, and restoring it on resurrection or regrowth. Just before the beast resolves, a living
 * thorn kills its own entity, fires the attack, and flies a copy of its visuals from the tile
 * center toward thornVisualTarget. Start subscribes to the entity and beast events, and OnDestroy
 * unsubscribes from them. A static list holds every enabled thorn.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using UnityAsync;
using UnityEngine;
using Galnefen;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype;

namespace BeastBreaker.Beasts {
	public class BeastThorn : MonoBehaviour {
		/// <summary>
		/// Keeps track of all thorns in the scene, including thorns over dead beasts, beasts on reserve, etc.
		/// </summary>
		public static List<BeastThorn> allThorns = new List<BeastThorn>();

		/// <summary>
		/// Membership follows the enabled state, so disabled thorns leave the list.
		/// </summary>
		void OnEnable() {
			allThorns.Add(this);
		}

		void OnDisable() {
			allThorns.Remove(this);
		}


		[SerializeField]
		public BeastAttack attack;

		[SerializeField]
		private GameObject[] thornVisuals;

		[SerializeField]
		private Vector2 thornVisualTarget;

		[SerializeField]
		private float animationDuration = 0.15f;

		/// <summary>
		/// The relative vector from the parent object to move the thorn visual to.
		/// </summary>
		public Vector2 thornTarget {
			get {
				return thornVisualTarget;
			}
			set {
				thornVisualTarget = value;
			}
		}

		public Entity entity {
			get;
			private set;
		}

		Beast beast;

		GameObject fakeThorn;

		void Start() {
			// Returning here skips finding the entity and beast, so nothing is subscribed and
			// OnDestroy's null check skips unsubscribing.
			if (attack == null) {
				Debug.LogWarning("BeastThorn does not have an attack assigned to it!", this);
				return;
			}

			entity = GetComponent<Entity>();
			beast = GetComponentInParent<Beast>();

			entity.onDie += OnDie;
			entity.onResurrect += OnResurrect;
			beast.onPostRegrowParts += OnPostRegrowParts;
			beast.onPreResolve += OnBeastPreResolve;

			if (entity.isAlive) {
				attack.gameObject.SetActive(true);
				attack.Show();
			}
			else {
				attack.Hide();
				attack.gameObject.SetActive(false);
			}

			// Child object holding copies of the thorn visuals, so they can fly off while the real
			// part dies.
			fakeThorn = new GameObject("Fake Thorn");
			fakeThorn.transform.SetParent(transform, false);
			fakeThorn.transform.position = GetComponent<Tile>().GetCenter();
			fakeThorn.SetActive(false);

			foreach (var v in thornVisuals) {
				// Offsetting each copy by the negated local position of the parent keeps the
				// copies at the thorn's own origin while their parent sits at the tile center.
				Instantiate(v, fakeThorn.transform, false).transform.localPosition = -fakeThorn.transform.localPosition;
			}
		}

		void OnDestroy() {
			if (entity == null || beast == null) {
				return;
			}

			entity.onDie -= OnDie;
			entity.onResurrect -= OnResurrect;
			beast.onPostRegrowParts -= OnPostRegrowParts;
			beast.onPreResolve -= OnBeastPreResolve;
		}

		async Task OnPostRegrowParts() {
			// The attack is always uncancelled on regrowth but only shown again if the entity is
			// alive.
			attack.Uncancel();

			if (entity.isAlive) {
				attack.Show();
			}
		}

		async Task OnBeastPreResolve() {
			if (entity.isAlive) {
				attack.Hide();

				// Die is fired without awaiting, so the attack and the flight run alongside the
				// death animation.
				AsyncUtils.FireAndForget(() => entity.Die(entity, false));

				// Reset each time because the previous tween left it at the target.
				fakeThorn.transform.position = GetComponent<Tile>().GetCenter();
				fakeThorn.SetActive(true);
				beast.PlaySoundEvent("Thorn");
				RoguelikeToolbox.I.run.ui.beastView.atkPopper.Pop();
				await attack.TriggerAttack();
				// Moves toward thornVisualTarget, taken relative to this thorn's transform, at a
				// linear ease over animationDuration seconds.
				await fakeThorn.transform
					.DOMove(transform.TransformPoint(thornVisualTarget), animationDuration)
					.SetEase(Ease.Linear)
					.WaitForCompletion();
				fakeThorn.SetActive(false);
			}
		}

		async Task OnDie(DeathRecord record) {
			attack.gameObject.SetActive(false);
		}

		async Task OnResurrect() {
			attack.gameObject.SetActive(true);
		}

		void OnValidate() {
			// Refills thornVisuals from children whose names contain "InnerTile" or "Mortar", but
			// only when the array is null, empty or has a null first entry.
			if (thornVisuals == null || thornVisuals.Length == 0 || thornVisuals[0] == null) {
				List<GameObject> thornList = new List<GameObject>();
				foreach (Transform child in transform) {
					if (child.name.Contains("InnerTile") || child.name.Contains("Mortar")) {
						thornList.Add(child.gameObject);
					}
				}

				thornVisuals = thornList.ToArray();
			}
		}
	}
}
