/*
 * Serializable inspector record pairing a tab's buttons with its panel prefab.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MenuTab
{
    public GameObject ActivButton;
    [HideInInspector]
    public GameObject instanceCurrentPanel;
    public Button PassivButton;
    public GameObject PrefabCurrentPanel;
}
