/*
 * Builds and plays the list of scoring rows for a won battle. SetData starts a new score Resource
 * and chooses the rows: success always, the two recon rows only when the fight has stats, then
 * cores and par. It then spawns a pooled StatView for each row, with the beast level as
 * multiplier. Each row's reveal adds its product to score, so the total grows as rows appear. Show
 * plays the rows one after another on one token, and Skip forces every row to its end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Shared;
using UnityAsync;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Scoring {

public class StatsListView : MonoBehaviour, IAnimatedView {

[SerializeField] private PrefabPool statViewPool;
[SerializeField] private ResourceLabelView scoreView;
[SerializeField, FMODUnity.EventRef] private string scoreTickSound;
[SerializeField] private float scoreTickParamMax = 30;

[Header("Strings")]
[SerializeField] private string successLabel = "Success";
[SerializeField] private string reconLabel = "Beast Traits Scouted";
[SerializeField] private string poolLabel = "Pools Remaining";
[SerializeField] private string coresLabel = "Cores Destroyed";
[SerializeField] private string parLabel = "Under Par";

private List<StatView> views = new List<StatView>(); 

public Resource score { get; private set; }

// --- MonoBehaviour ---

private void OnEnable() {}

private void OnDisable() {}

// --- IAnimatedView ---

private void OnScoreTick(float percent) {
    // Scales the fraction to the sound parameter; with the default max of 30, a percent of 0.5
    // sends 15.
    SoundController.I.PlayOneShot(scoreTickSound, "Score Up", percent * scoreTickParamMax);
}

public void SetData(BattleEndData battleData, FightData fightData) {
    score = new Resource(0, -1, false);
    scoreView.SetResource(score);

    // The recon rows read fightData.stats, and Single throws if the wanted stat is missing or
    // appears twice; the same holds for the battle stats below.
    var playerHasRecon = fightData.stats.Length > 0;
    var beastLevel = (int)fightData.beastStats.level;
    var showStats = new List<ShowStat>();
    
    // Component list
    showStats.Add(new ShowStat { label = successLabel, value = 100 });
    if (playerHasRecon) {
        showStats.Add(new ShowStat { label = reconLabel, value = fightData.stats.Single(s => s.id == StatId.BeastTraitsDiscovered).amount });
        showStats.Add(new ShowStat { label = poolLabel, value = fightData.stats.Single(s => s.id == StatId.CrystalsLeft).amount });
    }
    showStats.Add(new ShowStat { label = coresLabel, value = battleData.stats.Single(s => s.id == StatId.CoresDestroyed).amount });
    showStats.Add(new ShowStat { label = parLabel, value = battleData.stats.Single(s => s.id == StatId.UnderPar).amount });

    // View spawning
    foreach (var stat in showStats) {
        var view = statViewPool.Spawn<StatView>();
        view.SetData(stat.label, stat.value, beastLevel);
        // Assigned rather than added, so a pooled view that is spawned again reports only to this
        // list.
        view.onScoreRevealed = OnShownScoreToAdd;
        views.Add(view);
    }
}


void OnShownScoreToAdd(int addScore) {
    score.Gain(addScore, false);
}

public async Task Show(CancellationToken cancellationToken) {
    foreach (var view in views) {
        await view.Show(cancellationToken);
    }
}

public void Skip() {
    foreach (var view in views) {
        view.Skip();
    }
}
        
private class ShowStat {
    public string label;
    public int value;
}
}
}
