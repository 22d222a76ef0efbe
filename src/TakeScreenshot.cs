using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// ExecuteInEditMode lets the backslash key and the context menu capture screenshots outside play
/// mode too.
/// </summary>
[ExecuteInEditMode]
public class TakeScreenshot : MonoBehaviour
{
    private int screenshotIndex = 0;
    public int supersize = 4;

    void Start()
    {
		
    }
	
	void Update ()
    {
		if(Input.GetKeyDown(KeyCode.Backslash))
        {
            Take();
        }
	}

    [ContextMenu("Take screenshot")]
    public void Take()
    {
        // The index starts at 0 for every new instance, so a later session writes Screenshot_0.png
        // again.
        string fileName = "Screenshot_" + screenshotIndex++ + ".png";
        // supersize 4 captures at four times the screen resolution.
        Application.CaptureScreenshot(fileName, supersize);
        Debug.Log("Screenshot saved: " + fileName);
    }
}
