/// <summary>
/// Which element of the game UI a UIManagebleElement is; GTAUIManager finds buttons by it.
/// </summary>
public enum UIElement
{
    none,
    questDescription,
    carEnterButton,
    superPowerButton,
    questButton,
    pauseButton,
    aids,
    energy
}
