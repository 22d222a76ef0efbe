/*
 * Applies the same effects as UIManagebleButton to a joystick made of two images. Jumping scales
 * the joystick image through a SizeChanger, and highlighting pulses an outline on the frame image
 * through ImageHighlighter. Both components live on those images' objects rather than on this one,
 * and repeat and stop calls look them up there.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Наследуется от UIManagebleElement, для джойстика выделяет его рамку и анимирует сам джойстик
/// </summary>
public class UIManagebleJoystick : UIManagebleElement
{
    [SerializeField]
    Image joystick;
    [SerializeField]
    Image joystickFrame;

    public override void StartJumping(float targetSize, bool animated)
    {
        if (!Jumping)
        {
            // The first call adds the SizeChanger; later calls re-initialise the same one, which
            // keeps its original scale.
            SizeChanger sizeChanger = joystick.gameObject.AddComponent<SizeChanger>();
            sizeChanger.InitSizeChanger(targetSize, animated);
            Jumping = true;
        }
        else
        {
            SizeChanger sizeChanger = joystick.GetComponent<SizeChanger>();
            sizeChanger.InitSizeChanger(targetSize, animated);
        }
    }

    public override void StartHighlighting(Color color, int outlineOffset, float frequency)
    {
        if (!Highlighted)
        {
            ImageHighlighter imageHighlighter = joystickFrame.gameObject.AddComponent<ImageHighlighter>();
            imageHighlighter.InitImageHighLighter(color, outlineOffset, frequency);
            Highlighted = true;
        }
        else
        {
            ImageHighlighter imageHighlighter = joystickFrame.GetComponent<ImageHighlighter>();
            imageHighlighter.InitImageHighLighter(color, outlineOffset, frequency);
        }
    }

    public override void StopJumping()
    {
        if (Jumping)
        {
            SizeChanger sizeChanger = joystick.GetComponent<SizeChanger>();
            sizeChanger.Destroy();
            Jumping = false;
        }
    }

    public override void StopHighlighting()
    {
        if (Highlighted)
        {
            ImageHighlighter imageHighlighter = joystickFrame.GetComponent<ImageHighlighter>();
            // Destroying the ImageHighlighter restores the frame's color and removes its Outline
            // in its OnDestroy.
            Destroy(imageHighlighter);
            Highlighted = false;
        }
    }

}
