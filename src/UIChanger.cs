/*
 * Copies PlayerState's decisions onto the screen on each physics step, through the GTAUIManager on
 * the same object. When NeededUIPanel differs from the shown panel it calls the matching SwitchTo
 * method. It then shows or hides the car-enter, super-power, quest and pause buttons from
 * PlayerState's flags. Nothing happens until an object tagged Player is found. The SwitchTo
 * methods also hand the camera between RCC_Camera, which follows the occupied vehicle, and
 * CameraFollowChar, which follows the character; the remaining public methods forward to
 * GTAUIManager.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;
public class UIChanger : MonoBehaviour
{
    /// <summary>
    /// Vehicle transform set by the last successful SwitchToCar and returned by GetTargetCar;
    /// leaving the car does not clear it.
    /// </summary>
    Transform target;
    GTAThirdPersonCharacter _mainChar;
    GTAThirdPersonUserControl _userControl;
    GTAUIManager uiManager;
    private static UIChanger _instance = null;//делаем вид синглтона
    public static UIChanger Instance
    {
        get
        {
            return _instance;
        }
    }
    void Awake()/*если кто-нибудь еще будет пытатся создать экземпляр класса удаляем созданный мусор*/
    {
        if (_instance == null)
            _instance = this;
        else
            Destroy(this);
        // Expects GTAUIManager on the same GameObject.
        uiManager = GetComponent<GTAUIManager>();
    }

    private void FixedUpdate()
    {
        // Searches once per physics step until found and skips the rest of that step.
        if (_mainChar == null)
        {
            FindCharacter();
            return;
        }

        UpdatePanels();


        // These checks run every step, so any other show or hide call for these four elements is
        // overwritten at the next step.
        if (PlayerState.Instance.isCarEnterBtnActive)
        {
            uiManager.ShowUIElement(UIElement.carEnterButton);
        }
        else
        {
            uiManager.HideUIElement(UIElement.carEnterButton);
        }

        if (PlayerState.Instance.isPickUpObjectBtnActive)
        {
            uiManager.ShowUIElement(UIElement.superPowerButton);
        }
        else
        {
            uiManager.HideUIElement(UIElement.superPowerButton);
        }

        if (PlayerState.Instance.isQuestButtonActive)
        {
            uiManager.ShowUIElement(UIElement.questButton);
        }
        else
        {
            uiManager.HideUIElement(UIElement.questButton);
        }

        if (PlayerState.Instance.isMenuButtonActive)
        {
            uiManager.ShowUIElement(UIElement.pauseButton);
        }
        else
        {
            uiManager.HideUIElement(UIElement.pauseButton);
        }
    }

    /// <summary>
    /// Only move, fight, inCar, fly and mapWindow are acted on; other needed panels, such as
    /// character, leave the shown panel unchanged.
    /// </summary>
    private void UpdatePanels()
    {
        UIPanelState oldUIPanel = uiManager.UIType;
        UIPanelState neededUIPanel = PlayerState.Instance.NeededUIPanel;
        // Comparing first avoids a full rebuild on every step, since setting UIType always runs
        // SwitchPanel.
        if (neededUIPanel != oldUIPanel)
        {
            switch (neededUIPanel)
            {
                case UIPanelState.move:
                    {
                        SwitchToCharMove();
                        break;
                    }
                case UIPanelState.fight:
                    {
                        SwitchToCharFight();
                        break;
                    }
                case UIPanelState.inCar:
                    {
                        SwitchToCar();
                        break;
                    }
                case UIPanelState.fly:
                    {
                        SwitchToCharFly();
                        break;
                    }
                case UIPanelState.mapWindow:
                    {
                        SwitchToMap();
                        break;
                    }
            }
        }
    }

    private void FindCharacter()
    {
        GameObject result = GameObject.FindWithTag("Player");
        if (result != null)
        {
            _mainChar = result.GetComponent<GTAThirdPersonCharacter>();
            _userControl = result.GetComponent<GTAThirdPersonUserControl>();

        }
    }

    public Transform GetTargetCar()
    {
        return target;
    }

    public void SwitchToCar()
    {
        // The seat may be undone after PlayerState last asked for this panel.
        CharSitInCarController sitInCar = _mainChar.SitInCarController;
        Transform newTarget = sitInCar && sitInCar.Vehicle ? sitInCar.Vehicle.transform : null;
        // Leaving early keeps the old panel, so UpdatePanels retries on the next step while
        // PlayerState still asks for inCar.
        if (newTarget == null)
        {
            return;
        }

        this.target = newTarget;
        uiManager.UIType = UIPanelState.inCar;

        // The camera is handed over only while CameraFollowChar is active, so re-entering while
        // RCC_Camera already follows a car keeps its current target.
        if (RCC_Camera.Instance.GetComponent<CameraFollowChar>().enabled)
        {
            RCC_Camera.Instance.SetPlayerCar(target.gameObject);
            RCC_Camera.Instance.enabled = true;
            RCC_Camera.Instance.GetComponent<CameraFollowChar>().enabled = false;
        }
    }

    public void SwitchToMap()
    {
        uiManager.UIType = UIPanelState.mapWindow;
    }

    public void SwitchToCharFly()
    {
        uiManager.UIType = UIPanelState.fly;
    }

    /// <summary>
    /// Move and fight always hand the camera back to CameraFollowChar; fly and map leave the camera
    /// as it was.
    /// </summary>
    public void SwitchToCharMove()
    {
        uiManager.UIType = UIPanelState.move;

        RCC_Camera.Instance.enabled = false;
        RCC_Camera.Instance.GetComponent<CameraFollowChar>().enabled = true;
    }

    public void SwitchToCharFight()
    {
        uiManager.UIType = UIPanelState.fight;

        RCC_Camera.Instance.enabled = false;
        RCC_Camera.Instance.GetComponent<CameraFollowChar>().enabled = true;

    }

    public void ShowUIElement(UIElement uiElement)
    {
        uiManager.ShowUIElement(uiElement);
    }

    public void HideUIElement(UIElement uiElement)
    {
        uiManager.HideUIElement(uiElement);
    }

    public void StartFlashingUIElement(UIElement uiElement)
    {
        uiManager.StartFlashingUIElement(uiElement);
    }

    public void StopFlashingUIElement(UIElement uiElement)
    {
        uiManager.StopFlashingUIElement(uiElement);
    }

    public void StartHightLightingUIElement(UIElement uiElement)
    {
        uiManager.StartHighlightingUIElement(uiElement);
    }

    public void StopHightLightingUIElement(UIElement uiElement)
    {
        uiManager.StopHighlightingUIElement(uiElement);
    }

    public UIManagebleElement GetButtonByType(UIElement uiElement)
    {
        return uiManager.UIElementToButton(uiElement);
    }

}
