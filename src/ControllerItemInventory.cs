/*
 * Drives the UI for one inventory slot bound to a single ItemInventory. It shows the item's
 * localized name, description, icon and count. It shows the use button when the count is positive
 * and the go-to-market button otherwise. The display refreshes at Start and then every 0.1 seconds
 * of unscaled time, so it keeps updating while Time.timeScale is 0. Using the item adds
 * ForceAction times the maximum to the player's health or stamina and takes one from the count
 * kept through ItemInventory.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;

public class ControllerItemInventory : MonoBehaviour
{
    [SerializeField]
    private ItemInventory currentItem;
    [SerializeField]
    private Text NameItem;
    [SerializeField]
    private Text DescriptionItem;
    [SerializeField]
    private Text CountItem;
    [SerializeField]
    private Image SpriteItem;
    [SerializeField]
    private Button ActionButton;
    [SerializeField]
    private Button GotoMarketButton;
    /// <summary>
    /// Unscaled seconds gathered since the last refresh.
    /// </summary>
    private float _lastTime;
    private const string tagPlayer = "Player";

    void Start()
    {
        InitButtonClick();
        UpdateData();
    }

    private void InitButtonClick()
    {
        ActionButton.onClick.AddListener(() =>
        {
            Debug.Log("Action button");
            ActionItem();
        });
        GotoMarketButton.onClick.AddListener(() =>
        {
            if (CharacterMenu.Instance)
            {
                // The market opens only when a CharacterMenu instance exists.
                CharacterMenu.Instance.DirtyOpenMarket();
            }
            Debug.Log("open market in game");
        });
    }

    private void UpdateData()
    {
        NameItem.text = currentItem.Name;
        DescriptionItem.text = currentItem.Description;
        SpriteItem.sprite = currentItem.Icon;
        if (currentItem.CurrentCountMainCharacter > 0)
        {
            CountItem.text = currentItem.CurrentCountMainCharacter.ToString();
            ActionButton.gameObject.SetActive(true);
            GotoMarketButton.gameObject.SetActive(false);
        }
        else
        {
            CountItem.text = currentItem.CurrentCountMainCharacter.ToString();
            ActionButton.gameObject.SetActive(false);
            GotoMarketButton.gameObject.SetActive(true);
        }
    }

    void Update()
    {
        // The timer is reset to 0 rather than reduced by 0.1, so any time past the interval is
        // dropped.
        _lastTime += Time.unscaledDeltaTime;
        if (_lastTime >= 0.1f)
        {
            _lastTime = 0;
            UpdateData();
        }
    }

    void ActionItem()
    {
        GameObject player = GameObject.FindGameObjectWithTag(tagPlayer);
        // Without a Player-tagged object the click does nothing.
        if (player)
        {
            GTAThirdPersonCharacter movementPlayer = 
                player.GetComponent<GTAThirdPersonCharacter>();
            CharLife HealthPlayer = player.GetComponent<CharLife>();
            switch (currentItem.CurrentTypeAction)
            {
                case ItemInventory.TypeAction.Health:
                    // Use is refused at 96% of maximum or more, and nothing is consumed. For
                    // example, with MaxHealth 100, health 96 is refused, while health 50 with
                    // ForceAction 0.25 becomes 75.
                    if (HealthPlayer.currentHealth < HealthPlayer.MaxHealth * 0.96)
                    {
                        HealthPlayer.currentHealth = Mathf.Clamp(
                            HealthPlayer.currentHealth + HealthPlayer.MaxHealth * currentItem.ForceAction, 0, HealthPlayer.MaxHealth);
                        // For a count n of 1 or more this stores n − 1, so 3 becomes 2.
                        currentItem.CurrentCountMainCharacter = Mathf.Clamp(currentItem.CurrentCountMainCharacter - 1,
                            0, currentItem.CurrentCountMainCharacter - 1);
                    }
                    break;
                case ItemInventory.TypeAction.Energy:
                    // Same 96% rule as the health branch, applied to staminaParam against
                    // staminaMaxParam.
                    if (movementPlayer.staminaParam < movementPlayer.staminaMaxParam * 0.96)
                    {
                        movementPlayer.staminaParam = Mathf.Clamp(
                            movementPlayer.staminaParam + 
                            movementPlayer.staminaMaxParam * currentItem.ForceAction, 0,
                             movementPlayer.staminaMaxParam);
                        currentItem.CurrentCountMainCharacter = Mathf.Clamp(
                            currentItem.CurrentCountMainCharacter - 1, 0,
                            currentItem.CurrentCountMainCharacter - 1);
                    }
                    break;
            }
        }
    }

    public void AddItemCharacter()
    {
        // The new count shows up on the next 0.1-second refresh of any slot bound to the same
        // item.
        currentItem.CurrentCountMainCharacter++;
    }
}
