/*
 * Every half second, looks for the object tagged Player and caches its GTAThirdPersonCharacter.
 * Once one is cached, Work returns at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;

public class TakeGunBtnImageSwitcher : MonoBehaviour
{
    [SerializeField]
    private Sprite _defIcon;
    [SerializeField]
    private Sprite _knifeIcon;
    [SerializeField]
    private Sprite _pistolIcon;
    [SerializeField]
    private Sprite _shotgunIcon;
    [SerializeField]
    private Sprite _automateIcon;
    [SerializeField]
    private Sprite _rocketlunchIcon;
    [SerializeField]
    private Sprite _molotovlunchIcon;
    GTAThirdPersonCharacter _playerPersonal;
    Image _btnImage;
    void Start()
    {
        _btnImage = GetComponent<Image>();
        // Random.value gives a first delay between 0 and 1 second, so separate instances start at
        // different moments.
        InvokeRepeating("Work", UnityEngine.Random.value, 0.5f);
    }

    void Work()
    {
        if (_playerPersonal == null)
        {
            if (GameObject.FindGameObjectWithTag("Player") && GameObject.FindGameObjectWithTag("Player").GetComponent<GTAThirdPersonCharacter>())
            {
                _playerPersonal = GameObject.FindGameObjectWithTag("Player").GetComponent<GTAThirdPersonCharacter>();
            }
            return;
        }
    }
}
