/*
 * Base component for a beast's tiles: caches the entity, tile, parent beast and bone, and bumps
 * the bone along each impact that damages the part.
 */
using UnityEngine;
using Galnefen;
using BeastBreaker.Rendering;
using BeastBreaker.Beasts.Tiles;

namespace BeastBreaker.Beasts.Parts
{
	[RequireComponent(typeof(Entity))]
	[RequireComponent(typeof(Tile))]
	[RequireComponent(typeof(Collider2D))]
	public abstract class BeastPart : MonoBehaviour
	{
		public    Entity   entity { get; private set; }
		public    Tile     tile   { get; private set; }
		public    Beast    beast  { get; private set; }
		public    BeastBone    bone   { get; private set; }

		protected abstract GameLayer layer { get; }
		protected abstract string tag { get; }
		
		/// <summary>
		/// Unity's editor reset callback: adds the effect components, sets the subclass's tag on
		/// the object and applies its layer recursively.
		/// </summary>
		protected virtual void Reset()
		{
			gameObject.AddComponent<TileDamageEffect>();
			if (gameObject.GetComponent<BeastShaders>() == null)
				gameObject.AddComponent<BeastShaders>();

			gameObject.tag = tag;
			
			gameObject.SetLayerRecursive((int) layer);
		}

		protected virtual void Awake()
		{
			entity = GetComponent<Entity>(); // not found if it's a temporary inputted beast tile
			tile   = GetComponent<Tile>();
			beast  = GetComponentInParent<Beast>();
			bone   = GetComponentInParent<BeastBone>();
		}
		
		protected virtual void OnEnable()
		{
			entity.onDamaged += OnDamaged;
		}
		
		protected virtual void OnDisable()
		{
			entity.onDamaged -= OnDamaged;
		}
		
		private void OnDamaged(Records.DamageRecord record)
		{
			if (record.impact != null)
			{
				// Recoil grows with damage but is capped: 3 damage gives 1.5, anything from 4 up
				// gives 2.
				float recoilAmplitude = Mathf.Min(record.damageRecieved * 0.5f, 2f);
				bone.Bump(record.impact.preImpactDir * recoilAmplitude);
			}
		}
	}
}
