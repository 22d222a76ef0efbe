/*
 * Keeps a Text label showing AchievementsManager.CurrentGold. It sets the text on Awake and
 * OnEnable and on every onGoldChanged event, and also polls it every 0.1 unscaled seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowMoney : MonoBehaviour
{
    [SerializeField]
    private Text _moneyText;
    private int _currentMoney;
    private int _targetMoney;
    private float _lastTime;

    void Awake()
    {
        _moneyText.text = AchievementsManager.CurrentGold.ToString();
        AchievementsManager.onGoldChanged += OnGoldChangeEvent;
    }

    void OnEnable()
    {
        _moneyText.text = AchievementsManager.CurrentGold.ToString();
    }

    void OnDestroy()
    {
        // Unsubscribes so that the static event no longer calls into this destroyed component.
        AchievementsManager.onGoldChanged -= OnGoldChangeEvent;
    }

    void OnGoldChangeEvent()
    {
        if (_moneyText)
        {
            _moneyText.text = AchievementsManager.CurrentGold.ToString();
        }
    }
       
    void Update()
    {
        _lastTime += Time.unscaledDeltaTime;
        if (_lastTime >= 0.1f)
        {
            _lastTime = 0;
            _moneyText.text = AchievementsManager.CurrentGold.ToString();
        }
    }

}
