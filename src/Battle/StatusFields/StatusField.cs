/*
 * Circular area that applies its child effects to the avatar. Awake registers the field with the
 * fight manager and listens for the weapon starting to choose an action. Init sizes the field and
 * leaves it in preview, and Activate makes it live. Each time the avatar begins choosing an action
 * inside a live field, every effect is applied in turn and the field destroys itself, which
 * unregisters it in OnDestroy.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player;
using UnityEngine;

namespace BeastBreaker.Battle.StatusFields
{
public class StatusField : MonoBehaviour
{
    [Header("Data")] 
    public Sprite icon;
    public Color iconColor = Color.white;
    public Color uiColor = Color.white;
    public TooltipData tooltip;
    [Tooltip("This is a child object that's shown when the field is active")] 
    public GameObject visualsParent;

    [Header("References")]
    public CircleCollider2D areaCollider;
    public Transform areaOutlineSprite;
    public SpriteRenderer iconSpriteRenderer;

    StatusFieldEffect[] effects;

    public bool isPreview { get; private set; }
    
    public string displayName => tooltip.GetShortName();
    
    void Awake()
    {
        effects = GetComponentsInChildren<StatusFieldEffect>();
        iconSpriteRenderer.sprite = icon;
        iconSpriteRenderer.color = iconColor;
        FightManager.I.avatar.weapon.onBeginChoosingAction += OnBeginChoosingAction;

        FightManager.I.AddStatusField(this);
    }

    void OnDestroy()
    {
        if (FightManager.I == null)
            return;
        FightManager.I.avatar.weapon.onBeginChoosingAction -= OnBeginChoosingAction;
        FightManager.I.RemoveStatusField(this);
    }

    public void Init(float radius)
    {
        areaCollider.radius = radius;
        // The outline scale is the diameter, so a radius of 1.5 gives a scale of 3 on every axis.
        areaOutlineSprite.localScale = Vector3.one * radius * 2;
        isPreview = true;
        areaOutlineSprite.gameObject.SetActive(false);
        if (visualsParent != null)
            visualsParent.SetActive(false);
    }

    public void Activate()
    {
        isPreview = false;
        areaOutlineSprite.gameObject.SetActive(true);
        if (visualsParent != null) 
            visualsParent.SetActive(true);
    }

    async Task TryApply(BeastBreaker.Player.Avatar target)
    {
        if (isPreview)  // don't apply preview fields yet
            return;
            
        // A single point, the avatar's transform position, is tested against the circle.
        if (areaCollider.OverlapPoint(target.transform.position))
        {
            foreach (StatusFieldEffect effect in effects)
            {
                // Effects are awaited one after another in the order GetComponentsInChildren
                // returned them, so each one finishes before the next starts.
                await effect.Apply(target);
            }
            Destroy(gameObject);
        }
    }

    async Task OnBeginChoosingAction()
    {
        await TryApply(FightManager.I.avatar);
    }
}
}
