/*
 * Keeps AppInfo's Pause flag true while enabled, setting it again every frame, and clears it when
 * disabled or destroyed.
 */
using UnityEngine;

public class SetPause : MonoBehaviour
{
	void OnEnable()
    {
        AppInfo.Instance.Pause = true;
    }

    void Update()
    {
        AppInfo.Instance.Pause = true;
    }

    void OnDisable()
    {
        AppInfo.Instance.Pause = false;
    }

    void OnDestroy()
    {
        if (AppInfo.Instance)
        {
            AppInfo.Instance.Pause = false;
        }
    }
}
