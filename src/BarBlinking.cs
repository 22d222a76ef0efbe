/*
 * Pulses the sibling Image's alpha while its fill amount is 0.3 or less, and holds it at full
 * opacity otherwise. Alpha eases toward 1 until it reaches 0.95, then toward 0.4 until it drops to
 * 0.45, flipping directionAlphaLerping at each end. Every changed colour goes to OnChangeColor so
 * listeners can mirror the pulse.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class BarBlinking : MonoBehaviour
{
    private bool directionAlphaLerping;
    private Image m_image;
    private Color changeColor;
    private float speedBlinking = 10f;

    [System.Serializable]
    public class EventChangeColor : UnityEvent<Color>{}
    public EventChangeColor OnChangeColor = new EventChangeColor();

    void Awake()
    {
        m_image = GetComponent<Image>();
    }

    void Start()
    {
        changeColor = m_image.color;
    }

    void Update()
    {
        if (m_image.fillAmount <= 0.3f)
        {
            if (directionAlphaLerping)
            {
                // A factor of deltaTime × 10 closes about a sixth of the gap per frame at 60 fps.
                // Alpha approaches the target without reaching it, so only the 0.95 and 0.45
                // thresholds flip the direction.
                changeColor.a = Mathf.Lerp(changeColor.a, 1, Time.deltaTime * speedBlinking);
                m_image.color = changeColor;
                OnChangeColor.Invoke(changeColor);
                if (changeColor.a >= 0.95f)
                {
                    directionAlphaLerping = false;
                }
            }
            else
            {
                changeColor.a = Mathf.Lerp(changeColor.a, 0.4f, Time.deltaTime * speedBlinking);
                m_image.color = changeColor;
                if (changeColor.a <= 0.45f)
                {
                    directionAlphaLerping = true;
                }
                OnChangeColor.Invoke(changeColor);
            }
        }
        else
        {
            // The reset happens only when alpha differs from 1, so listeners are not notified
            // every frame while the bar stays above the threshold.
            if (changeColor.a != 1)
            {
                directionAlphaLerping = true;
                changeColor.a = 1;
                m_image.color = changeColor;
                OnChangeColor.Invoke(changeColor);
            }
        }
    }
}
