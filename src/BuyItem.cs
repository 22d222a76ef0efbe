/*
 * Sells one aid kit or one energy drink to the Player-tagged character's CharInventory, either for
 * gold or for watching a rewarded video. Start hooks the Button on the same GameObject to OnClick,
 * which picks the path from typeObtaining. The gold path pays the integer shown in the price label
 * out of CharParameters_Kostil.inst.Money. The video path asks AdsManager to show a video and
 * grants the item in its callback. On success both paths show a localized notification and call
 * SubjectRecived, which shows check, hides center and disables the button so it cannot be clicked
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyItem : MonoBehaviour
{
    public enum TypeItem
    {
        AID,
        ENERGETIC
    }

    public enum TypeObtaining
    {
        GOLD,
        REWARDEDVIDEO
    }

    public TypeObtaining typeObtaining;
    public TypeItem typeItem;
    /// <summary>
    /// The label text is also the cost, so it must hold a plain integer; int.Parse throws
    /// otherwise.
    /// </summary>
    public Text price;
    /// <summary>
    /// The check and center objects are toggled only by SubjectRecived once the item has been
    /// granted.
    /// </summary>
    public GameObject check;
    public GameObject center;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => OnClick());
    }

    void OnClick()
    {
        switch (typeObtaining)
        {
            case TypeObtaining.GOLD:
                // Buy in-game items
                LocalBuyItem();
                break;

            case TypeObtaining.REWARDEDVIDEO:
                RewardedVideoBuyItem();
                break;
        }
    }

    void SubjectRecived()
    {
        check.SetActive(true);
        center.SetActive(false);
        GetComponent<Button>().interactable = false;
    }

    void LocalBuyItem()
    {
        // The player is looked up on every purchase; if no object is tagged Player, the
        // GetComponent call on the null result throws.
        CharInventory _charInv = GameObject.FindGameObjectWithTag("Player").GetComponent<CharInventory>();
        switch (typeItem)
        {
        case TypeItem.AID:
            // A price equal to Money is accepted. For example, Money 120 and price "50" leaves 70
            // and adds one AidKit.
            if (CharParameters_Kostil.inst.Money >= int.Parse(price.text))
            {
                CharParameters_Kostil.inst.Money -= int.Parse(price.text);
                _charInv.AidKit++;
                UINotification.ShowNotification(
                    null,
                    XLocalization.Get("You got a medical aid"),
                    3,
                    true,
                    null,
                    UINotificationParameters.TopSmall);
                SubjectRecived();
            }
            else
            {
                // Not enough money: only a notification is shown, nothing is spent or granted, and
                // the button stays usable.
                UINotification.ShowNotification(
                    null, 
                    XLocalization.Get("idNoMoney"),
                    3,
                    true,
                    null,
                    UINotificationParameters.TopSmall);
            }
            break;
        case TypeItem.ENERGETIC:
            // Same flow as the aid branch, but EnergyDrink is incremented.
            if (CharParameters_Kostil.inst.Money >= int.Parse(price.text))
            {
                CharParameters_Kostil.inst.Money -= int.Parse(price.text);
                _charInv.EnergyDrink++;
                UINotification.ShowNotification(
                    null,
                    XLocalization.Get("You got an energy drink"),
                    3,
                    true,
                    null,
                    UINotificationParameters.TopSmall);
                SubjectRecived();
            }
            else
            {
                UINotification.ShowNotification(
                    null, 
                    XLocalization.Get("idNoMoney"),
                    3,
                    true,
                    null,
                    UINotificationParameters.TopSmall);
            }
            break;
        }
    }

    void RewardedVideoBuyItem()
    {
        // With no AdsManager instance the click does nothing at all.
        if (AdsManager.Instance != null)
        {
            AdsManager.Instance.ShowRewardedVideo(OnRewardedVideoShowing);
        }
    }

    /// <summary>
    /// Grants the item without charging money, and sends the analytics click and rewarded-video
    /// events before the inventory is incremented.
    /// </summary>
    void OnRewardedVideoShowing()
    {
        CharInventory _charInv = GameObject.FindGameObjectWithTag("Player").GetComponent<CharInventory>();

        switch (typeItem)
        {
            case TypeItem.AID:
                MediatorUnityAnalytics.ClickButton("RV_QUEST_Get_Med_Aid");
                MediatorUnityAnalytics.ShowRewardedVideo();
                _charInv.AidKit++;
                UINotification.ShowNotification(
                    null,
                    XLocalization.Get("You got a medical aid"),
                    3,
                    true,
                    null,
                    UINotificationParameters.TopSmall);
                SubjectRecived();
                break;
            case TypeItem.ENERGETIC:
                MediatorUnityAnalytics.ClickButton("RV_QUEST_Get_enegry_drink");
                MediatorUnityAnalytics.ShowRewardedVideo();
                _charInv.EnergyDrink++;
                UINotification.ShowNotification(
                    null,
                    XLocalization.Get("You got an energy drink"),
                    3,
                    true,
                    null,
                    UINotificationParameters.TopSmall);
                SubjectRecived();
                break;
        }
    }
}
