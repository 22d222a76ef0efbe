/*
 * Base for UI elements that GTAUIManager finds by uiType. The jump and highlight methods do
 * nothing here and are overridden by subclasses that track the Jumping and Highlighted flags.
 */
using UnityEngine;

/// <summary>
/// при добовлении на обьект UI,его можно будет подсвечивать,двигать,анимировать...
/// </summary>
public class UIManagebleElement : MonoBehaviour
{
    public UIElementType type;
    public bool Jumping { get; protected set; }
    public bool Highlighted { get; protected set; }
    public UIElement uiType;

    public virtual void StartJumping(float targetSize, bool animated)
    {
    }

    public virtual void StartHighlighting(Color color, int outlineOffset, float frequency)
    {
    }

    public virtual void StopJumping()
    {
    }

    public virtual void StopHighlighting()
    {
    }
}
