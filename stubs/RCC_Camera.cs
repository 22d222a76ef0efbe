// Stands in for the Realistic Car Controller plug-in's camera: follows the player's car from behind.
using UnityEngine;

public class RCC_Camera : MonoBehaviour
{
    [SerializeField] private float _distance = 6f;
    [SerializeField] private float _height = 2f;

    private Transform _playerCar;
    private static RCC_Camera _instance;

    public static RCC_Camera Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<RCC_Camera>();
            }
            return _instance;
        }
    }

    public void SetPlayerCar(GameObject car)
    {
        _playerCar = car.transform;
    }

    private void LateUpdate()
    {
        if (_playerCar == null)
        {
            return;
        }
        transform.position = _playerCar.position - _playerCar.forward * _distance + Vector3.up * _height;
        transform.LookAt(_playerCar.position);
    }
}
