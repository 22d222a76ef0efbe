/*
 * A Hint that queues itself when the Player-tagged object's health falls to 20 percent of its
 * maximum or lower. stateShowing blocks re-queuing until the hint hides. While a quest is active
 * and the hint can still be shown, the health check is skipped and only the base queue logic runs.
 */
using UnityEngine;
using UnityEngine.Events;

public class HintHealth : Hint
{
    private const string tagPlayer = "Player";

    private GameObject goPlayer;
    private CharLife mainPlayerCharLife;
    private bool stateShowing;

    private bool someQuestActive;

    void Awake()
    {
        base.Awake();
    }

    void Start()
    {
        OnShow.AddListener(OnHintStartShow);
        OnHide.AddListener(OnHintHide);
        GTAQuestSystem.OnQuestStarted += OnQuestStarted;
        GTAQuestSystem.OnQuestCompleted += OnQuestCompleted;
        base.Start();
    }

    void OnDestroy()
    {
        OnShow.RemoveListener(OnHintStartShow);
        OnHide.RemoveListener(OnHintHide);
        GTAQuestSystem.OnQuestStarted -= OnQuestStarted;
        GTAQuestSystem.OnQuestCompleted -= OnQuestCompleted;
        base.OnDestroy();
    }

    private void OnQuestStarted()
    {
        someQuestActive = true;
    }

    private void OnQuestCompleted(bool success)
    {
        someQuestActive = false;
    }

    void Update()
    {
        if (someQuestActive && countShowing > 0)
        {
            base.Update();
            return;
        }

        if (goPlayer == null)
        {
            // The player is searched for by tag only while none is cached, so a destroyed player
            // is looked up again on the next frame.
            goPlayer = GameObject.FindGameObjectWithTag(tagPlayer);
            if (goPlayer)
            {
                mainPlayerCharLife = goPlayer.GetComponent<CharLife>();
            }
            else
            {
                mainPlayerCharLife = null;
            }
        }

        if (mainPlayerCharLife)
        {
            // One percent of maximum health; with MaxHealth 200 the trigger threshold is 2 × 20 =
            // 40 HP.
            var hpPerOnePercent = mainPlayerCharLife.MaxHealth / 100;
            if (!stateShowing && mainPlayerCharLife.CurrentHealth <= hpPerOnePercent * 20) 
            {
                stateShowing = true;
                Show();
            }
        }
        base.Update();
    }

    public void OnHintStartShow(Hint Hint)
    {

    }

    public void OnHintHide(Hint Hint)
    {
        // Clearing the flag lets a later low-health check queue the hint again.
        stateShowing = false;
        imagePanel.enabled = false;
    }
}
