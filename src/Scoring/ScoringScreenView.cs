using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using BeastBreaker.Data;
using BeastBreaker.Shared;
using UnityAsync;
using Galnefen;
using Galnefen.Attributes;

namespace BeastBreaker.Scoring {

public class ScoringScreenView : MonoBehaviour {

public Action onContinue;

[SerializeField] private ScoringPinView pinView;
[SerializeField] private ScoringWinView winView;
[SerializeField] private ScoringLoseView loseView;
[SerializeField] private CanvasGroupFader canvasFader;
[SerializeField] private CanvasGroupFader continueFader;
[SerializeField] private ToggleButton continueButton;
[SerializeField] private ToggleButton advanceButton;

public int gainedRenown => didWin ? winView.gainedRenown : 0;

private CancellationTokenSource animationCanceller;
private int onPhase = -1;
private bool didWin;

private List<List<IAnimatedView>> revealPhases => didWin ? winView.revealPhases : loseView.revealPhases;


// --- Unity Methods ---

void OnEnable() {
    pinView.gameObject.SetActive(false);
    winView.gameObject.SetActive(false);
    loseView.gameObject.SetActive(false);

    advanceButton.onConfirm += Advance;
    continueButton.onConfirm += Continue;
}

void OnDisable() {
    advanceButton.onConfirm -= Advance;
    continueButton.onConfirm -= Continue;
}

void Update() {
    var confirm = GalnefenInput.I.IsConfirmButtonDown();
    var cancel = GalnefenInput.I.IsCancelButtonDown();

    if (confirm || cancel) {
        if (pinView.isPlaying || animationCanceller != null) {
            Advance();
        } else if (continueButton.interactable) {
            Continue();
        }
    }
}

// --- Scoring ---

#if UNITY_EDITOR
[ContextMenu("Show Screen")]
void ContextMenuShowScreen() {
    Show(new SceneData()
        .SetData(new FightData {
            beastIdentity = new BeastIdentity {
                displayName = "<Beast>"
            }
        })
        .SetData(new BattleEndData {
            stats = new [] {
                new StatData(StatId.TerrainDamageReceived, 0, StatType.Bad),
                new StatData(StatId.CoresDestroyed, 98, StatType.Good)
            } 
        })
    );
}
#endif

public async Task Show(SceneData sceneData) {
    gameObject.SetActive(true);
    continueButton.interactable = false;

    var fightData = sceneData.GetData<FightData>();
    var battleData = sceneData.GetData<BattleEndData>();

    didWin = battleData.endCondition == EndCondition.BeastDefeated;

    if (didWin) {
        winView.Show(sceneData);
    } else {
        loseView.Show(sceneData);
    }

    await RevealScore();

    continueButton.interactable = true;
}

public async Task ShowPinOnly() {
    gameObject.SetActive(true);
    continueButton.interactable = false;
    const float delay = 0.5f;

    await Await.Seconds(delay);

    await canvasFader.Show();
    await pinView.Resolve(false);
    await continueFader.Show();

    continueButton.interactable = true;
}

public async Task Hide() {
    continueFader.Hide();
    canvasFader.Hide();
}

async Task RevealScore() {
    const float delay = 0.5f;

    await Await.Seconds(delay);

    onPhase  = -1;
    animationCanceller = new CancellationTokenSource();
    try {
        await canvasFader.Show(animationCanceller.Token);
        animationCanceller.Dispose();
    } catch (OperationCanceledException) {
        // Was skipped
    }

    if (didWin) {
        await pinView.Resolve(true);
    }

    for (int index = 0; index < revealPhases.Count; index++) {
        onPhase = index;
        animationCanceller = new CancellationTokenSource();
        try {
            var phase = revealPhases[index];
            foreach (var revealView in phase) {
                await revealView.Show(animationCanceller.Token);
            }
            animationCanceller.Dispose();
        } catch (OperationCanceledException) {
            // Was skipped
        }
    }

    onPhase = onPhase + 1;
    animationCanceller = new CancellationTokenSource();
    try {
        await continueFader.Show(animationCanceller.Token);
        animationCanceller.Dispose();
    } catch (OperationCanceledException) {
        // Was skipped
    }

    // Finished
    animationCanceller = null;
}

void SkipAnimation() {
    if (animationCanceller == null) return;
    animationCanceller.Cancel();
    if (onPhase == -1) {
        canvasFader.Skip();
    } else if (onPhase < revealPhases.Count) {
        foreach (var animatedView in revealPhases[onPhase]) {
            animatedView.Skip();
        }
    } else {
        continueFader.Skip();
    }
}

void Advance() {
    if (pinView.isPlaying) {
        pinView.Advance();
    } else if (animationCanceller != null) {
        SkipAnimation();
    }
}

void Continue() {
    onContinue?.Invoke();
}
}

}
