/*
 * Gives a beast's breakable tile part its starting health, a damage-stamp display and a set of
 * tile modifiers. Setup sizes the entity's health, and core parts scale it by the beast's level.
 * While the component is enabled it listens to its tile's show and hide events and to the entity's
 * damage and death events, and it unsubscribes from them on disable. Tile modifiers are stored by
 * their runtime type, so a part holds at most one modifier of each type. Both adding and removing
 * a modifier raise this part's event and notify the beast.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Data;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using Galnefen;

namespace BeastBreaker.Beasts.Parts {
  public class BeastBreakable : BeastPart {
    /// <summary>
    /// Keyed by the exact runtime type, so a lookup by a base type does not find a subclass
    /// instance.
    /// </summary>
    private readonly Dictionary<Type, TileModifier> tileModifiers = new Dictionary<Type, TileModifier>();
    public event Func<Task<bool>> onTryRegrow;
    public event Action<TileModifier> onTileModifierAdded;
    public event Action<TileModifier> onTileModifierRemoved;

    public BeastHealthDisplay healthDisplay;
    public bool immuneToTileModifiers = false;

    protected override GameLayer layer => GameLayer.BeastBreakable;
    protected override string tag => "BeastBreakable";

    public int tileModifierCount => tileModifiers.Count;

    public virtual void Setup() {
      int setHealth = tile.data.baseHealth;
      if (this is BeastCore) {
        var level = beast.stats.level;
        var beastStatTable = beast.identity.statTable.Get<BeastStatProgression>();

        // Vital cores use the vital modifier and other cores use the core modifier. For example,
        // base 10 × 1.5 rounds to 15, while base 1 × 0.5 is clamped up to the floor of 2.
        var levelMod = (tile.data.isVital ? beastStatTable.GetVitalMod((int)level) : beastStatTable.GetCoreMod((int)level));
        setHealth = Mathf.Max(Mathf.RoundToInt(setHealth * levelMod), 2);
      }

      // The call is not awaited, so Setup returns before the maximum health has been set and the
      // health filled.
      AsyncUtils.FireAndForget(() => entity.health.SetMax(setHealth, ResourceMaxBehaviour.FillToMax));
    }

    protected override void OnEnable() {
      base.OnEnable();

      if (healthDisplay != null) {
        healthDisplay.WatchEntity(entity);
      }

      tile.onHide += OnHide;
      tile.onShow += OnShow;

      entity.onDamaged += OnDamaged;
      entity.onDie += OnDie;
    }

    protected override void OnDisable() {
      base.OnDisable();

      if (healthDisplay != null) {
        healthDisplay.StopWatchingEntity();
      }

      tile.onHide -= OnHide;
      tile.onShow -= OnShow;

      entity.onDamaged -= OnDamaged;
      entity.onDie -= OnDie;
    }

    public bool HasTileModifier(TileModifier modifier) {
      return tileModifiers.ContainsKey(modifier.GetType());
    }

    public bool HasTileModifier<T>() where T : TileModifier {
      return tileModifiers.ContainsKey(typeof(T));
    }

    public T GetTileModifier<T>() where T : TileModifier {
      return !tileModifiers.TryGetValue(typeof(T), out var modifier)
        ? default
        : modifier as T;
    }

    public TileModifier AddTileModifier(TileModifier modifierPrefab) {
      if (immuneToTileModifiers)
        return null;

      // A second modifier of an already present type is ignored and the method returns null, as it
      // does when the part is immune.
      if (!tileModifiers.ContainsKey(modifierPrefab.GetType())) {
        var instance = Instantiate(modifierPrefab, entity.transform, false);
        // Listeners and the beast are notified before SetBeastPart runs and before the instance is
        // stored, so during those callbacks HasTileModifier still returns false.
        onTileModifierAdded?.Invoke(instance);
        beast.OnTileModifierAdded(instance);

        instance.SetBeastPart(this, modifierPrefab);
        tileModifiers.Add(instance.GetType(), instance);

        return instance;
      }

      return null;
    }

    public void RemoveTileModifier(TileModifier modifier) {
      RemoveTileModifier(modifier.GetType());
    }

    public void RemoveTileModifier(Type type) {
      if (tileModifiers.TryGetValue(type, out var modifier)) {
        // The key is removed first, so a stored entry that Unity has already destroyed is still
        // cleared, but without events or a second Destroy.
        tileModifiers.Remove(type);

        if (modifier != null) {
          onTileModifierRemoved?.Invoke(modifier);
          beast.OnTileModifierRemoved(modifier);

          Destroy(modifier.gameObject);
        }
      }
    }

    public void OnShow() {
      if (healthDisplay != null) {
        healthDisplay.gameObject.SetActive(true);
      }
    }

    public void OnHide() {
      if (healthDisplay != null) {
        healthDisplay.gameObject.SetActive(false);
      }
    }

    async Task OnDamaged(DamageRecord record) {
      //prevent "picker" breakable from showing damage stamps
      bool showDamageStamp;
      // A stamp is shown when max health exceeds 1, or otherwise only while the avatar is not
      // resolving an ability. Invulnerability or a RedirectEntity component then overrides both
      // cases.
      if (entity.health.max > 1) {
        showDamageStamp = true;
      } else if (!VoSingleton<FightManager>.I.avatar.isResolvingAbility) {
        showDamageStamp = true;
      } else {
        showDamageStamp = false;
      }

      if (entity.isInvulnerable) {
        showDamageStamp = false;
      } else {
        var redirectEntity = GetComponent<RedirectEntity>();
        if (redirectEntity != null) {
          showDamageStamp = false;
        }
      }

      if (entity.isAlive == false || showDamageStamp == false)
        return;

      //calculate position to display stamp
      var stampPos = record.impact == null ? (Vector3)tile.GetCenter() : (Vector3)record.impact.pos;
      // The random offset of 50 units keeps repeated hits at the same point from stacking their
      // stamps exactly.
      stampPos += (Vector3)VoHelp2D.GetRandomDir() * 50f;

      // A hit that deals nothing shows "Blocked!" instead of a number.
      if (record.damageRecieved > 0) {
        if (record.isCriticalHit) {
          BBToolbox.I.stamps.Stamp($"CRIT -{record.damageApplied}", Color.white, stampPos, BBToolbox.I.visualSettings.criticalStamp, bounds: VoSingleton<FightManager>.I.arena.bounds);
        }
        else {
          BBToolbox.I.stamps.Stamp($"-{record.damageApplied}", Color.red, stampPos, BBToolbox.I.visualSettings.damageStamp, bounds: VoSingleton<FightManager>.I.arena.bounds);
        }
      }
      else {
        BBToolbox.I.stamps.Stamp($"Blocked!", Color.white, stampPos, BBToolbox.I.visualSettings.damageStamp, bounds: VoSingleton<FightManager>.I.arena.bounds);
      }
    }


    async Task OnDie(DeathRecord record) {
      await beast.OnBreakableBreak(record);
    }

    public virtual async Task<bool> TryRegrow() {
      // Returns true when there are no handlers. With several handlers, the awaited task is the
      // one returned by the last handler.
      return onTryRegrow == null || await onTryRegrow();
    }
  }
}
