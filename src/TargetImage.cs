using UnityEngine;

/// <summary>
/// Aim crosshair: aim mode is on while it is enabled.
/// </summary>
public class TargetImage : MonoBehaviour
{
    public static bool IsAimModeOn { get; private set; }

    private void OnEnable()
    {
        IsAimModeOn = true;
    }

    private void OnDisable()
    {
        IsAimModeOn = false;
    }
}
