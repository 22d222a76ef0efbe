/*
 * A low-energy notice that destroys itself, with at most one live instance.
 * ShowLowEnergyAllertPanel returns the existing panel's RectTransform or instantiates the prefab
 * from Resources. OnEnable registers the first instance and destroys any later one, and Start
 * schedules removal after lifeTime seconds. Each frame the panel and text turn transparent while a
 * quest description is shown or the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class LowEnergyAllertPanel : MonoBehaviour
{
    public static LowEnergyAllertPanel Instance = null;

    private const string lowEnergyAllertPanel = "LowEnergyAllertPanel";

    [SerializeField]
    private Image textBoxPanel;
    [SerializeField]
    private Text textBox;
    [SerializeField]
    private float lifeTime;

    private float currentLifeTime;

    /// <summary>
    /// Метод отображает сообщение о низком кол-ве энергии
    /// </summary>
    public static RectTransform ShowLowEnergyAllertPanel()
    {
        RectTransform result = null;

        if (Instance == null)
        {
            LowEnergyAllertPanel prefab = Resources.Load<LowEnergyAllertPanel>(lowEnergyAllertPanel);
            // The new object's OnEnable runs during Instantiate and sets Instance, so later calls
            // return this same panel.
            result = Instantiate(prefab).GetComponent<RectTransform>();
        }
        else
        {
            result = Instance.GetComponent<RectTransform>();
        }
        return result;
    }

    private void OnEnable()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // Invoke calls the private parameterless Destroy below by name; it also clears Instance so
        // a new panel can be created.
        Invoke("Destroy", lifeTime);
    }

    private void Destroy()
    {
        Destroy(gameObject);
        Instance = null;
    }

    private void Update()
    {
        bool activeQuest = false;
        var questDescriptionBtn = GTAUIManager.Instance.UIElementToButton(UIElement.questDescription);
        if (questDescriptionBtn)
        {
            var questDescriptionText = questDescriptionBtn.GetComponent<Text>();
            // A quest counts as active when the quest description text is non-empty.
            activeQuest = questDescriptionText.text != string.Empty;
        }
        
        if (activeQuest || Time.timeScale == 0)
        {
            textBoxPanel.color = new Color(textBoxPanel.color.r, textBoxPanel.color.g, textBoxPanel.color.b, 0);
            textBox.color = new Color(textBox.color.r, textBox.color.g, textBox.color.b, 0);
        }
        else
        {
            textBoxPanel.color = new Color(textBoxPanel.color.r, textBoxPanel.color.g, textBoxPanel.color.b, 1);
            textBox.color = new Color(textBox.color.r, textBox.color.g, textBox.color.b, 1);
        }
    }
}
