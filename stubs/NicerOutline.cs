// Stands in for UI Extensions' NicerOutline: an outline effect with colour and distance, like Outline.
namespace UnityEngine.UI.Extensions
{
    public class NicerOutline : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }
}
