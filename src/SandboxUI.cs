/*
 * A sandbox sidebar that slides in from the right edge and spawns meninos. OnEnable wires nine
 * spawn buttons (three types by three colors) and a destroy-all button, and OnDisable unhooks the
 * same handlers. Advance chooses shown or hidden from the mouse x position and whether GrabHandler
 * holds a menino, then lerps the sidebar toward that spot. Update only calls Advance when
 * DEBUG_AutoUpdate is set; otherwise the owner must call it. Each spawn places a menino at
 * Vector3.forward and hands it straight to GrabHandler.
 */
using UnityEngine;

public class SandboxUI : MonoBehaviour
{
    public bool DEBUG_AutoUpdate;

    public RectTransform sidebar;

    [Header("Buttons")]
    public SimpleButton circleRedButton;
    public SimpleButton circleWhiteButton;
    public SimpleButton circleBlueButton;

    public SimpleButton triangleRedButton;
    public SimpleButton triangleWhiteButton;
    public SimpleButton triangleBlueButton;
    
    public SimpleButton squareRedButton;
    public SimpleButton squareWhiteButton;
    public SimpleButton squareBlueButton;

    public SimpleButton destroyAllMeninosButton;

    public float showThreshold = 50f; // Distance from right edge to show
    /// <summary>
    /// Used as a per-second Lerp factor. At 500, any frame longer than 2 ms clamps it to 1 (60 fps
    /// gives 8.3), so the sidebar reaches its target in one frame.
    /// </summary>
    public float hideSpeed = 500f; // Animation speed
    public Vector2 sidebarHiddenPosition;
    public Vector2 sidebarShownPosition;

    private bool isShowing;

    public void OnEnable()
    {
        // The sidebar starts hidden each time this component is enabled.
        sidebar.anchoredPosition = sidebarHiddenPosition;

        // Each += is paired with a -= in OnDisable, so re-enabling does not stack duplicate
        // handlers.
        circleRedButton.onClick += SpawnRedCircle;
        circleWhiteButton.onClick += SpawnWhiteCircle;
        circleBlueButton.onClick += SpawnBlueCircle;

        triangleRedButton.onClick += SpawnRedTriangle;
        triangleWhiteButton.onClick += SpawnWhiteTriangle;
        triangleBlueButton.onClick += SpawnBlueTriangle;

        squareRedButton.onClick += SpawnRedSquare;
        squareWhiteButton.onClick += SpawnWhiteSquare;
        squareBlueButton.onClick += SpawnBlueSquare;

        destroyAllMeninosButton.onClick += DestroyAllMeninos;
    }

    public void OnDisable()
    {
        circleRedButton.onClick -= SpawnRedCircle;
        circleWhiteButton.onClick -= SpawnWhiteCircle;
        circleBlueButton.onClick -= SpawnBlueCircle;

        triangleRedButton.onClick -= SpawnRedTriangle;
        triangleWhiteButton.onClick -= SpawnWhiteTriangle;
        triangleBlueButton.onClick -= SpawnBlueTriangle;

        squareRedButton.onClick -= SpawnRedSquare;
        squareWhiteButton.onClick -= SpawnWhiteSquare;
        squareBlueButton.onClick -= SpawnBlueSquare;

        destroyAllMeninosButton.onClick -= DestroyAllMeninos;
    }

    void Update()
    {
        if (DEBUG_AutoUpdate)
        {
            Advance();
        }
    }

    void SpawnMenino(MeninoType type, OpinionColor opinionColor)
    {
        var menino = AppManager.instance.game.InstantiateMenino(Vector3.forward, type, opinionColor);

        // The new menino goes to the cursor at once; because GrabHandler then holds it, the next
        // Advance hides the sidebar.
        GrabHandler.Instance.GrabMenino(menino, true);
    }

    public void Advance()
    {
        Vector2 mousePos = Input.mousePosition;

        // Check if cursor is near the right edge
        if (mousePos.x >= Screen.width - showThreshold && !isShowing && ! GrabHandler.Instance.HasMenino())
        {
            ShowSidebar();
        }
        else if (mousePos.x < Screen.width - sidebar.rect.width && isShowing || GrabHandler.Instance.HasMenino())
        {
            HideSidebar();
        }

        // Smoothly move sidebar
        Vector2 targetPosition = isShowing ? sidebarShownPosition : sidebarHiddenPosition;
        // The sidebar moves toward shownPosition or hiddenPosition depending on isShowing.
        sidebar.anchoredPosition = Vector2.Lerp(sidebar.anchoredPosition, targetPosition, hideSpeed * Time.deltaTime);
    }

    void ShowSidebar()
    {
        isShowing = true;
    }

    void HideSidebar()
    {
        isShowing = false;
    }

    void SpawnRedCircle()
    {
        SpawnMenino(MeninoType.Circle, OpinionColor.Red);
    }

    void SpawnWhiteCircle()
    {
        SpawnMenino(MeninoType.Circle, OpinionColor.White);
    }

    void SpawnBlueCircle()
    {
        SpawnMenino(MeninoType.Circle, OpinionColor.Blue);
    }

    void SpawnRedTriangle()
    {
        SpawnMenino(MeninoType.Triangle, OpinionColor.Red);
    
    }

    void SpawnWhiteTriangle()
    {
        SpawnMenino(MeninoType.Triangle, OpinionColor.White);
    }

    void SpawnBlueTriangle()
    {
        SpawnMenino(MeninoType.Triangle, OpinionColor.Blue);
    }

    void SpawnRedSquare()
    {
        SpawnMenino(MeninoType.Square, OpinionColor.Red);
    }

    void SpawnWhiteSquare()
    {
        SpawnMenino(MeninoType.Square, OpinionColor.White);
    }

    void SpawnBlueSquare()
    {
        SpawnMenino(MeninoType.Square, OpinionColor.Blue);
    }

    void DestroyAllMeninos()
    {
        AppManager.instance.game.DestroyAllMeninos();
    }
}
