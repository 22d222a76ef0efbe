/*
 * Decides every frame which main UI panel the player needs and which extra buttons should be on,
 * for UIChanger and GTAUIChanger to read. Awake registers the instance and caches the character
 * and control components on the same object. Update then re-derives NeededUIPanel but leaves it
 * alone while it holds mapWindow or character, so those two stay until set from outside.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// Определяет текущий UI-интерфейс
/// </summary>
public class PlayerState : MonoBehaviour
{

    
    private static PlayerState _instance = null;//делаем вид синглтона
    GTAThirdPersonCharacter _mainChar;
    GTAThirdPersonUserControl _userControl;

    [HideInInspector]
    public bool isCarEnterBtnActive;

    [HideInInspector]
    public bool isPickUpObjectBtnActive;

    [HideInInspector]
    public bool isQuestButtonActive;

    [HideInInspector]
    public bool isMenuButtonActive;

    private UIPanelState neededUIPanel;
    public static PlayerState Instance
    {
        get
        {
            return _instance;
        }
    }
    public UIPanelState NeededUIPanel
    {
        get
        {
            return neededUIPanel;
        }
        set
        {
            neededUIPanel = value;
        }
    }

    void Awake()
    {
        // Each Awake overwrites the instance, so the last PlayerState to wake is the one returned.
        _instance = this;
        _mainChar = GetComponent<GTAThirdPersonCharacter>();
        _userControl = GetComponent<GTAThirdPersonUserControl>();
    }

    private void Start()
    {
    }

    private void Update()
    {
        UpdateNeededPanel();
    }

    public void UpdateNeededPanel()
    {
        if (neededUIPanel != UIPanelState.mapWindow && neededUIPanel != UIPanelState.character)
        {
            isQuestButtonActive = true;
            isMenuButtonActive = true;
            // Checks run in priority order: a non-null TPCState wins even when it is not FlyState,
            // and in that case the panel is left as it was.
            if (_mainChar.TPCState != null)
            {
                if (_mainChar.TPCState is FlyState)
                {
                    neededUIPanel = UIPanelState.fly;
                }
            }
            else if (_mainChar.SitInCarController != null && _mainChar.SitInCarController.Vehicle != null)
            {
                neededUIPanel = UIPanelState.inCar;
            }

            else if (_mainChar && _mainChar.currentWeapon && FightningController.Instance.Enemies.Count > 0)
            {
                // Fight also turns off the quest, menu, car-enter and pick-up buttons; the other
                // branches turn quest and menu back on but leave car-enter and pick-up as they
                // are.
                neededUIPanel = UIPanelState.fight;
                isQuestButtonActive = false;
                isMenuButtonActive = false;
                isCarEnterBtnActive = false;
                isPickUpObjectBtnActive = false;
            }
            else
            {
                neededUIPanel = UIPanelState.move;
            }
        }

    }
}
