/*
 * Tints this object's child meshes with the colours raised by the linked tile, through one
 * material copy that all of them share and that is destroyed with the object.
 */
using UnityEngine;

public class CoarseCollider : MonoBehaviour
{
  public Tile3D tile;
  Material material;

  void Awake()
  {
    var renderers = GetComponentsInChildren<MeshRenderer>();
    material = Instantiate(renderers[0].sharedMaterial);
    tile.OnColorChange += UpdateColor;

    foreach (var renderer in renderers)
    {
      renderer.material = material;
    }
  }

  void OnDestroy()
  {
    tile.OnColorChange -= UpdateColor;
    Destroy(material);
  }

  void UpdateColor(Color color)
  {
    material.color = color;
  }
}
