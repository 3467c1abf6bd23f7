/*
 * Assembles the ordered reveal sequence for a won fight. It fills the beast heading, hands each
 * sub-view its end-of-battle data, and groups the views into result, renown, motes and companion
 * phases, published through revealPhases for a caller to play phase by phase. Renown setup reads
 * the score that the stats list creates, so the stats list has to be filled first.
 */
using System.Collections.Generic;
using UnityEngine;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Shared;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Scoring {

public class ScoringWinView : MonoBehaviour {

[SerializeField, Cached] private TextView beastText;
[SerializeField] private CanvasGroupFader resultFader;
[SerializeField] private StatsListView battleStats;
[SerializeField] private ScoringRenownView renownView;
[SerializeField] private ScoringCompanionView companionView;
[SerializeField] private CollectedMotesView collectedMotesView;

public List<List<IAnimatedView>> revealPhases { get; private set; }
/// <summary>
/// Reads renownView, so it only has meaning after Show has given renownView its data.
/// </summary>
public int gainedRenown => renownView.gainedRenown.amount;

public void Show(SceneData sceneData) {
    gameObject.SetActive(true);

    var endData = sceneData.GetData<BattleEndData>();
    var fightData = sceneData.GetData<FightData>();

    var beastName = fightData.beastIdentity.displayName;
    beastText.SetArguments(beastName, fightData.beastStats.level.amount);

    // Result phase
    var resultPhase = new List<IAnimatedView>();
    battleStats.SetData(endData, fightData);
    resultPhase.Add(resultFader);
    resultPhase.Add(battleStats);

    // Renown phase
    var renownPhase = new List<IAnimatedView>();
    // Depends on battleStats.SetData above having replaced battleStats.score; moving this line
    // earlier would pass the previous score.
    renownView.SetData(GlobalGameData.I.avatarData, battleStats.score);
    renownPhase.Add(renownView);

    // Motes phase
    var motePhase = new List<IAnimatedView>();
    collectedMotesView.SetData(endData);
    motePhase.Add(collectedMotesView);

    // Companion phase
    var companionPhase = new List<IAnimatedView>();
    companionView.Setup(endData.endCondition);
    companionPhase.Add(companionView);

    // Assemble data
    revealPhases = new List<List<IAnimatedView>>();
    revealPhases.Add(resultPhase);
    revealPhases.Add(renownPhase);
    revealPhases.Add(motePhase);
    revealPhases.Add(companionPhase);
}
}

}
