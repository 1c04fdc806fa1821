/*
 * Lets the user pick armour pieces on a knight model by clicking, and moves a camera around it.
 * Awake wires the input callbacks once. OnEnter enables clicking and subscribes the knight and
 * camera UI handlers, and OnExit reverses those steps and hides the object. A click raycasts from
 * the mouse into the scene and keeps one highlighted piece at a time. Mouse movement rotates the
 * camera only while the toggle input is held, and discarding restores the knight's snapshot before
 * returning to the main menu.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class KnightSettingsUI : IGameMenu
{
    public KnightHitMesh knight;
    public InputAction clickAction;
    public InputAction scrollAction;
    public InputAction rotateToggleAction;
    public InputAction mouseMoveAction;
    /// <summary>
    /// Null until the first click that hits a piece; it is the piece that gets cleared when a
    /// different one is picked.
    /// </summary>
    private ArmourPiece highlightedPiece;
    private CameraController cam;
    public IGameMenu mainMenu;

    /// <summary>
    /// Written only by ToggleScroll and read only by RotateCamera.
    /// </summary>
    private bool rotateEnabled = false;

    private void Awake()
    {
        // The camera controller is fetched from the knight's GameObject, so knight must be
        // assigned before Awake runs.
        cam = knight.GetComponent<CameraController>();
        clickAction.performed += Click;
        scrollAction.performed += Scroll;
        mouseMoveAction.performed += RotateCamera;
        rotateToggleAction.performed += ToggleScroll;
        // Both phases go to ToggleScroll, so the flag turns true on performed and back to false on
        // canceled.
        rotateToggleAction.canceled += ToggleScroll;
    }

    public override void OnEnter()
    {
        cam.SetCameraView();
        clickAction.Enable();
        knight.SubscribeAllUI();
        cam.UI_Subscribe();
        knight.InitializeInputs();

    }

    public override void OnExit()
    {
        clickAction.Disable();
        knight.UnsubscribeAllUI();
        cam.UI_Unsubscribe();

        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        clickAction.performed -= Click;
        scrollAction.performed -= Scroll;
        mouseMoveAction.performed -= RotateCamera;
    }

    public void Click(InputAction.CallbackContext context)
    {
        // The ray runs up to 100 units from the main camera through the mouse position. A click
        // that hits nothing, or hits an object without an ArmourPiece, leaves the current
        // highlight as it is.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 100f) && hit.transform.TryGetComponent<ArmourPiece>(out var piece))
        {
            HighlightPiece(piece);
        }
    }

    void HighlightPiece(ArmourPiece piece)
    {
        // The previous highlight is cleared first, so only one piece shows highlighted. Clicking
        // the same piece again clears it and then highlights it again.
        if (highlightedPiece is not null) highlightedPiece.ClearHighlight();
        piece.Highlight();
        highlightedPiece = piece;
    }

    public void Scroll(InputAction.CallbackContext context)
    {
        cam.ScrollCamera(context.ReadValue<float>());
    }

    public void RotateCamera(InputAction.CallbackContext context)
    {
        if (!rotateEnabled) return;

        Vector2 mousePos = context.ReadValue<Vector2>();
        // Y is negated before RotateUp, so an input of (3, 5) calls RotateUp(-5) and then
        // RotateLeft(3).
        cam.RotateUp(-mousePos.y);
        cam.RotateLeft(mousePos.x);
    }

    public void ToggleScroll(InputAction.CallbackContext context)
    {
        // context.performed is true in the performed callback and false in the canceled one.
        rotateEnabled = context.performed;
    }

    public void OnDiscardClicked()
    {
        // The snapshot is reloaded before the switch, so the main menu sees the restored knight.
        knight.ReloadSnapshot();
        GoToMain();
    }

    public void GoToMain()
    {
        SwitchMenu(mainMenu);
    }
}
