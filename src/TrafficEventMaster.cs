using System;
using UnityEngine;

/// <summary>
/// Traffic events; found or made on first use.
/// </summary>
public class TrafficEventMaster : MonoBehaviour
{
    // Raised with the car's CarLife once a traffic car is spawned and has its driver.
    public Action<CarLife> OnCarSpawned;

    private static TrafficEventMaster _instance;

    public static TrafficEventMaster Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TrafficEventMaster>();
                if (_instance == null)
                {
                    _instance = new GameObject("TrafficEventMaster").AddComponent<TrafficEventMaster>();
                }
            }
            return _instance;
        }
    }
}
