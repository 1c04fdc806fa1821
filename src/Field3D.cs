/*
 * Keeps a pool of tiles on a fixed 2000 by 500 grid; EnableTile creates a tile the first time and
 * DisableTile only hides it. Each frame the cell size is compared with the field settings. On a
 * change, and on UpdateFieldDimensions, it moves the scrum line, resets the archer formations and
 * raises onFieldUpdate, which CameraTrack listens to; only a cell-size change also re-lays the
 * tiles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(CameraTrack))]
public class Field3D : MonoBehaviour {
  public delegate void OnFieldUpdate();

  public Tile3D tileTemplate;

  public int width;
  public int length;
  private int maxWidth;
  private int maxLength;
  public Tile3D[,] tiles;

  FieldSettings settings;

  public OnFieldUpdate onFieldUpdate;

  public LineRenderer scrumLine;

  public Vector2 scale = new Vector2(2f,3f);

  public List<Formation> archerFormations = new List<Formation>();

  private void Awake() {
    tiles = new Tile3D[2000, 500];
    settings = SimulationSettings.Instance.fieldSettings;
    scrumLine = GetComponent<LineRenderer>();
  }

  void Update()
  {
    UpdateTileDimensions();
    GetScrumLine();
  }

  bool CheckTileDimensionChanges()
  {
    Vector2 cellDimensions = settings.GetCellDimensions();
    if (scale != cellDimensions)
    {
      scale = cellDimensions;
      return true;
    }

    return false;
  }

  public Tile3D EnableTile(int x, int y)
  {
    if (tiles[x, y] is null)
    {
      Tile3D tile = Instantiate(tileTemplate, transform);
      tiles[x, y] = tile;
      // maxWidth and maxLength record one past the highest created index, which bounds the scan in
      // DestroyTiles.
      maxWidth = Mathf.Max(maxWidth, x + 1);
      maxLength = Mathf.Max(maxLength, y + 1);
      tile.coords = (x, y);
      tile.UpdateTransform();
      tile.gameObject.SetActive(true);
    }
    else
    {
      // A reused tile is re-laid because the cell size may have changed while it was hidden.
      tiles[x, y].gameObject.SetActive(true);
      tiles[x, y].UpdateTransform();
    }
    return tiles[x, y];
  }

  public void DisableTile(int x, int y)
  {
    Tile3D tile = tiles[x, y];
    if (tile is null) return;
    tile.gameObject.SetActive(false);
  }

  public void UpdateTileDimensions()
  {
    if (!CheckTileDimensionChanges()) return;

    // Every tile inside width by length must already exist, since each one is dereferenced.
    for (int x = 0; x < width; x++)
    {
      for (int y = 0; y < length; y++)
      {
        tiles[x, y].UpdateTransform();
      }
    }

    UpdateScrumLine();
    ResetArchers();
    onFieldUpdate?.Invoke();
  }

  public void UpdateFieldDimensions()
  {
    var (width, length) = settings.GetFieldDimensions();
    this.width = width;
    this.length = length;
    UpdateScrumLine();
    ResetArchers();

    onFieldUpdate?.Invoke();
  }

  public void DestroyTiles()
  {
    if (maxWidth == 0) return;
    for (int x = 0; x < maxWidth; x++)
    {
      for (int y = 0; y < maxLength; y++)
      {
        if (tiles[x, y] is not null) Destroy(tiles[x, y].gameObject);
      }
    }
  }

  public (Vector3 start, Vector3 end) GetScrumLine()
  {
    // The line runs along the far edge of the last row, from five cells left of the field to five
    // cells right of it. With scale (2,3), width 10 and length 20 it goes from (-11, 0, 58.5) to
    // (29, 0, 58.5).
    Vector3 start = new Vector3(-scale.x / 2 - scale.x * 5, 0, (length) * scale.y - scale.y / 2);
    Vector3 end = start + new Vector3((width + 10) * scale.x, 0, 0);

    return (start, end);
  }

  public void UpdateScrumLine()
  {
    var (start, end) = GetScrumLine();
    scrumLine.SetPosition(0, start);
    scrumLine.SetPosition(1, end);
  }

  public void UpdateArcherSettings()
  {
    foreach (var formation in archerFormations)
    {
      formation.UpdateArcherSettings();
    }
  }

  public void ResetArchers()
  {
    foreach (var formation in archerFormations)
    {
      formation.ResetArchers();
    }
  }
}
