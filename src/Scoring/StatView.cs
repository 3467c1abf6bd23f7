/*
 * One scoring row: it fades in, waits for delay seconds, then shows its amount times the beast
 * level and reports that product through onScoreRevealed. Skip ends the fade and forces the reveal
 * if it has not happened yet, so a listener gets the row's product once whether the animation ran
 * or was skipped.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Scoring {

public class StatView : MonoBehaviour, IAnimatedView {

public Action<int> onScoreRevealed;

[SerializeField] private CanvasGroupFader fader;
[SerializeField, Cached] private TextView nameText;
[SerializeField, Cached] private TMPro.TMP_Text amountText;
[SerializeField, FMODUnity.EventRef] private string showSound;
[SerializeField] private float delay = 0.5f;

private string label;
private int value;
private int beastLevel;

private bool scoreRevealed;

public void SetData(string label, int value, int beastLevel) {
    this.label = label;
    this.value = value;
    this.beastLevel = beastLevel;

    nameText.SetString(label);
    amountText.text = $"{value}";
}

public async Task Show(CancellationToken cancellationToken) {
    SoundController.I.PlayOneShot(showSound);
    await fader.Show(cancellationToken);

    await Await.Seconds(delay);

    // A cancelled token means Skip ended this row, and Skip has already revealed it, so the flag
    // check stops a second report.
    if (!scoreRevealed && !cancellationToken.IsCancellationRequested) {
        RevealScore();
    }
}

void RevealScore() {
    amountText.text = $"{value} <color=#00000080>x{beastLevel}</color>";
    // For example, value 98 at beast level 3 shows "98 x3" and reports 294.
    onScoreRevealed?.Invoke(value * beastLevel);
    scoreRevealed = true;
    Debug.Log($"Revealing \"{label}\" scoring category: {value} x {beastLevel} = {value * beastLevel} renown");
}

public void Skip() {
    fader.Skip();
    if (!scoreRevealed) {
        RevealScore();
    }
}
}

}
