/*
 * Shows combo progress and the super attack's cooldown from FightningController. It subscribes to
 * OnChangeComboIndex in Start, unsubscribing on destroy only if the controller still exists, while
 * Update redraws the cooldown every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ComboWidget : MonoBehaviour
{
    [SerializeField]
    private Image[] _comboImages;

    [SerializeField]
    private Image _highlightingImage;
    [SerializeField]
    private Image coolDownImage;
    private SuperAttack _playerSuperAttack;
    private void Start()
    {
        FightningController.Instance.OnChangeComboIndex += OnChangeComboIndex;

        // Called with 0 so every combo image starts hidden before the first event arrives.
        OnChangeComboIndex(0);
    }
    void OnDestroy()
    {
        if (FightningController.Instance)
        {
            FightningController.Instance.OnChangeComboIndex -= OnChangeComboIndex;
        }
    }

    void Update()
    {
        // The fill empties as CoolDownProgress nears 1, and the overlay disappears once
        // CanActivate is true.
        coolDownImage.fillAmount = 1 - FightningController.Instance.CurrentSuperAttack.CoolDownProgress;
        coolDownImage.gameObject.SetActive(!FightningController.Instance.CurrentSuperAttack.CanActivate);
    }

    public void OnChangeComboIndex(int index)
    {
        for (int i = 0; i < _comboImages.Length; i++)
        {
            // With index 2 and four images, images 0 and 1 are shown and 2 and 3 are hidden.
            _comboImages[i].gameObject.SetActive(i < index);
        }
        _highlightingImage.gameObject.SetActive(index >= FightningController.Instance.MaxComboIndex);
    }

    public void OnPointerClick(PointerEventData eventData)
    {

    }
}
