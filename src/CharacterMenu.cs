using UnityEngine;

/// <summary>
/// The character menu with its market panel.
/// </summary>
public class CharacterMenu : MonoBehaviour
{
    public static CharacterMenu Instance;

    [SerializeField]
    private GameObject _marketPanel;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Shows the market panel straight from the game.
    /// </summary>
    public void DirtyOpenMarket()
    {
        _marketPanel.SetActive(true);
    }
}
