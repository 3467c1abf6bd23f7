/*
 * Plays a tile's hit and death visuals from its Entity's damage, death and resurrect events. A hit
 * flashes the tile, a death removes collision and hides the tile after a short delay, and
 * resurrection restores both.
 */
using UnityEngine;
using UnityAsync;
using Galnefen;
using BeastBreaker.Actions;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Records;

namespace BeastBreaker.Rendering
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Entity))]
    [RequireComponent(typeof(Tile))]
    public class TileDamageEffect : MonoBehaviour
    {
        public Entity        entity { get; private set; }
    	public Tile          tile   { get; private set; }
        DeathRecord death;
        int         animId;

        void Awake()
        {
    		entity = GetComponent<Entity>();
    		tile   = GetComponent<Tile>();
    		entity.onDamaged += OnDamaged;
    		entity.onDie     += OnDie;
    		entity.onResurrect += OnResurrect;
        }
        void OnDestroy()
    	{
    		entity.onDamaged -= OnDamaged;
    		entity.onDie     -= OnDie;
    		entity.onResurrect -= OnResurrect;
    	}

        void OnDamaged(DamageRecord damage)
    	{
    		tile.Flash(VoHelp.Alpha(Color.white, 0.5f), 0.2f);
    	}

    	async void OnDie(DeathRecord death)
    	{
    		this.death = death;

    		// Remove tile collisions
    		tile.DisableCollision();

            // Animate this tile away
    		animId++;
    		int id = animId;

    		// The short delay lets a resurrection in the meantime cancel the hide, because
    		// OnResurrect bumps animId.
    		await Await.Seconds(0.05f);
            if (id != animId)
            {
                return;
            }

    		tile.Hide();

    		// The afterimage and shards are skipped when the tile's own entity is the recorded
    		// attacker; death.damage is null when the death carried no DamageRecord.
    		if (death.attacker != entity)
    		{
    			TileAfterImage.SpawnAfterImage(tile);
    			ShatteredTileFragment.ShatterTile(tile, death.damage);
    		}
        }

    	void OnResurrect()
    	{
    		tile.EnableCollision();
    		tile.Show();

    		animId++;
    	}
    }
}
