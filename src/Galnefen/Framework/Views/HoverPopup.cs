using UnityEngine;

/// <summary>
/// A popup that follows an anchor: AttachTo picks the transform it sits on, Summon shows it and
/// Dismiss hides it. Global, since its users do not all import Galnefen.
/// </summary>
public class HoverPopup : MonoBehaviour
{
    Transform anchor;

    public void AttachTo(Transform anchor)
    {
        this.anchor = anchor;
        FollowAnchor();
    }

    public void Summon()
    {
        gameObject.SetActive(true);
        FollowAnchor();
    }

    public void Dismiss()
    {
        gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        FollowAnchor();
    }

    void FollowAnchor()
    {
        if (anchor != null)
        {
            transform.position = anchor.position;
        }
    }
}
