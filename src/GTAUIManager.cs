/*
 * Shows one main panel at a time and keeps the list of buttons the player can currently reach.
 * Setting UIType runs SwitchPanel, which does several things in turn. It hides the previous panel
 * and shows the new one, sets the game pause from the new panel's pauseNeeded flag, and toggles
 * _minimapKostil and the joystick panel. It then rebuilds _activeButtons from the joystick panel
 * (when used), the current panel and the universal panel. Other scripts use UIElementToButton to
 * reach buttons by UIElement value and show, hide, flash or highlight them. The set of flashing
 * UIElement values outlives panel switches and is reapplied to each rebuilt list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Управляет интерфейсом. При установке типа отображаемого интерфейса перебирает кнопки панелей
/// и добавляет их в список кнопок. Нужен для выделения кнопок через сопоставление типа UIElement и кнопки на экране.
/// </summary>
public class GTAUIManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake and read through Instance.
    /// </summary>
    private static GTAUIManager _instance = null;//делаем вид синглтона

    /// <summary>
    /// Holds the window most recently created from _missionCompleteWindowPrefab; each switch to
    /// missionComplete creates a new one.
    /// </summary>
    UIManageblePanel _missionCompleteWindow;

    [HideInInspector]
    public UIManageblePanel _missionAcceptWindow;

    [SerializeField]
    UIManageblePanel _charPanel, _charFlyPanel, _charMovePanel, _universalPanel, _charFightPanel, _charJoystickPanel, _mapWindow;

    [SerializeField]
    UIManageblePanel[] _carControllerPanels;

    /// <summary>
    /// Turned on or off on every switch according to the new panel's useMinimapKostil flag.
    /// </summary>
    [SerializeField]
    GameObject _minimapKostil;
    [SerializeField]
    private GameObject _missionCompleteWindowPrefab;

    private UIPanelState panelState;
    /// <summary>
    /// The setter always runs SwitchPanel, even for the value already shown, so the button list and
    /// flashing are rebuilt each time.
    /// </summary>
    public UIPanelState UIType
    {
        get { return panelState; }
        set { panelState = value; SwitchPanel(panelState); }
    }//свойство типа для интерфейса
    public static GTAUIManager Instance
    {
        get
        {
            return _instance;
        }
    }
    /// <summary>
    /// The panel shown last, as opposed to the local currentPanel in SwitchPanel, which holds the
    /// panel about to be shown.
    /// </summary>
    private UIManageblePanel CurrentPanel;
    /// <summary>
    /// Buttons reachable by UIElement right now; rebuilt from scratch on every panel switch.
    /// </summary>
    private List<UIManagebleElement> _activeButtons = new List<UIManagebleElement>();
    /// <summary>
    /// UIElement values that should flash; kept across panel switches, without duplicates.
    /// </summary>
    private List<UIElement> flashingButtons = new List<UIElement>();
    /// <summary>
    /// Each case picks the target GameObject and, except for bck, hides the previous panel before
    /// the shared steps below show the new one.
    /// </summary>
    private void SwitchPanel(UIPanelState newPanelState)
    {
        GameObject currentPanel = null;
        switch (newPanelState)
        {
            case UIPanelState.move:
                currentPanel = _charMovePanel.gameObject;
                if (CurrentPanel != null)
                {
                    CurrentPanel.gameObject.SetActive(false);
                }
                break;
            case UIPanelState.fight:
                currentPanel = _charFightPanel.gameObject;
                if (CurrentPanel != null)
                {
                    CurrentPanel.gameObject.SetActive(false);
                }
                break;
            case UIPanelState.inCar:
                // Wraps the stored input type into range and writes it back. For example, with 3
                // car panels a value of 4 becomes 1.
                GTACarInputTypesMeneger.inputType %= _carControllerPanels.Length;
                currentPanel = _carControllerPanels[GTACarInputTypesMeneger.inputType].gameObject;
                if (CurrentPanel != null)
                {
                    CurrentPanel.gameObject.SetActive(false);
                }
                break;
            case UIPanelState.universal:
                currentPanel = _universalPanel.gameObject;
                if (CurrentPanel != null)
                {
                    CurrentPanel.gameObject.SetActive(false);
                }
                break;
            case UIPanelState.character:
                currentPanel = _charPanel.gameObject;
                if (CurrentPanel != null)
                {
                    CurrentPanel.gameObject.SetActive(false);
                }
                break;
            case UIPanelState.bck:
                // Keeps the panel that is shown.
                currentPanel = CurrentPanel.gameObject;
                break;
            case UIPanelState.missionComplete:
                // A new instance of the prefab is created on each switch to this state and becomes
                // the shown panel.
                _missionCompleteWindow = Instantiate(_missionCompleteWindowPrefab).GetComponent<UIManageblePanel>();

                currentPanel = _missionCompleteWindow.gameObject;
                if (CurrentPanel != null)
                {
                    CurrentPanel.gameObject.SetActive(false);
                }
                break;
            case UIPanelState.missionAccept:
                currentPanel = _missionAcceptWindow.gameObject;
                if (CurrentPanel != null)
                {
                    CurrentPanel.gameObject.SetActive(false);
                }
                break;
            case UIPanelState.fly:
                currentPanel = _charFlyPanel.gameObject;
                if (CurrentPanel != null)
                {
                    CurrentPanel.gameObject.SetActive(false);
                }
                break;
            case UIPanelState.mapWindow:
                currentPanel = _mapWindow.gameObject;
                if (CurrentPanel != null)
                {
                    CurrentPanel.gameObject.SetActive(false);
                }
                break;
        }
        // For bck this re-activates the panel that is already shown.
        currentPanel.SetActive(true);
        // Pause follows the panel being shown, so leaving a pausing panel unpauses the game when
        // the next panel has pauseNeeded false.
        AppInfo.Instance.Pause = currentPanel.GetComponent<UIManageblePanel>().pauseNeeded;
        CurrentPanel = currentPanel.GetComponent<UIManageblePanel>();

        // Cleared before refilling, so buttons of the previous panel can no longer be found by
        // UIElementToButton.
        _activeButtons.Clear();

        if (CurrentPanel.useMinimapKostil)
        {
            _minimapKostil.SetActive(true);
        }
        else { _minimapKostil.SetActive(false); }

        // The joystick buttons enter the list first, so when two panels share a UIElement value,
        // Find returns the joystick one.
        if (CurrentPanel.useJoyPanel)
        {
            _charJoystickPanel.gameObject.SetActive(true);
            AddButtonsInPanelToList(_charJoystickPanel);
        }
        else
        {
            _charJoystickPanel.gameObject.SetActive(false);
        }
        // The universal panel stays visible under every main panel, and its buttons are added
        // last.
        _universalPanel.gameObject.SetActive(true);
        AddButtonsInPanelToList(CurrentPanel);
        AddButtonsInPanelToList(_universalPanel);
        // Reapplies flashing, since FlashingImage sits on button objects and the list of active
        // buttons has just changed.
        UpdateFlashing();

    }


    /// <summary>
    /// Returns the first active button whose uiType matches, or null when none of the current
    /// panels has one.
    /// </summary>
    public UIManagebleElement UIElementToButton(UIElement uiElement)
    {
        return _activeButtons.Find(x => x.uiType == uiElement);
    }

    /// <summary>
    /// Adding an already listed value changes nothing; UpdateFlashing then adds FlashingImage only
    /// where it is missing.
    /// </summary>
    public void StartFlashingUIElement(UIElement uiElement)
    {
        if (!flashingButtons.Contains(uiElement))
        {
            flashingButtons.Add(uiElement);
        }
        UpdateFlashing();
    }

    /// <summary>
    /// Removing a value that is not listed still refreshes every active button.
    /// </summary>
    public void StopFlashingUIElement(UIElement uiElement)
    {
        if (flashingButtons.Contains(uiElement))
        {
            flashingButtons.Remove(uiElement);
        }
        UpdateFlashing();
    }

    /// <summary>
    /// Brings each active button in line with flashingButtons; buttons on hidden panels are not
    /// visited, so they keep whatever FlashingImage they had.
    /// </summary>
    private void UpdateFlashing()
    {
        foreach (UIManagebleElement element in _activeButtons)
        {
            if (flashingButtons.Contains(element.uiType))
            {
                AddFlashing(element);
            }
            else
            {
                RemoveFlashing(element);
            }
        }
    }

    /// <summary>
    /// Checking first ensures a button never gets a second FlashingImage.
    /// </summary>
    private void AddFlashing(UIManagebleElement button)
    {
        if (button.gameObject.GetComponent<FlashingImage>() == null)
        {
            button.gameObject.AddComponent<FlashingImage>();
        }
    }

    private void RemoveFlashing(UIManagebleElement button)
    {
        if (button.gameObject.GetComponent<FlashingImage>() != null)
        {
            Destroy(button.gameObject.GetComponent<FlashingImage>());
        }
    }

    /// <summary>
    /// Does nothing when no active button has this UIElement; at most one HighlightingImage is
    /// added per button.
    /// </summary>
    public void StartHighlightingUIElement(UIElement uiElement)
    {
        UIManagebleElement element = UIElementToButton(uiElement);
        if (element != null)
        {
            if (element.gameObject.GetComponent<HighlightingImage>() == null)
            {
                element.gameObject.AddComponent<HighlightingImage>();
            }
        }
    }

    /// <summary>
    /// Destroying the component runs its OnDisable, which removes the outline it added.
    /// </summary>
    public void StopHighlightingUIElement(UIElement uiElement)
    {
        UIManagebleElement element = UIElementToButton(uiElement);
        if (element != null)
        {
            HighlightingImage component = element.gameObject.GetComponent<HighlightingImage>();
            if (component != null)
            {
                Destroy(component);
            }
        }
    }

    /// <summary>
    /// Reaches only buttons in the current lists, so a button on a hidden panel cannot be shown
    /// this way.
    /// </summary>
    public void ShowUIElement(UIElement uiElement)
    {
        UIManagebleElement element = UIElementToButton(uiElement);
        if (element != null)
        {
            element.gameObject.SetActive(true);
        }
    }

    public void HideUIElement(UIElement uiElement)
    {
        UIManagebleElement element = UIElementToButton(uiElement);
        if (element != null)
        {
            element.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Appends rather than replaces, so callers clear _activeButtons first; _buttons includes
    /// inactive children, so hidden buttons are listed too.
    /// </summary>
    private void AddButtonsInPanelToList(UIManageblePanel panel)
    {
        foreach (UIManagebleElement button in panel._buttons)
        {
            _activeButtons.Add(button);
        }
    }

    /// <summary>
    /// Hides the car, move, fight, map and fly panels, then switches to move, which also sets the
    /// pause and builds the first button list before any Start runs.
    /// </summary>
    void Awake()/*если кто-нибудь еще будет пытатся создать экземпляр класса удаляем созданный мусор*/
    {
        if (_instance == null)
            _instance = this;
        else
            Destroy(this);

        foreach (UIManageblePanel carPanels in _carControllerPanels)
        {
            carPanels.gameObject.SetActive(false);
        }
        _charMovePanel.gameObject.SetActive(false);
        _charFightPanel.gameObject.SetActive(false);
        _mapWindow.gameObject.SetActive(false);

        _universalPanel.gameObject.SetActive(true);
        _charJoystickPanel.gameObject.SetActive(true);
        _charFlyPanel.gameObject.SetActive(false);
        SwitchPanel(UIPanelState.move);


    }
}
