/*
 * Turns a UI Image into a hover-reactive button. Pointer enter and exit events set isHovered. Each
 * Update then eases scale and rotation toward either the hover targets or the values saved in
 * Awake, swaps the sprite when a hover sprite exists, and invokes onClick on a left mouse press
 * while hovered.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SimpleButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Image buttonImage;
    bool isHovered = false;

    [Header("Sprite Settings")]
    public Sprite hoverSprite;
    /// <summary>
    /// Taken from the Image in Awake, and can be replaced later through SetSprites.
    /// </summary>
    Sprite defaultSprite;

    [Header("Hover Settings")]
    public Vector3 hoverScale = new Vector3(1.1f, 1.1f, 1f);
    public Vector3 hoverRotation = new Vector3(0f, 0f, 5f);
    public float transitionSpeed = 30f;
    Vector3 originalScale = Vector3.one;
    Quaternion originalRotation = Quaternion.identity;
    Quaternion targetRotation = Quaternion.identity;

    public Action onClick = null;

    private void Awake()
    {
        buttonImage = GetComponent<Image>(); // Ensure the button references an Image

        if (buttonImage == null)
        {
            Debug.LogError("SimpleButton requires an Image component.");
        }
        else
        {
            defaultSprite = buttonImage.sprite; // Store default sprite
        }

        originalScale = transform.localScale; // Save initial scale
        // Stored as a world rotation, to match the world-space rotation that Update lerps.
        originalRotation = transform.rotation; // Save initial rotation
    }

    /// <summary>
    /// The new sprites are not applied here. The next Update applies them, and only if hoverSprite
    /// is non-null.
    /// </summary>
    public void SetSprites(Sprite defaultSprite, Sprite hoverSprite)
    {
        this.defaultSprite = defaultSprite;
        this.hoverSprite = hoverSprite;

    }

    private void Update()
    {
        Vector3 targetScale = (isHovered) ? hoverScale : originalScale;
        // hoverRotation is an absolute Euler rotation, not an offset from originalRotation.
        targetRotation = (isHovered) ? Quaternion.Euler(hoverRotation) : originalRotation;

        // Change sprite if hover sprite exists
        if (hoverSprite)
        {
            buttonImage.sprite = isHovered ? hoverSprite : defaultSprite;
        }

        // Smooth scale and rotation transition
        transform.localScale = Vector3.Lerp(transform.localScale, targetScale, Time.deltaTime * transitionSpeed);
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * transitionSpeed);

        // Click Event
        if (isHovered && Input.GetMouseButtonDown(0))
        {
            if (onClick != null)
                onClick.Invoke();
        }
    }

    public bool IsHovered()
    {
        return isHovered;
    }

    /// <summary>
    /// Public so other code can force the hover state, which drives both the visuals and click
    /// detection.
    /// </summary>
    public void SetHovered(bool hovered)
    {
        isHovered = hovered;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SetHovered(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SetHovered(true);
    }
}
