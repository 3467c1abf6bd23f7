using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Text that is shown only while the pointer is over this object: its target (by default the
/// first child) is hidden until hovered. Global, since its users do not all import Galnefen.
/// </summary>
public class HoverText : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject target;

    void Awake()
    {
        if (target == null && transform.childCount > 0)
        {
            target = transform.GetChild(0).gameObject;
        }
        if (target != null)
        {
            target.SetActive(false);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (target != null) target.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (target != null) target.SetActive(false);
    }
}
