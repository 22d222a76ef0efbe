using UnityEngine;

/// <summary>
/// A quest: it starts with its object and ends with Completed.
/// </summary>
public class BaseQuest : MonoBehaviour
{
    protected virtual void Start()
    {
        GTAQuestSystem.QuestStarted();
    }

    /// <summary>
    /// Ends the quest (removes its object) and reports the result.
    /// </summary>
    public virtual void Completed(bool success)
    {
        Destroy(gameObject);
        GTAQuestSystem.QuestCompleted(success);
    }
}
