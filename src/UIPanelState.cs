/// <summary>
/// The UI panel GTAUIManager shows.
/// </summary>
public enum UIPanelState
{
    move,
    fight,
    inCar,
    universal,
    character,
    bck,
    missionComplete,
    missionAccept,
    fly,
    mapWindow
}
