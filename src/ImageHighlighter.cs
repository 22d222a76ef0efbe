/*
 * Pulses an Outline on the object's Image in a triangle wave of alpha, on unscaled time so the
 * pulse keeps running while the game is paused. InitImageHighLighter has to run before the first
 * Update. It creates the Outline and stores the Image's color, which OnDestroy restores while
 * removing the outline.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// мигающий тригонометрией outline для картинки, подключается динамически в outline ставим нужные цвета
/// </summary>
public class ImageHighlighter : MonoBehaviour
{
    [SerializeField]
    Color highlightColor = Color.white;
    Image targetImage;

    [SerializeField]
    int outlineOffset;
    [SerializeField]
    float frequency;

    float amplitude = 2f;
    float time = 0;
    Color origColor = Color.white;
    Outline outline;

    private void Update()
    {
        time += Time.unscaledDeltaTime;
        float phase = Mathf.Repeat(time * frequency, amplitude);


        // With amplitude 2 the phase runs from 0 to 2. Alpha rises from 0 to 1 over phase 0 to 1,
        // then falls back; for example, phase 1.5 gives 0.5.
        float alpha = (phase < amplitude / 2) ? phase * 2 / amplitude : 2 - phase * 2 / amplitude;

        outline.effectColor = new Color(highlightColor.r, highlightColor.g, highlightColor.b, alpha);
    }

    private void OnDestroy()
    {
        targetImage.color = origColor;
        Destroy(outline);
    }

    public void InitImageHighLighter(Color color, int outlineOffset, float frequency)
    {
        if (targetImage == null)
        {
            targetImage = GetComponent<Image>();
            origColor = targetImage.color;
        }

        if (outline == null)
        {
            outline = gameObject.AddComponent<Outline>();
        }
        outline.effectColor = color;
        outline.effectDistance = new Vector2(outlineOffset, -outlineOffset);
        highlightColor = color;
        this.frequency = frequency;

    }
}
