/*
 * One field cell: it places and sizes itself from the shared cell dimensions and its coords, shows
 * body state on its inset, and forwards colour changes and hits. The colour setters raise
 * OnColorChange, which listeners such as CoarseCollider use to tint the knight. ShootKnight passes
 * hits to the parent cell's knight.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tile3D : MonoBehaviour
{
  public delegate void ColorChange(Color color);
  public GameObject tileBase;
  public GameObject tileInset;
  public GameObject knightContainer;
  MeshRenderer outlineRenderer;
  MeshRenderer insetRenderer;
  Collider tileCollider;

  public (int x, int y) coords;

  public Cell parentCell;

  public ColorChange OnColorChange;


  void Start()
  {
    insetRenderer.material = Instantiate(insetRenderer.material);
  }

  private void Awake()
  {
    outlineRenderer = tileBase.GetComponent<MeshRenderer>();
    insetRenderer = tileInset.GetComponent<MeshRenderer>();
    tileCollider = tileBase.GetComponent<Collider>();
    // The knight container starts hidden; callers enable it per tile.
    SetKnightCollider(false);
  }

  public void SetKnightColour(Color color)
  {
    OnColorChange?.Invoke(color);
  }

  public void SetBody()
  {
    if (parentCell.body)
    {
      insetRenderer.material.color = Color.black;
    }
    else
    {
      insetRenderer.material.color = Color.white;
    }
  }

  public void SetGreen()
  {
    SetKnightColour(Color.green);
  }
  public void SetBlue()
  {
    SetKnightColour(Color.blue);
  }
  public void SetRed()
  {
    SetKnightColour(Color.red);
  }
  public void SetWhite()
  {
    SetKnightColour(Color.white);
  }
  public void SetYellow()
  {
    SetKnightColour(Color.yellow);
  }

  public void UpdateTransform()
  {
    Vector2 scale = SimulationSettings.Instance.fieldSettings.GetCellDimensions();
    var (x, y) = coords;
    // Tile (x, y) sits x cell widths and y cell lengths from the parent's origin, so (3, 2) with 2
    // by 3 cells lands at (6, 0, 6).
    SetLocation(x * scale.x, y * scale.y);
    SetDimensions(scale);
    if (insetRenderer)
    {
      insetRenderer.material.color = Color.white;
    }
  }

  void SetDimensions(Vector2 scale)
  {
    tileBase.transform.localScale = new Vector3(scale.x, scale.y, 1);
    // The inset is 0.05 smaller on each axis, leaving a thin rim of the base visible as an
    // outline.
    tileInset.transform.localScale = new Vector3(scale.x - 0.05f, scale.y - 0.05f, 1);
  }

  void SetLocation(float x, float z)
  {
    transform.localPosition = new Vector3(x, 0, z);
  }

  public void SetKnightCollider(bool value)
  {
    knightContainer.SetActive(value);
  }

  public Transform GetKnight()
  {
    // The container must have at least one child; the first child is taken as the knight.
    return knightContainer.transform.GetChild(0);
  }

  public void ShootKnight(ArmourPiece armour, float velocity, float angle, Vector3 aimVector)
  {
    parentCell.knight.RegisterHit(armour, velocity, angle, aimVector);
  }
}
