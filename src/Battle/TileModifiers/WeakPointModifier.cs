/*
 * Turns a beast part into a one-shot weak point marked by a crosshair at the tile center. The
 * first attack not made by a BattleCompanion gains bonusDamage and shows a "WEAK POINT" stamp. It
 * then removes the modifier and, if addWeakCondition is positive, adds that much Weaken buildup to
 * the fight's beast. The part's death also removes the modifier.
 */
using System.Threading.Tasks;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Data;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
  public class WeakPointModifier : TileModifier
  {
    [SerializeField] private int bonusDamage;
    [SerializeField] private int addWeakCondition;
    [SerializeField] private GameObject crosshairPrefab;
    private GameObject crosshair;

    protected override void StartEvents()
    {
      if (isRedirectEntity)
        return;

      // start watching for attacks
      this.beastPart.entity.onAttacked += OnAttacked;

      // start watching for death
      this.beastPart.entity.onDie += OnDied;
      
      // The crosshair is parented to the modifier, and StopEvents destroys it along with the
      // listeners.
      crosshair = GameObject.Instantiate(crosshairPrefab, this.transform);
      crosshair.transform.position = this.beastPart.tile.GetCenter();
    }

    protected override void StopEvents()
    {
      if (beastPart == null || isRedirectEntity)
        return;

      // stop listening for attacks
      this.beastPart.entity.onAttacked -= OnAttacked;

      // stop listening for death
      this.beastPart.entity.onDie -= OnDied;
      
      GameObject.Destroy(crosshair.gameObject);
    }

    private async Task OnAttacked(AttackRecord record)
    {
      // Companion attacks return early, so they neither gain the bonus nor use up the weak point.
      if (record.attacker is BattleCompanion)
        return;

      // add bonus damage
      await record.damage.Gain(bonusDamage);

      // leave a visual indicator the damage was bonused
      BBToolbox.I.stamps.Stamp(
            "WEAK POINT",
            Color.yellow,
            this.transform.position,
            BBToolbox.I.visualSettings.genericStamp,
            bounds: VoSingleton<FightManager>.I.arena.bounds);

      // remove self
      beastPart.RemoveTileModifier(this);
      
      if (addWeakCondition > 0)
        await VoSingleton<FightManager>.I.beast.AddConditionBuildup(BeastConditionType.Weaken, addWeakCondition);
    }

    // remove self if I die
    private async Task OnDied(DeathRecord record)
    {
      beastPart.RemoveTileModifier(this);
    }
  }
}
