/*
 * Turns a click on the attached Button into a panel switch: the chosen panel goes through
 * PlayerState, and the resolved result is applied to GTAUIManager.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Нажатие на кнопку-интерфейс будет сопровождаться сменой типа персонажа
/// </summary>
public class GTAUIChanger : MonoBehaviour
{
    [SerializeField]
    UIPanelState panelToShow = UIPanelState.universal;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        PlayerState.Instance.NeededUIPanel = panelToShow;
        // May replace the chosen value with fly, inCar, fight or move; mapWindow and character are
        // kept as chosen.
        PlayerState.Instance.UpdateNeededPanel();
        UIPanelState newType = PlayerState.Instance.NeededUIPanel;
        GTAUIManager.Instance.UIType = newType;
    }
}
