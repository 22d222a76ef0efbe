/*
 * On start, seats a randomly chosen NPC as the driver of this car, unless the car's seat system
 * already has a driver. Both front doors are marked closed first, in either case.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class SitNPCDriver : MonoBehaviour
{

    [System.Serializable]
    public class HumanDriver
    {
        public NpcTypes.NpcType npcType;
        public string keyName = string.Empty;
    }


    [SerializeField]
    private List<HumanDriver> _npcDriverRandomList;

    private void Start()
    {
        AddHumanDriverInCar(this.transform);
        
    }

    /// <summary>
    /// Picks a list entry uniformly, because the int overload of Random.Range excludes the upper
    /// bound. An empty keyName means any NPC of the entry's type; any other key means that exact
    /// NPC. The instance is spawned at (5000, 5000, 5000) and then handed to SitInCar.
    /// </summary>
    private Transform MakeHumanDriver()
    {
        HumanDriver randomDriver = _npcDriverRandomList[Random.Range(0, _npcDriverRandomList.Count)];
        Transform prefab = null;

        if (randomDriver.keyName == string.Empty)
        {
            prefab = NpcAsset.Instance.GetRandomNpc(randomDriver.npcType);
        } else
        {
            prefab = NpcAsset.Instance.GetExactNpc(randomDriver.keyName);
        }


        return Instantiate(prefab, Vector3.one * 5000f, new Quaternion());
    }

    private void AddHumanDriverInCar(Transform car)
    {
        CarSeatsSystem carSeats = car.GetComponentInChildren<CarSeatsSystem>();

        if (carSeats.DriverDoor)
            carSeats.DriverDoor.IsOpened = false;

        if (carSeats.DriverPassangerDoor)
            carSeats.DriverPassangerDoor.IsOpened = false;

        if (carSeats.HumanDriver != null)
            return;

        Transform humanDriver = MakeHumanDriver();
        humanDriver.GetComponent<GTAThirdPersonCharacter>().SitInCar(car, true);
    }

}
