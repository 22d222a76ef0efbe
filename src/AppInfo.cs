using UnityEngine;

/// <summary>
/// Application-wide state; Pause stops the game clock.
/// </summary>
public class AppInfo : MonoBehaviour
{
    public static AppInfo Instance;

    public bool Pause
    {
        get { return Time.timeScale == 0; }
        set { Time.timeScale = value ? 0 : 1; }
    }

    private void Awake()
    {
        Instance = this;
    }
}
