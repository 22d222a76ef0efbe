/*
 * Queues one-off messages and shows one at a time in a Text and its parent panel. Show adds the
 * hint to the static listHints while countShowing allows it. Each Update, when no hint is current,
 * the first queued hint outside its cooldown becomes current, and QueueShow fills the text from
 * XLocalization and turns on its minimap marks. The current hint hides after delay seconds or
 * through the hide button, then blocks itself for 30 seconds. While the panel is visible, the
 * panel and text alpha follow the blinking of the LifeIndicator bar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Класс отображает сообщение на экране игрока в специальной текстовой строке.
/// </summary>
[RequireComponent(typeof(Text))]
public class Hint : MonoBehaviour
{
    public MiniMapMark[] marks;
    public string messageID;
    [System.Serializable]
    public class EventHint : UnityEvent<Hint> { }
    public EventHint OnShow;
    public EventHint OnHide;
    public float delay = 10;
    /// <summary>
    /// How many more times Show may enqueue this hint; it starts at 1, and the hide button sets it
    /// to 0.
    /// </summary>
    protected int countShowing = 1;

    private Text text;
    /// <summary>
    /// These static fields are shared by every hint: one visible-time counter, one queue and one
    /// current hint for the whole scene.
    /// </summary>
    private static float lastTime = 0;
    private static List<Hint> listHints = new List<Hint>();
    private static Hint currentHint = null;
    private bool isBlokingShowing;
    private float blockingTime;
    protected Image imagePanel;
    private BarBlinking barBlinking;

    public void OnClickBtnHideMessage()
    {
        if (currentHint == this)
        {
            countShowing = 0;
            lastTime = 0;
            text.enabled = false;
            OnHide.Invoke(this);
            SetStateMiniMapsMark(false);
            currentHint = null;
            isBlokingShowing = true;
            imagePanel.enabled = false;
        }
    }

    protected void Awake()
    {
        text = GetComponent<Text>();
    }

    protected void Start()
    {
        text = GetComponent<Text>();
        imagePanel = transform.parent.GetComponent<Image>();
        // Each hint adds its own BarBlinking to the LifeIndicator object and destroys it in
        // OnDestroy, so a LifeIndicator must be present when Start runs.
        barBlinking = FindObjectOfType<LifeIndicator>().gameObject.AddComponent<BarBlinking>();
        barBlinking.OnChangeColor.AddListener(OnChangeColorBarHealth);
    }

    protected void OnDestroy()
    {
        barBlinking.OnChangeColor.RemoveListener(OnChangeColorBarHealth);
        Destroy(barBlinking);
    }

    private void OnChangeColorBarHealth(Color barColor)
    {
        if (imagePanel.enabled)
        {
            var changeColorImage = imagePanel.color;
            changeColorImage.a = barColor.a;
            imagePanel.color = changeColorImage;

            var changeColorText = text.color;
            changeColorText.a = barColor.a;
            text.color = changeColorText;
        }
    }

    protected void Update()
    {
        // During the 30-second cooldown this hint counts no display time and does not pick the
        // next hint from the queue.
        if (isBlokingShowing)
        {
            blockingTime += Time.deltaTime;
            if (blockingTime >= 30)
            {
                blockingTime = 0;
                isBlokingShowing = false;
            }
            return;
        }

        if (currentHint == this)
        {
            lastTime += Time.deltaTime;

            if (lastTime >= delay)
            {
                lastTime = 0;
                text.enabled = false;
                OnHide.Invoke(this);
                SetStateMiniMapsMark(false);
                currentHint = null;
                isBlokingShowing = true;
                imagePanel.enabled = false;
            }
        }

        if (currentHint == null && listHints.Count > 0)
        {
            foreach (var hint in listHints)
            {
                // The Unity null check skips destroyed hints left in the queue. Removing an item
                // inside the foreach works only because break follows at once.
                if (hint && !hint.isBlokingShowing)
                {
                    currentHint = hint;
                    currentHint.QueueShow();
                    listHints.Remove(currentHint);
                    break;
                }
            }
        }
    }

    private void QueueShow()
    {
        imagePanel.enabled = true;
        text.text = XLocalization.Get(messageID);
        text.enabled = true;
        SetStateMiniMapsMark(true);
        OnShow.Invoke(this);
    }

    public void Show()
    {
        if (countShowing > 0)
        {
            countShowing--;
            listHints.Add(this);
        }
    }

    private void SetStateMiniMapsMark(bool state)
    {
        foreach (var mark in marks)
        {
            mark.migaet = state;
        }
    }
}
