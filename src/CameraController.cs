/*
 * Orbits the main camera around a target transform using three input actions looked up by name in
 * Start. SetCameraView parents the camera to the target, places it and applies the initial angles.
 * UI_Subscribe then wires mouse movement, scroll and a hold-to-rotate toggle to the rotate and
 * zoom methods. Start must have run before UI_Subscribe or UI_Unsubscribe, since the action fields
 * are only filled there.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CameraController : MonoBehaviour
{
  public int initialHorizontalRotation;
  public int initialVerticalRotation;


  public Transform target;
  public float cameraDistance = 6f;
  public float minCameraDistance = 3f;
  public float maxCameraDistance = 10f;
  public float cameraRotationSpeed = 30f;
  public float cameraZoomSpeed = 1f;

  public InputActionAsset input;
  InputAction MouseDelta;
  InputAction RotateToggle;
  InputAction Scroll;
  bool rotateEnabled = false;

  void Start()
  {
    if (target == null)
    {
      target = transform;
    }

    MouseDelta = input.FindAction("Mouse Move");
    RotateToggle = input.FindAction("Rotate Toggle");
    Scroll = input.FindAction("Scroll");

    MouseDelta.Enable();
    RotateToggle.Enable();
    Scroll.Enable();
  }

  public void SetCameraView()
  {
    Camera.main.transform.parent = target;
    // Every call starts from the same pose on the world right axis, so the initial angles below
    // are measured from that fixed point.
    Camera.main.transform.position = target.position + Vector3.right * cameraDistance;
    Camera.main.transform.LookAt(target.position);

    RotateCamera(initialHorizontalRotation, Vector3.up);
    RotateCamera(-initialVerticalRotation, Camera.main.transform.right);

    rotateEnabled = false;
  }

  public void RotateCamera(float degrees, Vector3 axis)
  {
    // RotateAround moves and turns the camera by the same rotation, so a camera that was facing
    // the target still faces it.
    Camera.main.transform.RotateAround(target.position, axis, degrees);
  }

  public void RotateLeft()
  {
    RotateLeft(cameraRotationSpeed);
  }

  public void RotateLeft(float degrees)
  {
    RotateCamera(degrees, Vector3.up);
  }

  public void RotateRight()
  {
    RotateRight(cameraRotationSpeed);
  }

  public void RotateRight(float degrees)
  {
    // Right is a negative turn about world up, the mirror of RotateLeft.
    RotateCamera(-degrees, Vector3.up);
  }

  public void RotateUp()
  {
    RotateCamera(cameraRotationSpeed, Camera.main.transform.right);
  }

  public void RotateUp(float degrees)
  {
    RotateCamera(degrees, Camera.main.transform.right);
  }

  public void RotateDown()
  {
    RotateCamera(-cameraRotationSpeed, Camera.main.transform.right);
  }

  public void LookAt(Vector3 target)
  {
    Camera.main.transform.LookAt(target);
  }

  public void ScrollCamera(float value)
  {
    // Distance is measured to the target, while the step is taken along the camera's forward. Each
    // call moves at most one unit, and only what remains up to the limit: at distance 3.4 with a
    // minimum of 3 it moves 0.4.
    float distance = (Camera.main.transform.position - target.position).magnitude;

    if (value > 0)
    {
      if (distance > minCameraDistance)
      {
        float temp = Mathf.Clamp(distance - minCameraDistance, 0, 1); // Prevents swerving past minimum when mouse is in non-static position inside zoom zone
        Camera.main.transform.position += Camera.main.transform.forward * temp;
      }
    }
    else if (value < 0)
    {
      if (distance < maxCameraDistance)
      {
        float temp = Mathf.Clamp(maxCameraDistance - distance, 0, 1); // Prevents swerving past maximum when mouse is in non-static position inside zoom zone
        Camera.main.transform.position -= Camera.main.transform.forward * temp;
      }
    }
  }

  public void UI_ScrollCamera(InputAction.CallbackContext context)
  {
    ScrollCamera(context.ReadValue<float>());
  }

  public void UI_RotateCamera(InputAction.CallbackContext context)
  {
    // Vertical mouse movement pitches about the camera's right axis and horizontal movement yaws
    // about world up.
    if (!rotateEnabled) return;

    Vector2 movement = context.ReadValue<Vector2>();

    RotateUp(-movement.y);
    RotateLeft(movement.x);
  }

  public void UI_ToggleScroll(InputAction.CallbackContext context)
  {
    // Bound to both performed and canceled; canceled arrives with performed false, so rotation is
    // on only while the toggle is held.
    rotateEnabled = context.performed;
  }

  public void UI_Subscribe()
  {
    MouseDelta.performed += UI_RotateCamera;
    Scroll.performed += UI_ScrollCamera;
    RotateToggle.performed += UI_ToggleScroll;
    RotateToggle.canceled += UI_ToggleScroll;
  }

  public void UI_Unsubscribe()
  {
    MouseDelta.performed -= UI_RotateCamera;
    Scroll.performed -= UI_ScrollCamera;
    RotateToggle.performed -= UI_ToggleScroll;
    RotateToggle.canceled -= UI_ToggleScroll;
  }
}
