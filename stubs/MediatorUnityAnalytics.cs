// Stands in for the analytics service: records the events in memory and logs them.
using System.Collections.Generic;
using UnityEngine;

public static class MediatorUnityAnalytics
{
    public static readonly List<string> Events = new List<string>();

    public static void LevelUp(int level)
    {
        Record("LevelUp " + level);
    }

    public static void ClickButton(string button)
    {
        Record("ClickButton " + button);
    }

    public static void ShowRewardedVideo()
    {
        Record("ShowRewardedVideo");
    }

    public static void OfferRewardedVideo()
    {
        Record("OfferRewardedVideo");
    }

    private static void Record(string analyticsEvent)
    {
        Events.Add(analyticsEvent);
        Debug.Log("Analytics: " + analyticsEvent);
    }
}
