// Stands in for the ads service: no connection, no video ready, no reward, unless a test sets Paid.
using System;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    public static AdsManager Instance { get; private set; }

    // Test switch: true makes the service online with a video ready that is watched to the end.
    public static bool Paid;

    private void Awake()
    {
        Instance = this;
    }

    public static bool IsInternetConection()
    {
        return Paid;
    }

    public static bool IsReadyRewardedVideoStatic()
    {
        return Paid;
    }

    public void ShowRewardedVideo(Action onRewarded)
    {
        Debug.Log("AdsManager: rewarded video " + (Paid ? "watched" : "not available"));
        if (Paid)
        {
            onRewarded();
        }
    }
}
