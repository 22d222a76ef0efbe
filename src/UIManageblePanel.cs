using UnityEngine;

/// <summary>
/// Скрипт добовляется на все иконки (UI-кнопки,UI-дисплеи..) находящиеся на одной структурной панели,
/// свойство buttons возвращает все компоненты UIManagebleElement 
/// </summary>
public class UIManageblePanel : MonoBehaviour
{
    public bool useMinimapKostil, pauseNeeded;
    public bool useJoyPanel;
    /// <summary>
    /// Each access searches the hierarchy again and includes inactive children and nested elements.
    /// </summary>
    public UIManagebleElement[] _buttons => GetComponentsInChildren<UIManagebleElement>(true);
}
