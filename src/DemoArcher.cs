using UnityEngine;

/// <summary>
/// The shooting range's archer; its cone shows how far its shots stray at the target.
/// </summary>
public class DemoArcher : MonoBehaviour
{
    public Transform target;
    public Transform cone;

    private ArcherSettings settings;

    public void UpdateSettings()
    {
        settings = SimulationSettings.Instance.archerFormationSettings;
    }

    public void SetupCone()
    {
        cone.localPosition = Vector3.zero;
        cone.LookAt(target);
        UpdateConeDimensions();
    }

    /// <summary>
    /// The cone is as wide and high as the spread of the aim error at the target, and reaches it.
    /// </summary>
    public void UpdateConeDimensions()
    {
        float distance = Vector3.Distance(transform.position, target.position);
        // A lone archer faces its target, so its shots have no arc.
        Vector2 error = settings.GetAimError(distance, 0f);
        cone.localScale = new Vector3(2 * distance * Mathf.Tan(error.x * Mathf.Deg2Rad), 2 * distance * Mathf.Tan(error.y * Mathf.Deg2Rad), distance);
    }
}
