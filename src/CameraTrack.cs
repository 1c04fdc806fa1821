/*
 * Flies the main camera around a rectangular field on a closed ring of eight waypoints, and offers
 * a fixed top-down view. Awake reads the field size from the shared field settings and subscribes
 * to the Field3D update event, which resizes the ring. FixedUpdate draws the ring as debug lines
 * and, while autoMove is set, moves the cam rig along it at movespeed. The main camera is parented
 * to that rig, so moving and turning the rig carries the camera.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CameraTrack : MonoBehaviour
{
  public Transform cam;
  private Field3D field;

  private Vector3 centre = Vector3.zero;

  private Vector3 corner;
  public float height = 20f;
  public float cornerPad = 20f;
  public float lengthPad = 40f;
  public float widthPad = 100f;

  public float movespeed;
  [SerializeField] private float width;
  [SerializeField] private float length;

  private Track track = new Track();

  public bool autoMove;

  FieldSettings settings;

  private void FixedUpdate()
  {
    track.DrawTrack(Time.deltaTime);
    Debug.DrawLine(Camera.main.transform.position, centre, Color.red, Time.deltaTime);
    if (autoMove)
    {
      MoveAlongTrack(Time.deltaTime);
    }
  }

  private void Awake()
  {
    field = GetComponent<Field3D>();

    settings = SimulationSettings.Instance.fieldSettings;
    InitializeFieldDimensions();
    field.onFieldUpdate += UpdateFieldDimensions;
  }

  private void OnDestroy()
  {
    field.onFieldUpdate -= UpdateFieldDimensions;
  }

  public void SetCameraFieldRotation()
  {
    track.reset();
    track.UpdateDimensions(this);

    // The main camera takes the rig's place before being parented, then the rig jumps to the first
    // waypoint and carries the camera with it.
    Camera.main.transform.position = cam.transform.position;
    Camera.main.transform.parent = cam;

    cam.transform.position = track.start.position;
    cam.transform.LookAt(centre);
    Camera.main.transform.LookAt(centre);
    autoMove = true;
  }

  public void SetCameraArcherView()
  {
    autoMove = false;
    int width = Screen.width;
    int height = Screen.height;
    float aspectRatio = (float)width / height;
    float horizontalFieldOfView = Camera.main.fieldOfView * aspectRatio;

    // Aims at the middle of the field's width, 50 units short of its far end.
    Vector3 target = corner + Vector3.forward * (length - 50f) + Vector3.right * (this.width / 2f);
    float distance;

    var viewingRadius = 70f;

    // If a 70-unit radius is already wider than the field at this aspect, the radius is fitted
    // vertically: a 60° field of view gives 70 / tan 30°, about 121 units. Otherwise half the
    // width is fitted to the horizontal angle, taken as the vertical angle times the aspect ratio.
    if (this.width < viewingRadius * 2f * aspectRatio)
    {
      distance = viewingRadius / Mathf.Tan(Camera.main.fieldOfView / 2f * Mathf.Deg2Rad);
    }
    else
    {
      distance = this.width / 2f / Mathf.Tan(horizontalFieldOfView / 2f * Mathf.Deg2Rad);
    }

    cam.transform.position = target + (Vector3.up * distance);
    cam.transform.LookAt(target);
  }

  public void DisableAutoMove()
  {
    autoMove = false;
  }

  public void InitializeFieldDimensions()
  {
    var (width, length) = settings.GetFieldDimensions();
    this.width = width * settings.cellWidth;
    this.length = length * settings.cellLength;
    // Tiles are centred on their coordinates, so the outer corner sits half a cell before tile
    // (0,0), and the centre is halfway to the opposite corner.
    this.corner = new Vector3(-settings.cellWidth / 2f, 0, -settings.cellLength / 2f);
    this.centre = Vector3.Lerp(corner, corner + transform.right * this.width + transform.forward * this.length, 0.5f);
    track.UpdateDimensions(this);
  }

  public void UpdateFieldDimensions()
  {
    var (width, length) = settings.GetFieldDimensions();
    this.width = width * settings.cellWidth;
    this.length = length * settings.cellLength;
    this.corner = new Vector3(-settings.cellWidth / 2f, 0, -settings.cellLength / 2f);
    this.centre = Vector3.Lerp(corner, corner + transform.right * this.width + transform.forward * this.length, 0.5f);

    // Progress is read against the old node positions, then reapplied to the resized leg so a
    // camera moving along the track keeps its relative place.
    float progress = track.GetProgress(cam.position);
    track.UpdateDimensions(this);
    if (autoMove) cam.position = track.GetNewPosition(progress);
  }

  private void MoveAlongTrack(float dTime)
  {
    // Spends this step's distance across as many legs as it needs. Each pass moves toward the next
    // waypoint; if it arrives with distance left over, the remainder carries into the next leg. A
    // zero movespeed leaves nothing to move, so the first pass breaks.
    float amountToMove = movespeed * dTime;
    while (true)
    {

      Vector3 target = track.NextPosition();
      float amountMoved = (cam.transform.position - target).magnitude;
      amountMoved = Mathf.Clamp(amountMoved, 0, amountToMove);
      cam.transform.position = Vector3.MoveTowards(cam.transform.position, target, amountToMove);
      if (amountMoved == amountToMove) break;
      amountToMove -= amountMoved;
      track.advance();
    }

    cam.transform.LookAt(centre);
  }

  /// <summary>
  /// across and up are each -1, 0 or 1. Corner waypoints use cornerPad on both axes; mid-side
  /// waypoints use widthPad or lengthPad on their one non-zero axis. For example, width 100, length
  /// 60 and cornerPad 20 put the (1,1) corner at centre + (70, height, 50).
  /// </summary>
  private Vector3 GetTrackPosition(int across, int up)
  {
    float padX, padZ;
    if (across != 0 && up != 0)
    {
      padX = cornerPad;
      padZ = cornerPad;
    }
    else
    {
      padX = widthPad;
      padZ = lengthPad;
    }
    return centre + new Vector3((width / 2f + padX) * across, height, (length / 2f + padZ) * up);
  }

  private class Track
  {

    public Node start;
    public Node current;

    public Track()
    {
      start = new Node(-1, -1);

      // Nodes trace the rectangle from the (-1,-1) corner through the mid-sides and corners, and
      // the last node links back to start to close the loop.
      start.CreateNext(1, 0)
        .CreateNext(1, 0)
        .CreateNext(0, 1)
        .CreateNext(0, 1)
        .CreateNext(-1, 0)
        .CreateNext(-1, 0)
        .CreateNext(0, -1)
        .next = start;

      current = start;
    }

    public Vector3 NextPosition()
    {
      return current.next.position;
    }

    public void advance()
    {
      current = current.next;
    }

    public void reset()
    {
      current = start;
    }

    public float GetProgress(Vector3 camPosition)
    {
      // Fraction of the current leg already covered, as straight distance from the leg's start;
      // GetNewPosition reapplies it after a resize.
      return (camPosition - current.position).magnitude / (current.position - NextPosition()).magnitude;
    }

    public Vector3 GetNewPosition(float progress)
    {
      return Vector3.Lerp(current.position, NextPosition(), progress);
    }

    public void UpdateDimensions(CameraTrack track)
    {
      var temp = start;
      // Starting from start.next and taking eight steps visits every node once and ends on start
      // itself.
      for (int i = 0; i < 8; i++)
      {
        temp = temp.next;
        temp.position = track.GetTrackPosition(temp.posx, temp.posy);
      }
    }

    public void DrawTrack(float time)
    {
      var temp = start;
      bool isRedLine = true;
      Color lineColour;
      for (int i = 0; i < 8; i++)
      {
        // Alternates red and yellow so that neighbouring legs can be told apart.
        lineColour = isRedLine ? Color.red : Color.yellow;
        isRedLine = !isRedLine;
        temp = temp.next;
        temp.DrawLeg(time, lineColour);
      }
    }

    public Vector3 GetForwardNodePosition()
    {
      return start.next.position;
    }
  }

  private class Node
  {
    public Vector3 position;
    public Node next = null;
    public Node last = null;
    public int posx;
    public int posy;

    public Node(int x, int y)
    {
      posx = x;
      posy = y;
    }

    public Node CreateNext(int moveX, int moveY)
    {
      next = new Node(posx + moveX, posy + moveY);
      next.last = this;
      return next;
    }

    public void DrawLeg(float time, Color color)
    {
      Debug.DrawLine(position, next.position, color, time);
    }
  }
}
