/// <summary>
/// Kind of a UIManagebleElement.
/// </summary>
public enum UIElementType
{
    button,
    joystick,
    panel
}
