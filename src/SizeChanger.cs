/*
 * Scales its object uniformly, either once to a target or back and forth in a loop on unscaled
 * time, and puts the original scale back when destroyed.
 */
using UnityEngine;

/// <summary>
/// меняет размер обьекта и может его анимировать 
/// </summary>
public class SizeChanger : MonoBehaviour
{
    public bool animated = false;
    public float targetSize = 1.5f;
    float origSize;
    float currentSize;
    float time;

    private void Update()
    {
        if (animated)
        {
            time += Time.unscaledDeltaTime;
            // One cycle lasts twice targetSize seconds. For example, targetSize 1.5 gives 1.5 s
            // growing from origSize toward a scale of 1.5 and 1.5 s shrinking back.
            float cycleTime = Mathf.Repeat(time, targetSize * 2);
            if (cycleTime < targetSize)
            {
                currentSize = Mathf.Lerp(origSize, targetSize, cycleTime / targetSize);
            }
            else
            {
                cycleTime = 2 * targetSize - cycleTime;
                currentSize = Mathf.Lerp(origSize, targetSize, cycleTime / targetSize);
            }


            transform.localScale = new Vector3(currentSize, currentSize, currentSize);
        }
    }

    public void Destroy()
    {
        transform.localScale = new Vector3(origSize, origSize, origSize);
        Destroy(this);
    }

    private void OnDestroy()
    {
        transform.localScale = new Vector3(origSize, origSize, origSize);
    }

    public void InitSizeChanger(float targetSize, bool animated)
    {

        // origSize is read only while it is still 0, so re-initialising keeps the first scale
        // rather than an already changed one.
        if (origSize == 0)
        {
            origSize = transform.localScale.x;
        }
        this.targetSize = targetSize;
        this.animated = animated;
        // Only the parameter is multiplied. The one-off scale is relative to the original, while
        // the animation lerps toward the unmultiplied field.
        targetSize *= origSize;
        currentSize = origSize;
        if (!animated)
        {
            transform.localScale = new Vector3(targetSize, targetSize, targetSize);
        }
        time = 0;
    }
}
