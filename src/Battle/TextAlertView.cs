/*
 * Animates a text alert's font size and alpha along curves over animTime, then hides it. ShowAlert
 * starts this animation and returns after awaitTime without waiting for it to finish.
 */
using DG.Tweening;
using System.Collections;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using UnityEngine.Serialization;
using Galnefen;

namespace BeastBreaker.Battle
{
using TMP_Text = TMPro.TMP_Text;

public class TextAlertView : MonoBehaviour
{
    // references
    [SerializeField]
    public AnimationCurve sizeCurve;

    [SerializeField]
    public AnimationCurve alphaCurve;

    [SerializeField]
    public TMP_Text textField;

    // data

    [Range(0f, 1.5f)]
    public float awaitTime = .1f;

    [Range(.1f, 2.5f)]
    public float animTime = .1f;

    public float maxFontSize = 200;

    // To be used like so: await view.ShowAlert()
    public async Task ShowAlert()
    {
        gameObject.SetActive(true);

        StartAnimateCoroutine();
        await Await.Seconds(awaitTime);
    }

    int animId;

    public async void StartAnimateCoroutine()
    {
        await StartCoroutine(AnimateCo());
    }

    IEnumerator AnimateCo()
    {
        // Each start takes a new id. An older run that sees a different id stops after its current
        // frame and leaves the object active for the newer run.
        animId++;
        int id = animId;

        float t = 0;
        while (t < animTime)
        {
            t += Time.deltaTime;
            // Progress runs from 0 to 1: with animTime 0.5 and t 0.25, p is 0.5 and the maximum
            // font size is maxFontSize times sizeCurve at 0.5.
            float p = Mathf.Clamp01(t / animTime);
            textField.fontSizeMax = maxFontSize * sizeCurve.Evaluate(p);
            textField.color = textField.color.HardAlpha(alphaCurve.Evaluate(p));
            yield return null;

            if (id != animId)
            {
                yield break;
            }
        }

        gameObject.SetActive(false);
    }
}
}
