/*
 * Builds a fixed 13 by 13 tile grid for a target-practice gallery, marks the knight on the centre
 * tile as the target and places an archer around it. Update polls the public scale and the archer
 * distance and rotation, and re-lays tiles or moves the archer only when those values change. The
 * archer cone delegate is assigned after the first placement, so only later placement and setting
 * changes refresh the cone through it.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class DemoField3D : MonoBehaviour {
  public delegate void OnArcherPositionUpdate();
  public Vector2 scale = new Vector2(2f,3f);
  public Tile3D tileTemplate;
  public DemoArcher archer;
  int width;
  int length;

  float lastX;
  float lastY;
  Tile3D[,] tiles;
  public int archerDistance;
  public float archerRotation;
  int lastDist;
  float lastRot;

  Transform target;

  public OnArcherPositionUpdate UpdateArcherCone;
  public Transform cameraHook;
  Vector3 cameraOffset;

  CameraController cam;

  void Start () {
    cam = GetComponent<CameraController>();

    lastX = scale.x;
    lastY = scale.y;

    // -1 forces the first UpdateArcherPosition to run even when the distance and rotation are
    // zero.
    lastDist = -1;
    lastRot = -1;

    width = 13;
    length = 13;

    tiles = new Tile3D[width, length];

    for (int x = 0; x < width; x++)
    {
      for (int y = 0; y < length; y++)
      {
        Tile3D tile = Instantiate(tileTemplate, transform);
        tiles[x, y] = tile;
        tile.coords = (x, y);
        tile.UpdateTransform();
      }
    }

    tileTemplate.gameObject.SetActive(false);

    cameraOffset = cameraHook.localPosition;
    SetupTargetPractice();
  }

  void Update()
  {
    UpdateDimensions();
    UpdateArcherPosition();
  }

  void UpdateDimensions()
  {
    if (lastX == scale.x && lastY == scale.y) return;

    for (int x = 0; x < width; x++)
    {
      for (int y = 0; y < length; y++)
      {
        tiles[x,y].UpdateTransform();
      }
    }

    lastX = scale.x;
    lastY = scale.y;
  }

  void SetupTargetPractice()
  {
    // On a 13-cell grid this enables knight colliders only on cells 5 to 7 of each axis, a 3 by 3
    // block around the centre tile (6,6).
    for(int x = 5; x < width - 5; x++)
    {
      for(int y = 5; y < length - 5; y++)
      {
        tiles[x,y].SetKnightCollider(true);
      }
    }

    target = tiles[(width-1)/2,(length-1)/2].GetKnight();
    archer.transform.parent = target;
    archer.target = target;
    cam.target = target;
    UpdateArcherPosition();
    archer.UpdateSettings();
    archer.SetupCone();

    UpdateArcherCone = archer.UpdateConeDimensions;


    cameraHook.parent = target;
    cameraHook.localPosition = cameraOffset;
    cameraHook.LookAt(target);
  }

  void UpdateArcherPosition()
  {
    if(lastDist == archerDistance && lastRot == archerRotation) return;

    // Puts the archer archerDistance units in front of the target, swings it archerRotation
    // degrees around the target's vertical axis, then turns it to face the target.
    archer.transform.localPosition = target.forward * archerDistance;
    archer.transform.RotateAround(target.position, Vector3.up, archerRotation);
    archer.transform.LookAt(target);
    lastDist = archerDistance;
    lastRot = archerRotation;

    UpdateArcherCone?.Invoke();
  }

  public void UpdateArcherSettings()
  {
    archer.UpdateSettings();
    UpdateArcherCone?.Invoke();
  }

  public void SetGalleryCamera()
  {
    cam.SetCameraView();
    cam.UI_Subscribe();
  }

  public void DisableGalleryCamera()
  {
    cam.UI_Unsubscribe();
  }
}
