using UnityEngine;

/// <summary>
/// Picks a menino up with the left mouse button, carries it with the pointer over the ground and drops
/// it where the button is released.
/// </summary>
public class GrabHandler : MonoBehaviour
{
    public static GrabHandler Instance { get; private set; }

    private Menino heldMenino;
    private Vector3 grabOffset; // Kept between the menino and the pointer while carried

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        if (HasMenino())
        {
            heldMenino.transform.position = PointerOnGround() + grabOffset;

            if (Input.GetMouseButtonUp(0))
            {
                DropMenino();
            }
            return;
        }

        // A held menino that was destroyed leaves the hand empty.
        CustomMouseCursor.Instance.SetGrabState(false);

        Menino hovered = null;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
        {
            hit.collider.TryGetComponent(out hovered);
        }
        CustomMouseCursor.Instance.SetHoverState(hovered != null);

        if (hovered != null && Input.GetMouseButtonDown(0))
        {
            GrabMenino(hovered, false);
        }
    }

    /// <summary>
    /// Takes the menino out of its group and holds it. A menino just spawned from the sidebar goes under
    /// the pointer; one picked from the board keeps its offset from the pointer.
    /// </summary>
    public void GrabMenino(Menino menino, bool moveToPointer)
    {
        heldMenino = menino;
        grabOffset = moveToPointer ? Vector3.zero : menino.transform.position - PointerOnGround();

        menino.LeaveGroup();
        menino.StopMoving();
        menino.SetGrabbed(true);
        menino.transform.position = PointerOnGround() + grabOffset;

        CustomMouseCursor.Instance.SetGrabState(true);
    }

    public bool HasMenino()
    {
        return heldMenino != null;
    }

    void DropMenino()
    {
        heldMenino.SetGrabbed(false);
        heldMenino.ResumeMoving();
        heldMenino = null;

        CustomMouseCursor.Instance.SetGrabState(false);
    }

    /// <summary>
    /// Where the pointer's ray meets the ground plane y = 0.
    /// </summary>
    Vector3 PointerOnGround()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        return ray.GetPoint(-ray.origin.y / ray.direction.y);
    }
}
