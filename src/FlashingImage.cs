using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Blinks the Image of its object while present; removing it restores the colour.
/// </summary>
public class FlashingImage : MonoBehaviour
{
    private Image _image;
    private Color _color;
    private float _time;
    private float _frequency = 10f;

    private void Awake()
    {
        _image = GetComponent<Image>();
        _color = _image.color;
    }

    private void Update()
    {
        // Unscaled, so it blinks in paused menus too.
        _time += Time.unscaledDeltaTime;
        _image.color = new Color(_color.r, _color.g, _color.b, _color.a * (0.5f + Mathf.Cos(_time * _frequency) / 2f));
    }

    private void OnDestroy()
    {
        _image.color = _color;
    }
}
