/*
 * Drives the aid-kit button. A click uses one kit from the Player-tagged character's inventory to
 * restore health when health is below the maximum. With no kits left, a click can offer a rewarded
 * video that grants _addOnAdsAmount kits. Update switches between the count icon and the video
 * icon by the same conditions, and ControllerHealthPlayer's low-health events start and stop
 * flashing the aids element.
 */
using UnityEngine;
using UnityEngine.UI;

public class UseAid : MonoBehaviour
{
    /// <summary>
    /// Stays null until a Player-tagged object exists; OnEnable, Click and Update each retry the
    /// lookup.
    /// </summary>
    private CharInventory _characterInventory;
    
    [SerializeField]
    private Image _amountImage;
    [SerializeField]
    private Sprite _roundSprite;

    private Text _amountText;

    [SerializeField]
    private Image _adsImage;

    #region FOR_AdFix
    public bool EnableRewardVideo = false;
    [SerializeField]
    private int _showAmount;
    /// <summary>
    /// Count kept in PlayerPrefs under a key that UseEnergetic also uses, so both buttons read one
    /// stored value.
    /// </summary>
    private int CurrentShowAllertAmount
    {
        get
        {
            return PlayerPrefs.GetInt(_showedAllertAmount, 0);
        }
        set
        {
            PlayerPrefs.SetInt(_showedAllertAmount, value);
        }
    }
    private const string _showedAllertAmount = "ShowedAllertAmount";

    [SerializeField]
    private int _addOnAdsAmount;

    [SerializeField]
    private ShowADSType _showAdsType = ShowADSType.always;
    #endregion

    void Start()
    {
        // RemoveAllListeners in OnDestroy clears every listener on this button, not only Click.
        GetComponent<Button>().onClick.AddListener(Click);
        _amountText = GetComponentInChildren<Text>();

        // These are static events; the matching removals in OnDestroy stop them calling into a
        // destroyed button.
        ControllerHealthPlayer.LowHealthPlayer += Flash;
        ControllerHealthPlayer.RestoreLowHealthPlayer += UnFlash;
    }

    void OnEnable()
    {
        FindPlayer();
    }

    void Flash()
    {
        GTAUIManager.Instance.StartFlashingUIElement(UIElement.aids);
    }

    void UnFlash()
    {
        GTAUIManager.Instance.StopFlashingUIElement(UIElement.aids);
    }

    void OnDestroy()
    {
        GetComponent<Button>().onClick.RemoveAllListeners();

        ControllerHealthPlayer.LowHealthPlayer -= Flash;
        ControllerHealthPlayer.RestoreLowHealthPlayer -= UnFlash;
    }

    void FindPlayer()
    {
        GameObject playerGO = GameObject.FindGameObjectWithTag("Player");
        if (playerGO != null)
        {
            _characterInventory = playerGO.GetComponent<CharInventory>();
        }
    }

    void Click()
    {
        if (_characterInventory == null)
        {
            FindPlayer();
            if (_characterInventory == null)
                return;
        }

        if(_characterInventory.AidKit > 0)
        {
            // Health is compared with Max_health * 100, e.g. Max_health 1 gives 100. At or above
            // that, the click does nothing and no kit is spent.
            if(CharParameters_Kostil.inst.clf.CurrentHealth < CharParameters_Kostil.inst.Max_health*100)
                UseAidKit();
        }
        else
        {
            #region FOR_AdFix
            // The video path needs all three: the flag on, a connection and a ready video.
            // Otherwise a click with no kits does nothing.
            if (!EnableRewardVideo || !AdsManager.IsInternetConection() || !AdsManager.IsReadyRewardedVideoStatic())
                return;

            switch (_showAdsType)
            {
                // Logs the offer and plays the video; the completion callback logs the reward and
                // grants kits.
                case ShowADSType.always:
                    MediatorUnityAnalytics.ClickButton("RV_offer_Get_Med_Aid");
                    MediatorUnityAnalytics.OfferRewardedVideo();
                    AdsManager.Instance.ShowRewardedVideo(() =>
                    {
                        MediatorUnityAnalytics.ClickButton("RV_Get_Med_Aid");
                        MediatorUnityAnalytics.ShowRewardedVideo();
                        OnSuccess(true);
                    });
                    break;

                case ShowADSType.severalTimes:
                    // While the stored count is below _showAmount, a confirmation dialog comes
                    // first and its confirm callback runs the same video flow; otherwise the video
                    // plays directly. ShowADSType values other than these two do nothing.
                    if (CurrentShowAllertAmount < _showAmount)
                    {
                        DialogWindowExpPoint.Show(XLocalization.Get("ads_get_aid"), () =>
                        {
                            MediatorUnityAnalytics.ClickButton("RV_offer_Get_Med_Aid");
                            MediatorUnityAnalytics.OfferRewardedVideo();
                            AdsManager.Instance.ShowRewardedVideo(() =>
                            {
                                MediatorUnityAnalytics.ClickButton("RV_Get_Med_Aid");
                                MediatorUnityAnalytics.ShowRewardedVideo();
                                OnSuccess(true);
                            });
                        }, null);
                    }
                    else
                    {
                        MediatorUnityAnalytics.ClickButton("RV_offer_Get_Med_Aid");
                        MediatorUnityAnalytics.OfferRewardedVideo();
                        AdsManager.Instance.ShowRewardedVideo(() =>
                        {
                            MediatorUnityAnalytics.ClickButton("RV_Get_Med_Aid");
                            MediatorUnityAnalytics.ShowRewardedVideo();
                            OnSuccess(true);
                        });
                    }

                    break;
            }

            #endregion
        }
    }

    private void OnSuccess(bool success)
    {
        if (success)
        {
            AddAidKits();
        }
    }

    void AddAidKits()
    {
        // No upper limit is applied here.
        _characterInventory.AidKit += _addOnAdsAmount;
    }

    void UseAidKit()
    {
        _characterInventory.AidKit--;
        Restore();
    }

    void Restore()
    {
        CharParameters_Kostil.inst.clf.RestoreHealth();
    }

    /// <summary>
    /// Picks the icon every frame: the count when kits are in stock or no video can play, otherwise
    /// the video icon. Nothing changes while no player is found.
    /// </summary>
    void Update()
    {
        if (_characterInventory == null)
        {
            FindPlayer();
            if (_characterInventory == null)
                return;
        }

        if (_characterInventory.AidKit > 0)
        {
            ShowAmount();
        }
        else
        {
            if (!EnableRewardVideo || !AdsManager.IsInternetConection() || !AdsManager.IsReadyRewardedVideoStatic())
                ShowAmount();
            else
                ShowAdsImage();
        }
    }

    void ShowAdsImage()
    {
        // With no _amountImage, neither icon changes.
        if (_amountImage != null)
        {
            _amountImage.gameObject.SetActive(false);
            _adsImage.gameObject.SetActive(true);
        }
    }

    void ShowAmount()
    {
        if (_amountImage != null)
        {
            _amountImage.gameObject.SetActive(true);
            _adsImage.gameObject.SetActive(false);
        }
    }
}
