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
        screenshotIndex = PlayerPrefs.GetInt("ScreenshotIndex");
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
        // The index is kept in PlayerPrefs, so a later session does not write over earlier files.
        string fileName = "Screenshot_" + screenshotIndex++ + ".png";
        PlayerPrefs.SetInt("ScreenshotIndex", screenshotIndex);
        // supersize 4 captures at four times the screen resolution.
        Application.CaptureScreenshot(fileName, supersize);
        Debug.Log("Screenshot saved: " + fileName);
    }
}
