using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A block of archers on Field3D, placed across the field and behind the scrum line, facing the
/// knights. Keeps the placement it was given, mirrored if it is the mirror formation.
/// </summary>
public class Formation : MonoBehaviour
{
    public class Archer
    {
        public Transform transform;
        public int arrows;
        // Seconds between shots, and until the next one
        public float reloadTime;
        public float reload;
        public float velocity;
    }

    public GameObject archerTemplate;
    public List<Archer> archers = new List<Archer>();

    public float xPosition;
    public float yPosition;
    public float angle;
    public int rows;
    public int archersPerRow;
    public float xOffset;
    public float yOffset;

    public void SetPlacement(ArcherSettings settings, bool mirrored)
    {
        xPosition = mirrored ? 1 - settings.xPosition : settings.xPosition;
        angle = mirrored ? -settings.angle : settings.angle;
        yPosition = settings.yPosition;
        rows = settings.rows;
        archersPerRow = settings.archersPerRow;
        xOffset = settings.xOffset;
        yOffset = settings.yOffset;
    }

    public void PlaceFormation()
    {
        Field3D field = transform.parent.GetComponent<Field3D>();
        var (start, end) = field.GetScrumLine();
        // The scrum line reaches five cells past either side of the field.
        Vector3 margin = Vector3.right * 5 * field.scale.x;
        transform.localPosition = Vector3.Lerp(start + margin, end - margin, xPosition) + Vector3.forward * yPosition;
        transform.localRotation = Quaternion.Euler(0, 180 + angle, 0);
    }

    /// <summary>
    /// Rows run back from the front rank, each centred on the formation's position.
    /// </summary>
    public void LayoutArchers()
    {
        while (archers.Count > rows * archersPerRow)
        {
            Destroy(archers[archers.Count - 1].transform.gameObject);
            archers.RemoveAt(archers.Count - 1);
        }
        while (archers.Count < rows * archersPerRow)
        {
            GameObject archer = Instantiate(archerTemplate, transform);
            archer.SetActive(true);
            archers.Add(new Archer { transform = archer.transform });
        }

        for (int i = 0; i < archers.Count; i++)
        {
            archers[i].transform.localPosition = new Vector3((i % archersPerRow - (archersPerRow - 1) / 2f) * xOffset, 0, -(i / archersPerRow) * yOffset);
            archers[i].transform.localRotation = Quaternion.identity;
        }
    }

    public void ResetArchers()
    {
        PlaceFormation();
        LayoutArchers();
        foreach (Archer archer in archers)
        {
            archer.arrows = SimulationSettings.Instance.archerFormationSettings.maxArrows;
            archer.reload = 0;
        }
        UpdateArcherSettings();
    }

    /// <summary>
    /// Archers take the chosen draw weights in turn, and a firing speed within the variance of the
    /// average (arrows a minute).
    /// </summary>
    public void UpdateArcherSettings()
    {
        ArcherSettings settings = SimulationSettings.Instance.archerFormationSettings;
        for (int i = 0; i < archers.Count; i++)
        {
            archers[i].velocity = BowManager.GetLaunchVelocity(settings.projectileMassIndex, settings.drawWeightIndex[i % settings.drawWeightIndex.Count]);
            archers[i].reloadTime = 60f / (settings.firingSpeedAvg + Random.Range(-settings.firingSpeedVariance, settings.firingSpeedVariance));
        }
    }
}
