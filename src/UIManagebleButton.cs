/*
 * Highlights a button by pulsing the alpha of its frame Image in a triangle wave on unscaled time,
 * and makes it jump by adding a SizeChanger to its own object. The Jumping and Highlighted flags
 * decide whether a call creates an effect or only re-initialises it, and the Stop methods undo it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Наследуется от UIManagebleElement, выделяет кнопку(подсвечивает и анимирует) и снимает выделение
/// </summary>
public class UIManagebleButton : UIManagebleElement
{
    [SerializeField]
    Image frame;
    Color highlightColor = Color.white;
    float frequency;
    float amplitude = 2f;
    float time;
    Color origColor = Color.white;

    private void Awake()
    {
        // Stores the frame's starting color, which StopHighlighting puts back.
        origColor = frame.color;
    }

    private void InitImageHighLighter(Color color, int outlineOffset, float frequency)
    {
        frame.color = color;
        highlightColor = color;
        this.frequency = frequency;
    }

    private void Update()
    {
        if (Highlighted)
        {
            time += Time.unscaledDeltaTime;
            float currentFrequency = Mathf.Repeat(time * frequency, amplitude);


            // With amplitude 2, a full rise and fall of alpha takes 2/frequency seconds; for
            // example, 1 s at frequency 2.
            float resultColor = (currentFrequency < amplitude / 2) ? currentFrequency * 2 / amplitude : 2 - currentFrequency * 2 / amplitude;

            frame.color = new Color(highlightColor.r, highlightColor.g, highlightColor.b, resultColor);

        }
    }

    public override void StartJumping(float targetSize, bool animated)
    {
        if (!Jumping)
        {
            SizeChanger sizeChanger = gameObject.AddComponent<SizeChanger>();
            sizeChanger.InitSizeChanger(targetSize, animated);
            Jumping = true;
        }
        else
        {
            SizeChanger sizeChanger = GetComponent<SizeChanger>();
            sizeChanger.InitSizeChanger(targetSize, animated);
        }
    }

    /// <summary>
    /// time is not reset, so a repeat call changes color and speed without restarting the pulse.
    /// </summary>
    public override void StartHighlighting(Color color, int outlineOffset, float frequency)
    {
        if (!Highlighted)
        {
            InitImageHighLighter(color, outlineOffset, frequency);
            Highlighted = true;
        }
        else
        {
            InitImageHighLighter(color, outlineOffset, frequency);
        }
    }

    public override void StopJumping()
    {
        if (Jumping)
        {
            SizeChanger sizeChanger = GetComponent<SizeChanger>();
            // SizeChanger.Destroy resets the scale before removing itself.
            sizeChanger.Destroy();
            Jumping = false;
        }
    }

    public override void StopHighlighting()
    {
        if (Highlighted)
        {
            frame.color = origColor;
            Highlighted = false;
        }
    }
}
