/*
 * Hides the system cursor and draws a UI image at the mouse position every frame, swapping its
 * sprite among four states. Update switches between click and default from the left button, while
 * other scripts call SetHoverState and SetGrabState. Every change goes through UpdateCursorSprite,
 * which records currentState so each caller only clears the state it set. While a grab is active,
 * the click and hover sprites are blocked. One instance survives scene loads; later copies destroy
 * themselves in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomMouseCursor : MonoBehaviour
{
    public static CustomMouseCursor Instance { get; private set; }

    [Header("Cursor Settings")]
    public Image cursorImage;
    public Sprite defaultSprite;
    public Sprite clickSprite;
    public Sprite hoverSprite;
    public Sprite grabSprite;

    /// <summary>
    /// Set only by SetGrabState; while true, neither Update nor SetHoverState replaces the grab
    /// sprite.
    /// </summary>
    private bool _isGrabbing = false;

    private enum CursorState
    {
        Default,
        Click,
        Hover,
        Grab
    }

    private CursorState currentState = CursorState.Default;

    private void Awake()
    {
        // A second copy destroys its whole GameObject and leaves Instance pointing at the first
        // one.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        Cursor.visible = false;
        UpdateCursorSprite(CursorState.Default);
    }

    private void Update()
    {
        // Follow the mouse position
        cursorImage.transform.position = Input.mousePosition;

        // Update the cursor state based on mouse input; a held grab keeps its sprite
        if (Input.GetMouseButton(0) && !_isGrabbing)
        {
            UpdateCursorSprite(CursorState.Click);
        }
        else if (currentState == CursorState.Click)
        {
            UpdateCursorSprite(CursorState.Default);
        }
    }

    /// <summary>
    /// Called externally to set the cursor to hover state.
    /// </summary>
    /// <param name="isHovering">Whether the cursor is hovering over an interactable object.</param>
    public void SetHoverState(bool isHovering)
    {
        if (isHovering)
        {
            if (!_isGrabbing)
            {
                UpdateCursorSprite(CursorState.Hover);
            }
        }
        else if (currentState == CursorState.Hover)
        {
            UpdateCursorSprite(CursorState.Default);
        }
    }

    public void SetGrabState(bool isGrabbing)
    {
        _isGrabbing = isGrabbing;
        if (isGrabbing)
        {
            UpdateCursorSprite(CursorState.Grab);
        }
        else
        {
            // On release the cursor returns to Default, not Hover, even if it is still over an
            // object; hover returns on the next SetHoverState(true).
            if (currentState == CursorState.Grab)
            {
                UpdateCursorSprite(CursorState.Default);
            }
        }
    }

    private void UpdateCursorSprite(CursorState newState)
    {
        // Makes repeated calls cheap, for example while the button is held across many frames.
        if (currentState == newState) return;

        currentState = newState;

        switch (newState)
        {
            case CursorState.Default:
                cursorImage.sprite = defaultSprite;
                break;
            case CursorState.Click:
                cursorImage.sprite = clickSprite;
                break;
            case CursorState.Hover:
                cursorImage.sprite = hoverSprite;
                break;
            case CursorState.Grab:
                cursorImage.sprite = grabSprite;
                break;
        }
    }
}
