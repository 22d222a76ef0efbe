/*
 * Adds a green outline to its object while enabled and pulses the outline's alpha with a cosine on
 * fixed time; disabling or destroying the component removes the outline.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

/// <summary>
/// делает мигающий эффект на обьект с иконкой
/// </summary>
public class HighlightingImage : MonoBehaviour
{
    float _time = 0f;
    private NicerOutline _nicerOutline;
    float _imageFlashingFrequency = 10f;
    private void OnEnable()
    {
        _nicerOutline = gameObject.AddComponent<UnityEngine.UI.Extensions.NicerOutline>();
        _nicerOutline.effectColor = new Color(0f, 1f, 0f, 1.0f);
        _nicerOutline.effectDistance = new Vector2(2f, -2f);
    }

    private void FixedUpdate()
    {
        // Alpha is 0.5 + cos(10t)/2, swinging between 0 and 1 about every 0.63 seconds of fixed
        // time.
        _nicerOutline.effectColor = new Vector4(_nicerOutline.effectColor.r, _nicerOutline.effectColor.g, _nicerOutline.effectColor.b, 0.5f + Mathf.Cos(_time * _imageFlashingFrequency) / 2f);
        _time += Time.fixedDeltaTime;
    }

    private void OnDisable()
    {
        Destroy(_nicerOutline);
    }


}
