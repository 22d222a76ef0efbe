/*
 * Spawns traffic cars through the base Generator and prepares each one. It turns on control in the
 * car's RCC_CarControllerV3 and gives it a forward velocity of 10. It closes whichever driver and
 * driver-passenger doors exist and seats a random foot-passenger NPC as driver when the car has
 * none. Finally it reports the car's CarLife to any OnCarSpawned listener. The other overrides
 * only call the base.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.Characters.ThirdPerson;
using TrafficTypes;

public class TrafficCarsGenerator : Generator
{
    public float maxSpeed = 60;
    public int accuracy = 1;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    protected override Transform SpawnNewObject(Transform point, out bool isInstance)
    {
        Transform spawnedPrefab = base.SpawnNewObject(point, out isInstance);

        RCC_CarControllerV3 rccScript = spawnedPrefab.gameObject.GetComponent<RCC_CarControllerV3>();

        rccScript.canControl = true;
        spawnedPrefab.GetComponent<Rigidbody>().velocity = spawnedPrefab.forward * 10;
        AddRandomHumanDriverInCar(spawnedPrefab);

        if (TrafficEventMaster.Instance.OnCarSpawned != null)
        {
            TrafficEventMaster.Instance.OnCarSpawned(spawnedPrefab.GetComponent<CarLife>());
        }

        return spawnedPrefab;
    }

    void AddRandomHumanDriverInCar(Transform car)
    {
        CarSeatsSystem carSeats = car.GetComponentInChildren<CarSeatsSystem>();
        if(carSeats.DriverDoor)
        {
            carSeats.DriverDoor.IsOpened = false;
        }
        if (carSeats.DriverPassangerDoor)
        {
            carSeats.DriverPassangerDoor.IsOpened = false;
        }

            // Doors are closed even on a car that already has a driver; only the NPC creation is
            // skipped.
            if (carSeats.HumanDriver != null)
            return;

        // The NPC is created far from the scene, at 5000 on every axis, and then handed to
        // SitInCar with the car.
        Transform npc = Instantiate(
            NpcAsset.Instance.GetRandomNpc(NpcTypes.NpcType.footPassangers),
            Vector3.one * 5000,
            new Quaternion()
            );

        npc.GetComponent<GTAThirdPersonCharacter>().SitInCar(car, true);
    }

    protected override IEnumerator SpawnObjects()
    {
        return base.SpawnObjects();
    }

    public override void StartGenerate()
    {
        base.StartGenerate();
    }

    public override void StopGenerate()
    {
        base.StopGenerate();
    }
}
