using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mark on the minimap; it blinks while migaet is set.
/// </summary>
[RequireComponent(typeof(Image))]
public class MiniMapMark : MonoBehaviour
{
    public bool migaet;

    private Image _image;
    private float _blinkPeriod = 0.5f;

    private void Awake()
    {
        _image = GetComponent<Image>();
    }

    private void Update()
    {
        _image.enabled = !migaet || Mathf.Repeat(Time.unscaledTime, _blinkPeriod) < _blinkPeriod / 2;
    }
}
