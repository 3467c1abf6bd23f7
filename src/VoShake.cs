/*
 * Adds camera-style shake to an object by gathering per-frame offsets from any number of
 * concurrent shakes and applying their sum around a stored centre. Timed shakes run a coroutine
 * that adds one curve-shaped sine offset each frame. ShakeInstant adds an offset for the current
 * frame only, so it has to be called every frame to keep shaking. Update writes centre plus the
 * summed offsets and then clears the list. Recenter must be called after other code moves the
 * object, or the next shake snaps it back to the old centre.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Galnefen.Audio;
using BeastBreaker;

public class VoShake : MonoBehaviour
{
    /// <summary>
    /// Rest position that offsets are added to, captured by Recenter.
    /// </summary>
    Vector3 center;

    List<Vector3> offsets;

    /// <summary>
    /// Per-object phases for ShakeInstant so that objects shaking together don't move in lockstep.
    /// </summary>
    float seedRandoX;
    float seedRandoY;

    public void Awake()
    {
        Recenter();

        offsets = new List<Vector3>();

        seedRandoX = UnityEngine.Random.value * 10;
        seedRandoY = UnityEngine.Random.value * 10;
    }

    public void Recenter()
    {
        center = transform.localPosition;
    }

    void Update()
    {
        // With no offsets this frame the position is left untouched.
        if (offsets.Count != 0)
        {
            transform.localPosition = center + GetTotalOffset();

            offsets.Clear();
        }
    }

    public void Shake(ShakeDefinition shakeDef, float magnitude = 1.0f)
    {
        // A zero duration means a single-frame offset instead of a coroutine.
        if (shakeDef.duration == 0)
        {
            ShakeInstant(shakeDef.amplitude * magnitude, shakeDef.frequency, shakeDef.shakeHorizontal, shakeDef.shakeVertical);
        } else
        {
            Shake(shakeDef.amplitude * magnitude, shakeDef.duration, shakeDef.frequency, shakeDef.curve, shakeDef.shakeHorizontal, shakeDef.shakeVertical);
        }
    }

    public void Shake(float amplitude, float duration, float frequency, AnimationCurve curve, bool shakeHorizontal = true, bool shakeVertical = true)
    {
        StartCoroutine(ShakeCo(amplitude, duration, frequency, curve, shakeHorizontal, shakeVertical));
    }

    IEnumerator ShakeCo(float amplitude, float duration, float frequency, AnimationCurve curve, bool shakeHorizontal = true, bool shakeVertical = true)
    {
        // Scaled by the player's shake intensity setting once, when the shake starts.
        var useAmplitude = amplitude * (Galnefen.SettingsController.I.state as BBSettings).game.shakeIntensity;
        
        Vector3 offset = new Vector3();

        // Fresh phases per shake so overlapping shakes don't cancel or double each other exactly.
        var randoX = UnityEngine.Random.value * 10;
        var randoY = UnityEngine.Random.value * 10;

        float t = 0;
        while (t < duration)
        {
            t += Time.deltaTime;

            float a = Mathf.Clamp01(t / duration);

            if (shakeHorizontal)
            {
                offset.x = Mathf.Sin((randoX + t) * frequency) * useAmplitude;
            }
            if (shakeVertical)
            {
                offset.y = Mathf.Sin((randoY + t) * frequency) * useAmplitude;
            }

            // The curve, evaluated at normalised time 0..1, scales the offset, so a curve ending
            // at 0 fades the shake out. Passing through Vector2 drops the z component.
            offset = Vector2.Lerp(Vector2.zero, offset, curve.Evaluate(a));

            offsets.Add(offset);

            yield return null;
        }
    }

    public void ShakeInstant(float amplitude, float frequency, bool shakeHorizontal = true, bool shakeVertical = true)
    {
        var useAmplitude = amplitude * (Galnefen.SettingsController.I.state as BBSettings).game.shakeIntensity;
        
        Vector3 offset = new Vector3();

        if (shakeHorizontal)
        {
            // Uses global time, so repeated calls across frames form one continuous sine wave.
            offset.x = Mathf.Sin((seedRandoX + Time.time) * frequency) * useAmplitude;
        }
        if (shakeVertical)
        {
            offset.y = Mathf.Sin((seedRandoY + Time.time) * frequency) * useAmplitude;
        }

        offsets.Add(offset);
    }

    Vector3 GetTotalOffset()
    {
        Vector3 total = Vector3.zero;

        foreach (Vector3 v in offsets)
        {
            total += v;
        }

        return total;
    }
}
