/*
 * End-of-fight overlay. The canvas group starts invisible and ignores clicks; Show makes it
 * visible and blocking, then plays the text alert that matches how the fight ended.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;
using TMPro;

namespace BeastBreaker.Battle
{
[RequireComponent(typeof(CanvasGroup))]
public class FightOverView : MonoBehaviour
{
    // object references
    [SerializeField]
    TextAlertView diedAlertView;

    [SerializeField]
    TextAlertView rampageAlertView;

    [SerializeField]
    TextAlertView beastDefeated;

    CanvasGroup canvasGroup;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// Awaits only ShowAlert, which returns after that view's awaitTime while its animation may
    /// still be running. A player quit and a beast fleeing share the rampage alert.
    /// </summary>
    public async Task Show(EndCondition endCondition)
    {
        gameObject.SetActive(true);
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        switch (endCondition)
        {
            case EndCondition.AvatarDied:
                await diedAlertView.ShowAlert();
                break;
            case EndCondition.PlayerQuit:
            case EndCondition.BeastFlee:
                await rampageAlertView.ShowAlert();
                break;
            case EndCondition.BeastDefeated:
                await beastDefeated.ShowAlert();
                break;
            default:
                Debug.LogError($"Unimplemented EndCondition {endCondition} in FightOverView");
                break;
        }
    }
}
}
