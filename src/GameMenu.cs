using UnityEngine;

/// <summary>
/// The in-game menu canvas.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class GameMenu : MonoBehaviour
{
    public static GameMenu Instance;

    private void Awake()
    {
        Instance = this;
    }
}
