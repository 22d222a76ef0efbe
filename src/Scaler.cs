/*
 * Pulses a UI element by moving its RectTransform scale back and forth between minScale and
 * maxScale at _speed units per unscaled second. Because the time is unscaled, it keeps animating
 * while the game is paused. The direction flips once the x component reaches the bound it is
 * moving toward.
 */
using UnityEngine;

public class Scaler : MonoBehaviour
{
    private RectTransform rectTransform;

    private enum TypeScaling
    {
        Forward,
        Backward
    }

    [SerializeField]
    private TypeScaling typeScaling;
    [SerializeField]
    private float _speed = 0.18f;
    [SerializeField]
    private float maxScale = 1.05f;
    [SerializeField]
    private float minScale = 1.0f;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {

        switch (typeScaling)
        {
            case TypeScaling.Backward:
                rectTransform.localScale = Vector3.MoveTowards(rectTransform.localScale, minScale * Vector3.one,
                    Time.unscaledDeltaTime * _speed);
                if(rectTransform.localScale.x <= minScale)
                    typeScaling = TypeScaling.Forward;
                break;
            case TypeScaling.Forward:
                rectTransform.localScale = Vector3.MoveTowards(rectTransform.localScale, maxScale * Vector3.one,
                    Time.unscaledDeltaTime * _speed);
                if (rectTransform.localScale.x >= maxScale)
                    typeScaling = TypeScaling.Backward;
                break;
        }
    }
}
