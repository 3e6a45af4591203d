using UnityEngine;

/// <summary>
/// The game's screen effects.
/// </summary>
public class EffectsManager : MonoBehaviour
{
    public static EffectsManager instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Whether a world point lies in Camera.main's view, widened by the margins (fractions of the
    /// view).
    /// </summary>
    public bool IsInView(Vector3 position, float marginX, float marginY)
    {
        Vector3 viewport = Camera.main.WorldToViewportPoint(position);
        return viewport.x >= -marginX && viewport.x <= 1 + marginX &&
               viewport.y >= -marginY && viewport.y <= 1 + marginY;
    }
}
