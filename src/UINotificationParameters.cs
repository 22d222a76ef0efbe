using UnityEngine;

/// <summary>
/// Where on the screen and how large a notification shows.
/// </summary>
public class UINotificationParameters
{
    /// <summary>
    /// A small line near the top of the screen.
    /// </summary>
    public static readonly UINotificationParameters TopSmall = new UINotificationParameters(new Vector2(0.5f, 0.9f), 24);

    /// <summary>
    /// Fractions of the screen width and height.
    /// </summary>
    public readonly Vector2 screenPosition;
    public readonly int fontSize;

    public UINotificationParameters(Vector2 screenPosition, int fontSize)
    {
        this.screenPosition = screenPosition;
        this.fontSize = fontSize;
    }
}
