/*
 * Counts per-fight statistics by listening to fight, beast and pickup events and feeding deltas
 * into a StatTracker. Start subscribes only to fight start; OnFightStart registers the five stats
 * and then subscribes the remaining handlers, so those events count only once a fight has started.
 * OnDestroy removes every handler while the fight manager still exists.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;
using BeastBreaker.Pickups;
using BeastBreaker.Player;
using BeastBreaker.Shared.StatTracking;
using UnityEngine;

namespace BeastBreaker.Battle
{
public class BattleStatTracker : MonoBehaviour
{
    readonly StatTracker tracker = new StatTracker();

    /// <summary>
    /// Cores already counted; adding a core a second time returns false, so a core that dies again
    /// is not counted twice.
    /// </summary>
    HashSet<BeastCore> destroyedCores = new HashSet<BeastCore>();
    bool wasBeastAlive = true; // when true, destruction of a core counts again, when false it doesn't

    public IEnumerable<StatData> allStats => tracker.allStats; 

    void Start()
    {
        FightManager.I.onFightStart += OnFightStart;
    }

    void OnDestroy() 
    {
        if (FightManager.I == null)
            return;
        FightManager.I.onFightStart -= OnFightStart;
        FightManager.I.onRoundEnd -= OnRoundEnd;
        FightManager.I.beast.onCoreDie -= OnBeastCoreDie;
        FightManager.I.beast.onGainCondition -= OnBeastConditionTriggered;
        FightManager.I.avatar.GetComponent<PickupCollector>().onPickupCollected -= OnPickupCollected;
    }
    
    void OnFightStart() 
    {
        // register data
        tracker.RegisterStat(StatId.TurnsPlayed);
        tracker.RegisterStat(StatId.CoresDestroyed);
        tracker.RegisterStat(StatId.ConditionsTriggered);
        tracker.RegisterStat(StatId.PickupsCollected);
        tracker.RegisterStat(StatId.UnderPar);

        // hook up events
        FightManager.I.onRoundEnd += OnRoundEnd;
        FightManager.I.beast.onCoreDie += OnBeastCoreDie;
        FightManager.I.beast.onGainCondition += OnBeastConditionTriggered;
        FightManager.I.avatar.GetComponent<PickupCollector>().onPickupCollected += OnPickupCollected;

        // beast par
        tracker.ModifyStat(StatId.UnderPar, FightManager.I.beast.identity.par);
    }

    Task OnBeastCoreDie(BeastCore core)
    {
        // Trace: core A dies with the beast alive and counts; core B's death kills the beast,
        // still counts and clears wasBeastAlive; any later core death no longer counts.
        bool newCore = destroyedCores.Add(core);
        if (newCore && wasBeastAlive)
        {
            if (!core.beast.isAlive) // beast is at this point dead
                wasBeastAlive = false;
            tracker.ModifyStat(StatId.CoresDestroyed, 1);
        }
        return Task.CompletedTask;
    }

    Task OnBeastConditionTriggered(BeastCondition condition)
    {
        tracker.ModifyStat(StatId.ConditionsTriggered, 1);
        return Task.CompletedTask;
    }

    async Task OnRoundEnd()
    {
        tracker.ModifyStat(StatId.TurnsPlayed, 1);
        tracker.ModifyStat(StatId.UnderPar, -1);
    }

    void OnPickupCollected(Pickup _)
    {
        tracker.ModifyStat(StatId.PickupsCollected, 1);
    }
}
}
