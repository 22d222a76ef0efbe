/*
 * On start, spawns a car at this character's position, seats the character through SitInCar and
 * plays an effect. Each physics step it checks the seating controller. Once the controller is gone
 * or no longer in the sitting state, it sets the main character id, destroys the car, plays the
 * effect again and disables itself, so the exit runs once.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class MainCharTransformToCar : MonoBehaviour
{
    [SerializeField]
    private Transform _car;
    [SerializeField]
    private Transform _effectPrefub;

    [SerializeField]
    private int _setMainCharacterIDONExit;
    private CharSitInCarController _carController;
    private Transform _carTransform;

    private void Start()
    {
        // Only the yaw is kept, so the car spawns level even if the character is tilted.
        Transform carObj= Instantiate(_car, transform.position , Quaternion.Euler(0f, transform.eulerAngles.y, 0f));
        _carController = GetComponent<GTAThirdPersonCharacter>().SitInCar(carObj, true);
        _carTransform = carObj;
        Instantiate(_effectPrefub, this.transform.position, this.transform.rotation);
    }

    private void FixedUpdate()
    {
        
        if (_carController == null || _carController.CurState != CharSitInCarController.CharState.sitting)
        {
            MainCharacter.StaticParams.SetCharID(_setMainCharacterIDONExit);
            if (_carTransform)
                Destroy(_carTransform.gameObject);

            Instantiate(_effectPrefub, this.transform.position, this.transform.rotation);
            enabled = false;
        }
    }

    private void OnDestroy()
    {
        if (_carTransform)
            Destroy(_carTransform.gameObject);

        Instantiate(_effectPrefub, this.transform.position, this.transform.rotation);
    }
   

}
