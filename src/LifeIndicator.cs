using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Health bar of the player: its Image fill is the player's health fraction.
/// </summary>
[RequireComponent(typeof(Image))]
public class LifeIndicator : MonoBehaviour
{
    private Image _image;
    private CharLife _playerLife;

    private void Awake()
    {
        _image = GetComponent<Image>();
    }

    private void Update()
    {
        if (_playerLife == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            _playerLife = player ? player.GetComponent<CharLife>() : null;
            if (_playerLife == null)
            {
                return;
            }
        }
        _image.fillAmount = _playerLife.CurrentHealth / _playerLife.MaxHealth;
    }
}
