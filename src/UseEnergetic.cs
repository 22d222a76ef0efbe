/*
 * Drives the energy-drink button. A click spends one drink from the Player-tagged character's
 * inventory to set stamina to the maximum. With no drinks left, a click can offer a rewarded video
 * that adds _addOnAdsAmount drinks. Update picks between the count icon and the video icon, and
 * ControllerEnegryPlayer's low-energy events start and stop flashing the energy element.
 */
using UnityEngine;
using UnityEngine.UI;

public class UseEnergetic : MonoBehaviour
{
    /// <summary>
    /// Null until a Player-tagged object is found; OnEnable, Click and Update retry the lookup.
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
    /// <summary>
    /// Same PlayerPrefs key as UseAid, so the two buttons share one stored count.
    /// </summary>
    private const string _showedAllertAmount = "ShowedAllertAmount";

    [SerializeField]
    private int _addOnAdsAmount;

    [SerializeField]
    private ShowADSType _showAdsType = ShowADSType.always;
    #endregion

    void Start()
    {
        // Removed in OnDestroy with RemoveAllListeners, which also drops any other listeners on
        // the button.
        GetComponent<Button>().onClick.AddListener(Click);
        _amountText = GetComponentInChildren<Text>();

        // Static events; OnDisable leaves them subscribed, and they are removed only in OnDestroy.
        ControllerEnegryPlayer.LowEnergyPlayer += Flash;
        ControllerEnegryPlayer.RestoreEnergyPlayer += UnFlash;
    }
    void OnEnable()
    {
        FindPlayer();
    }

    void Flash()
    {
        GTAUIManager.Instance.StartFlashingUIElement(UIElement.energy);
    }

    void UnFlash()
    {
        GTAUIManager.Instance.StopFlashingUIElement(UIElement.energy);
    }

    void OnDisable()
    {
        
    }

    void OnDestroy()
    {
        GetComponent<Button>().onClick.RemoveAllListeners();

        ControllerEnegryPlayer.LowEnergyPlayer -= Flash;
        ControllerEnegryPlayer.RestoreEnergyPlayer -= UnFlash;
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

        if (_characterInventory.EnergyDrink > 0)
        {
            // A drink is spent only when stamina is below Max_stamina, e.g. stamina 40 of 100
            // becomes 100 and the count drops by one. At full stamina nothing is spent.
            if (CharParameters_Kostil.inst.tpc.staminaParam < CharParameters_Kostil.inst.Max_stamina)
            {
                _characterInventory.EnergyDrink--;
                CharParameters_Kostil.inst.tpc.staminaParam = CharParameters_Kostil.inst.Max_stamina;
            }
        }
        else
        {
            #region FOR_AdFix
            // All three must hold; otherwise a click with no drinks does nothing.
            if (!EnableRewardVideo || !AdsManager.IsInternetConection() || !AdsManager.IsReadyRewardedVideoStatic())
                return;

            switch (_showAdsType)
            {
                case ShowADSType.always:
                    // No offer event is logged before the video here; analytics run only in the
                    // completion callback.
                    AdsManager.Instance.ShowRewardedVideo(() => 
                    {
                        MediatorUnityAnalytics.ClickButton("RV_Get_Enegry_Drink");
                        MediatorUnityAnalytics.ShowRewardedVideo();
                        OnSuccess(true);
                    });
                    break;

                case ShowADSType.severalTimes:
                    // Below _showAmount a confirmation dialog comes before the video; otherwise
                    // the video plays directly. ShowADSType values other than these two do
                    // nothing.
                    if (CurrentShowAllertAmount < _showAmount)
                    {
                        DialogWindowExpPoint.Show(XLocalization.Get("ads_get_energy_drink"), () =>
                        {
                            AdsManager.Instance.ShowRewardedVideo(() =>
                            {
                                MediatorUnityAnalytics.ClickButton("RV_Get_Enegry_Drink");
                                MediatorUnityAnalytics.ShowRewardedVideo();
                                OnSuccess(true);
                            });
                        }, null);
                    }
                    else
                    {
                        AdsManager.Instance.ShowRewardedVideo(() =>
                        {
                            MediatorUnityAnalytics.ClickButton("RV_Get_Enegry_Drink");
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
            AddEnergetic();
        }
    }

    void AddEnergetic()
    {
        // No cap is applied.
        _characterInventory.EnergyDrink += _addOnAdsAmount;
    }

    void UseEnergeticKit()
    {
        _characterInventory.EnergyDrink--;
        Restore();
    }

    void Restore()
    {
        CharParameters_Kostil.inst.tpc.staminaParam = CharParameters_Kostil.inst.Max_stamina;
    }

    /// <summary>
    /// Picks the icon every frame: the count when drinks are in stock or no video can play,
    /// otherwise the video icon. Nothing changes while no player is found.
    /// </summary>
    void Update()
    {
        if (_characterInventory == null)
        {
            FindPlayer();
            if (_characterInventory == null)
                return;
        }

        if (_characterInventory.EnergyDrink > 0)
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
