using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Brings window canvases to the front and takes them back.
/// </summary>
public static class UIManager
{
    private static Dictionary<Canvas, int> _oldOrders = new Dictionary<Canvas, int>();

    /// <summary>
    /// Draws the canvas above all other canvases.
    /// </summary>
    public static void SetToFront(Canvas canvas)
    {
        int top = 0;
        foreach (Canvas other in Object.FindObjectsOfType<Canvas>())
        {
            if (other != canvas)
            {
                top = Mathf.Max(top, other.sortingOrder + 1);
            }
        }
        if (!_oldOrders.ContainsKey(canvas))
        {
            _oldOrders[canvas] = canvas.sortingOrder;
        }
        canvas.sortingOrder = top;
    }

    /// <summary>
    /// Gives the canvas back the order it had before SetToFront.
    /// </summary>
    public static void Remove(Canvas canvas)
    {
        int order;
        if (_oldOrders.TryGetValue(canvas, out order))
        {
            canvas.sortingOrder = order;
            _oldOrders.Remove(canvas);
        }
    }
}
