using UnityEngine;

/// <summary>
/// Gives its object a short scale "pop": Pop grows it to popScale and back over duration (unscaled
/// time, so it also runs while the game is paused). Global, since its users do not all import
/// Galnefen.
/// </summary>
public class CanvasPopper : MonoBehaviour
{
    const float popScale = 1.2f;
    const float duration = 0.2f;

    Vector3 baseScale;
    float elapsed = -1f;

    public void Pop()
    {
        if (elapsed < 0f)
        {
            baseScale = transform.localScale;
        }
        elapsed = 0f;
    }

    void Update()
    {
        if (elapsed < 0f)
        {
            return;
        }
        elapsed += Time.unscaledDeltaTime;
        float t = Mathf.Clamp01(elapsed / duration);
        transform.localScale = baseScale * Galnefen.VoHelp.ReturnLerp(1f, popScale, t);
        if (t >= 1f)
        {
            elapsed = -1f;
        }
    }
}
