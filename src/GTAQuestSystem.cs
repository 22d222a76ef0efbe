using System;

/// <summary>
/// Quest events: a quest started, a quest completed (with its success).
/// </summary>
public static class GTAQuestSystem
{
    public static event Action OnQuestStarted;
    public static event Action<bool> OnQuestCompleted;

    public static void QuestStarted()
    {
        if (OnQuestStarted != null)
        {
            OnQuestStarted();
        }
    }

    public static void QuestCompleted(bool success)
    {
        if (OnQuestCompleted != null)
        {
            OnQuestCompleted(success);
        }
    }
}
