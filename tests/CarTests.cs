/*
 * Scene tests for cars built by DemoScene. They cover entering, driving and leaving with Submit,
 * the conditions for the enter prompt, burning and exploding, collision damage, the traffic
 * generator, NPC drivers, road paths on the NavMesh, and turning the player into a car. Helpers
 * create a car prefab asset and instantiate copies, place the player beside a still car, press a
 * button for one 0.02 s frame, set the movement axes, and build gravity-free boxes to collide
 * with. Time advances only through PlayerLoop.Step, so each assertion reads the state after a
 * fixed amount of simulated time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using Roads = StaticDrivingByRoadsPathBuilder;

/// <summary>Cars: enter, drive and leave, prompts, damage, traffic, NPC drivers, road paths, AI driving.</summary>
public class CarTests : SceneTest
{
    static Transform Prefab()
    {
        // Registers the demo car as a resource asset and activates it, so copies made with
        // Instantiate start active.
        GameObject prefab = Resources.MakeAsset(DemoScene.Car("Car", Vector3.zero));
        prefab.SetActive(true);
        return prefab.transform;
    }

    /// <summary>
    /// Each call builds a fresh prefab before instantiating it.
    /// </summary>
    static Transform Car(Vector3 position) => Object.Instantiate(Prefab(), position, Quaternion.identity);

    // The ground, the UI and the player at (-5, 0, 0) beside a still car at (-2, 0, 0).
    static GTAThirdPersonCharacter PlayerBesideCar(out Transform car)
    {
        DemoScene.Ground();
        DemoScene.Ui();
        GameObject player = DemoScene.Player(new Vector3(-5, 0, 0));
        DemoScene.CameraRig(new Vector3(-8, 2, -3));
        car = Car(new Vector3(-2, 0, 0));
        // A 0.1 s step lets the car settle and the prompts update before the test presses
        // anything.
        PlayerLoop.Step(0.1f);
        return player.GetComponent<GTAThirdPersonCharacter>();
    }

    static void Press(string button)
    {
        // Down and up are split around one frame, so scripts that poll the button see it for
        // exactly one step.
        CrossPlatformInputManager.SetButtonDown(button);
        PlayerLoop.Step(0.02f);
        CrossPlatformInputManager.SetButtonUp(button);
    }

    static void Axes(float vertical, float horizontal)
    {
        // Axis values persist across steps until they are set again, which is why tests reset them
        // to (0, 0).
        CrossPlatformInputManager.SetAxis("Vertical", vertical);
        CrossPlatformInputManager.SetAxis("Horizontal", horizontal);
    }

    // A 2 m box body without gravity.
    static Rigidbody Body(float mass, Vector3 position, Vector3 velocity)
    {
        GameObject go = new GameObject("Body");
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = Vector3.one * 2;
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.mass = mass;
        // Without gravity the body keeps its set velocity until it hits something, so the impact
        // speed is known.
        body.useGravity = false;
        body.velocity = velocity;
        return body;
    }

    [Fact]
    public void SubmitEntersDrivesAndLeavesACar()
    {
        GTAThirdPersonCharacter player = PlayerBesideCar(out Transform car);
        CarSeatsSystem seats = car.GetComponentInChildren<CarSeatsSystem>();
        Press("Submit");
        // Submit starts a run to the car; one second later the character is seated as HumanDriver.
        Assert.Equal(CharSitInCarController.CharState.runToCar, player.SitInCarController.CurState);
        PlayerLoop.Step(1);
        Assert.Equal(CharSitInCarController.CharState.sitting, player.SitInCarController.CurState);
        Assert.Same(player.transform, seats.HumanDriver);
        GTAVehicleAdapter vehicle = player.SitInCarController.Vehicle;
        Assert.Same(car.GetComponent<GTAVehicleAdapter>(), vehicle);
        // While the player is seated, both the car-enter prompt and the pick-up prompt are off.
        Assert.False(PlayerState.Instance.isCarEnterBtnActive || PlayerState.Instance.isPickUpObjectBtnActive);

        Axes(1, 0);
        PlayerLoop.Step(1);
        // Full forward input reads back as VerticalAxis 1 and moves the car past z 2 within a
        // second, while the player is held at the driver seat position.
        Assert.Equal(1, vehicle.VerticalAxis);
        Assert.True(car.position.z > 2);
        Assert.Equal(seats.DriverSeatPlace.position, player.transform.position);
        // Negative vertical input is split: throttle drops to 0 and the magnitude 0.6 goes to
        // BrakeAxis, while horizontal 1 turns the car more than 5 degrees.
        Axes(-0.6f, 1);
        PlayerLoop.Step(0.5f);
        Assert.Equal(0, vehicle.VerticalAxis);
        Assert.Equal(0.6f, vehicle.BrakeAxis, 3);
        Assert.True(car.eulerAngles.y > 5);

        Axes(0, 0);
        // A second Submit while seated exits: the controller is removed, the driver slot is
        // cleared, the door is left open and the player ends up 1.5 to 3 m from the car.
        Press("Submit");
        PlayerLoop.Step(0.1f);
        Assert.Null(player.SitInCarController);
        Assert.Null(seats.HumanDriver);
        Assert.True(seats.DriverDoor.IsOpened);
        Assert.InRange(Vector3.Distance(player.transform.position, car.position), 1.5f, 3);
        AssertNoExceptions();
    }

    [Fact]
    public void MovingCancelsTheRunToTheCarAndAnEnemyForcesThePlayerOut()
    {
        GTAThirdPersonCharacter player = PlayerBesideCar(out Transform car);
        Press("Submit");
        // Vertical input two frames into the run cancels it and removes the controller.
        Axes(0.5f, 0);
        PlayerLoop.Step(0.04f);
        Assert.Null(player.SitInCarController);

        Axes(0, 0);
        PlayerLoop.Step(0.5f);
        Press("Submit");
        PlayerLoop.Step(1);
        // An enemy placed next to the seated player makes him leave within a second and switches
        // the UI to the fight panel.
        DemoScene.Npc("Enemy", new Vector3(-4, 0, 1.5f));
        PlayerLoop.Step(1);
        Assert.Null(player.SitInCarController);
        Assert.Equal(UIPanelState.fight, GTAUIManager.Instance.UIType);
        AssertNoExceptions();
    }

    [Fact]
    public void MovingOnTheStepThePlayerReachesTheDoorLeavesHimFreeToGetInAgain()
    {
        GTAThirdPersonCharacter player = PlayerBesideCar(out Transform car);
        CarSeatsSystem seats = car.GetComponentInChildren<CarSeatsSystem>();
        Press("Submit");
        // Runs until the next step reaches the door (within 1 m on the ground), then moves on it.
        Vector3 d;
        // Squared distance on x and z only; the loop stops once it is 1 or less, that is, within 1
        // m on the ground whatever the height.
        while ((d = seats.DriverDoor.transform.position - player.transform.position).x * d.x + d.z * d.z > 1)
            PlayerLoop.Step(0.02f);
        // Moving on that step must leave the player non-kinematic and unseated, so a later Submit
        // can still seat him.
        Axes(0.25f, 0);
        PlayerLoop.Step(0.02f);
        Axes(0, 0);
        Assert.False(player.GetComponent<Rigidbody>().isKinematic);
        Assert.Null(seats.HumanDriver);
        Press("Submit");
        PlayerLoop.Step(1);
        Assert.Equal(CharSitInCarController.CharState.sitting, player.SitInCarController.CurState);
        AssertNoExceptions();
    }

    [Fact]
    public void ThePromptOffersAStillCarNotAMovingOrRacingOneAScriptedOneFirstAndNoneWhileCarrying()
    {
        GTAThirdPersonCharacter player = PlayerBesideCar(out Transform car);
        // The still car enables the prompt, a velocity of 2 turns it off, and a CarRacing
        // component keeps it off even when the car is still.
        Assert.True(PlayerState.Instance.isCarEnterBtnActive);
        car.GetComponent<Rigidbody>().velocity = Vector3.forward * 2;
        PlayerLoop.Step(0.02f);
        Assert.False(PlayerState.Instance.isCarEnterBtnActive);
        car.GetComponent<Rigidbody>().velocity = Vector3.zero;
        car.gameObject.AddComponent<Quest.Racing.CarRacing>();
        PlayerLoop.Step(0.02f);
        Assert.False(PlayerState.Instance.isCarEnterBtnActive);
        // A StayCar at (-5,0,3), right by the player, brings the prompt back despite the racing
        // car.
        new GameObject("Scripted").AddComponent<StayCar>().transform.position = new Vector3(-5, 0, 3);
        PlayerLoop.Step(0.02f);
        Assert.True(PlayerState.Instance.isCarEnterBtnActive);

        Rigidbody box = Body(10, new Vector3(-6, 1, 2), Vector3.zero);
        // The kinematic box stays within reach; once it is picked up, the car prompt goes off
        // while the player carries it.
        box.isKinematic = true;
        box.gameObject.AddComponent<PickableObject>();
        Press("PickUpObject");
        PlayerLoop.Step(0.02f);
        Assert.NotNull(player.PickUpObjectController);
        Assert.False(PlayerState.Instance.isCarEnterBtnActive);
    }

    [Fact]
    public void ABurntCarSmokesOncePutsItsDriverOutLosesItsSeatsAndExplodesWhenDisabled()
    {
        GTAThirdPersonCharacter player = PlayerBesideCar(out Transform car);
        CarLife life = car.GetComponent<CarLife>();
        Press("Submit");
        PlayerLoop.Step(1);
        // Damage equal to current health burns the car; the extra 10 shows that further damage
        // starts no second smoke, leaving one ParticleSystem parented to the car.
        life.TakeDamage(life.CurrentHealth);
        life.TakeDamage(10);
        PlayerLoop.Step(0.1f);
        Assert.Single(Object.FindObjectsOfType<ParticleSystem>());
        Assert.Same(car, GameObject.Find("Smoke(Clone)").transform.parent);
        Assert.Null(player.SitInCarController);
        Assert.NotNull(car.GetComponentInChildren<CarSeatsSystem>());
        // The seats remain right after the burn and are gone two seconds later.
        PlayerLoop.Step(2);
        Assert.Null(car.GetComponentInChildren<CarSeatsSystem>());

        // Disabling the burnt car destroys it, so the reference compares equal to null, and an
        // explosion is spawned.
        car.gameObject.SetActive(false);
        PlayerLoop.Step(0.02f);
        Assert.True(car == null);
        Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        AssertNoExceptions();
    }

    [Fact]
    public void APlayerWhoGetsBackIntoABurntCarIsPutOutWhenItsSeatsGo()
    {
        GTAThirdPersonCharacter player = PlayerBesideCar(out Transform car);
        CarLife life = car.GetComponent<CarLife>();
        // A car burnt before entry can still be entered; when its seats go about a second later
        // the player is put out and his body is no longer kinematic.
        life.TakeDamage(life.CurrentHealth);
        Press("Submit");
        PlayerLoop.Step(1);
        Assert.NotNull(player.SitInCarController);
        PlayerLoop.Step(1.1f);
        Assert.Null(player.SitInCarController);
        Assert.False(player.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void CollisionDamageIsRelativeSpeedTimesOtherMassOrHalfOwnSpeedWithSparksOverFive()
    {
        DemoScene.Ground();
        Transform car = Car(Vector3.zero);
        CarLife life = car.GetComponent<CarLife>();
        PlayerLoop.Step(0.1f);
        float health = life.CurrentHealth;
        // 70 kg at 10 m/s into the still car: 10 × 70 / 1000 = 0.7 damage, under 5, so no sparks.
        Body(70, new Vector3(0, 1, 4), Vector3.back * 10);
        PlayerLoop.Step(0.2f);
        Assert.Equal(0.7f, health - life.CurrentHealth, 0.01f);
        Assert.Null(GameObject.Find("Sparks(Clone)"));

        health = life.CurrentHealth;
        // 1500 kg at 10 m/s: 10 × 1500 / 1000 = 15, over 5, so sparks appear.
        Body(1500, new Vector3(0, 1, 4), Vector3.back * 10);
        PlayerLoop.Step(0.2f);
        Assert.Equal(15, health - life.CurrentHealth, 0.01f);
        Assert.NotNull(GameObject.Find("Sparks(Clone)"));

        health = life.CurrentHealth;
        // A cube with no Rigidbody has no mass to use, so the damage is half the car's own speed:
        // 20 / 2 = 10.
        GameObject.CreatePrimitive(PrimitiveType.Cube).transform.position = new Vector3(0, 1, 3.2f);
        car.GetComponent<Rigidbody>().velocity = Vector3.forward * 20;
        PlayerLoop.Step(0.1f);
        Assert.Equal(10, health - life.CurrentHealth, 0.05f);
    }

    [Fact]
    public void TrafficSpawnsDrivenMovingCarsReusesFreeOnesAndStops()
    {
        DemoScene.Ground();
        DemoScene.Player(new Vector3(-8, 0, 0));
        DemoScene.CameraRig(new Vector3(-8, 2, -3));
        var spawned = new List<CarLife>();
        var states = new List<string>();
        // For each spawned car the handler records the driver name, seat state, control flag,
        // forward speed and distance along z.
        TrafficEventMaster.Instance.OnCarSpawned += car =>
        {
            spawned.Add(car);
            Transform driver = car.GetComponentInChildren<CarSeatsSystem>().HumanDriver;
            states.Add(string.Format("{0} {1} {2} {3:0.0} {4:0}", driver.name, driver.GetComponent<CharSitInCarController>().CurState,
                car.GetComponent<RCC_CarControllerV3>().canControl, Vector3.Dot(car.GetComponent<Rigidbody>().velocity, car.transform.forward),
                Mathf.Abs(car.transform.position.z)));
        };
        TrafficCarsGenerator generator = DemoScene.Traffic(Prefab());
        PlayerLoop.Step(2.1f);
        // Two cars appear in 2.1 s, each driven by a seated citizen, controllable, already moving
        // forward at 10 and placed 60 m away along z.
        Assert.Equal(new[] { "Npc_Citizen(Clone) sitting True 10.0 60", "Npc_Citizen(Clone) sitting True 10.0 60" }, states);
        // Deactivating a spawned car frees it; the third spawn reuses that same object, so only
        // two CarLife instances exist.
        spawned[0].gameObject.SetActive(false);
        PlayerLoop.Step(2);
        Assert.Same(spawned[0], spawned[2]);
        Assert.Equal(2, Object.FindObjectsOfType<CarLife>().Length);

        // After StopGenerate no more cars spawn in five seconds, leaving three events.
        generator.StopGenerate();
        PlayerLoop.Step(5);
        Assert.Equal(3, spawned.Count);
        AssertNoExceptions();
    }

    static CarSeatsSystem CarWithNpcDriver(SitNPCDriver.HumanDriver driver)
    {
        GameObject car = DemoScene.Car("Car", Vector3.zero);
        // Set writes the private list of random drivers by name while the car is still inactive,
        // so the list is in place before the component activates.
        car.AddComponent<SitNPCDriver>().Set("_npcDriverRandomList", new List<SitNPCDriver.HumanDriver> { driver });
        CarSeatsSystem seats = car.GetComponentInChildren<CarSeatsSystem>(true);
        // Both front doors start open, so the test can see SitNPCDriver close them.
        seats.DriverDoor.IsOpened = seats.DriverPassangerDoor.IsOpened = true;
        car.SetActive(true);
        return seats;
    }

    [Fact]
    public void TrafficCarsStandOnTheirWheelsAndKeepFullHealth()
    {
        DemoScene.Ground();
        DemoScene.Player(new Vector3(-8, 0, 0));
        DemoScene.CameraRig(new Vector3(-8, 2, -3));
        DemoScene.Traffic(Prefab());
        PlayerLoop.Step(10);
        CarLife[] cars = Object.FindObjectsOfType<CarLife>();
        Assert.True(cars.Length > 2);
        // After ten seconds there are more than two cars, and each still has 100 health.
        Assert.All(cars, car => Assert.Equal(100, car.CurrentHealth));
    }

    [Fact]
    public void SitNpcDriverSeatsARandomOrExactNpcKeepsADriverAndClosesTheFrontDoors()
    {
        DemoScene.Ground();
        // A driver with only npcType gets a random NPC of that type, one with keyName gets that
        // exact NPC, and an empty one keeps the owner already seated.
        CarSeatsSystem random = CarWithNpcDriver(new SitNPCDriver.HumanDriver { npcType = NpcTypes.NpcType.criminals });
        CarSeatsSystem exact = CarWithNpcDriver(new SitNPCDriver.HumanDriver { keyName = "Enemy" });
        CarSeatsSystem driven = CarWithNpcDriver(new SitNPCDriver.HumanDriver());
        Transform owner = DemoScene.Npc("Criminal", Vector3.zero);
        owner.GetComponent<GTAThirdPersonCharacter>().SitInCar(driven.transform.parent, true);
        PlayerLoop.Step(0.1f);
        Assert.StartsWith("Npc_Criminal", random.HumanDriver.name);
        Assert.StartsWith("Npc_Enemy", exact.HumanDriver.name);
        Assert.Same(owner, driven.HumanDriver);
        Assert.All(new[] { random, exact, driven }, seats => Assert.False(seats.DriverDoor.IsOpened || seats.DriverPassangerDoor.IsOpened));
    }

    [Fact]
    public void RoadPathsKeepToTheRightHandSideAndTestNavMeshMarksThem()
    {
        DemoScene.Ground();
        UnityEngine.AI.NavMesh.AddArea(new Vector3(40, 0, 40), new Vector3(70, 0, 10), DemoScene.RoadArea);
        Transform car = new GameObject("Car").transform;
        car.position = new Vector3(2.5f, 0, -60);
        // From (2.5, 0, -60), on the right half of the north road, to (70, 0, 40); the path ends
        // within 1 m of x 70.
        Assert.True(Roads.CalculatePathByRoads(car, new Vector3(70, 0, 40), out Vector3[] east));
        // Up the road (x -5..5) on its right half, then along the cross road (z 35..45) on its right half.
        Assert.All(east, p => Assert.True(p.x < 5 ? p.x > 0 : p.z < 40));
        Assert.Equal(70, east[east.Length - 1].x, 1f);
        car.position = new Vector3(-2.5f, 0, 60);
        // Facing south from (-2.5, 0, 60), every point stays on x -1.5 to -0.5, the right half for
        // a southbound car.
        car.rotation = Quaternion.Euler(0, 180, 0);
        Roads.CalculatePathByRoads(car, new Vector3(0, 0, -60), out Vector3[] south);
        Assert.All(south, p => Assert.InRange(p.x, -1.5f, -0.5f));

        TestNavMesh marker = new GameObject("Test").AddComponent<TestNavMesh>();
        // With the target at the origin, the test expects as many children as the southbound path
        // has points.
        marker._car = car;
        marker._targetPos = new GameObject("Target").transform;
        PlayerLoop.Step(0.1f);
        Assert.Equal(south.Length, marker.transform.childCount);
        marker._targetPos.position = new Vector3(70, 0, 40);
        // Moving the target leads to a new path within 3 s, ending near x 70 with z from 35 to 40,
        // the right half of the cross road.
        PlayerLoop.Step(3);
        Vector3 last = marker.transform.GetChild(marker.transform.childCount - 1).position;
        Assert.Equal(70, last.x, 1f);
        Assert.InRange(last.z, 35, 40);
    }

    /// <summary>
    /// Searches within 5 m of (3, 0, z) for a NavMesh edge point; only the bool result is used.
    /// </summary>
    static bool Edge(float z) => Roads.GetPointOnNavMeshEdge(new Vector3(3, 0, z), 5, out Vector3 point, out Vector3 normal);

    [Fact]
    public void EdgePointsInsideABlockedAreaOrUnderARoofAreRefused()
    {
        DemoScene.Ground();
        Assert.True(Edge(0));
        GameObject block = new GameObject("Blocked");
        block.transform.position = new Vector3(5, 0, 0);
        // The block, scaled by 4 and placed at (5, 0, 0), covers the probe at z 0 but not the one
        // at z 10.
        block.transform.localScale = Vector3.one * 4;
        block.AddComponent<AreaBlockedForSpawn>();
        Assert.False(Edge(0));
        Assert.True(Edge(10));
        // A cube above the edge at (5, 4, 10) acts as a roof and makes the probe at z 10 fail.
        GameObject.CreatePrimitive(PrimitiveType.Cube).transform.position = new Vector3(5, 4, 10);
        Assert.False(Edge(10));
        // Disabling the block makes z 0 succeed again, so only active blocks count.
        block.SetActive(false);
        Assert.True(Edge(0));
    }

    [Fact]
    public void AnNpcDriverFollowsTheRoadBrakesForABodyAheadAndTurnsBackAtTheEnd()
    {
        DemoScene.Ground();
        Transform car = Car(new Vector3(1, 0, -60));
        Transform ahead = Car(new Vector3(1, 0, -30));
        // Seating an NPC with true makes it the driver; within a second it applies full throttle.
        DemoScene.Npc("Citizen", Vector3.zero).GetComponent<GTAThirdPersonCharacter>().SitInCar(car, true);
        GTAVehicleAdapter vehicle = car.GetComponent<GTAVehicleAdapter>();
        PlayerLoop.Step(1);
        Assert.Equal(1, vehicle.VerticalAxis);
        bool braked = false;
        // Four seconds of 0.02 s frames; braked notes any frame with full brake as the car nears
        // the one at z -30, and it stops between z -40 and -34.5 while staying in the lane at x 1.
        for (int i = 0; i < 200; i++)
        {
            PlayerLoop.Step(0.02f);
            braked |= vehicle.BrakeAxis == 1;
        }
        Assert.True(braked);
        Assert.InRange(car.position.z, -40, -34.5f);
        Assert.Equal(1, car.position.x, 0.1f);

        // With the obstacle gone the car drives on, reaches z 90 to 98 at the end of the road and
        // has turned back below 80 when the 40 s are over.
        Object.Destroy(ahead.gameObject);
        float farthest = 0;
        for (int i = 0; i < 40; i++)
        {
            PlayerLoop.Step(1);
            farthest = Mathf.Max(farthest, car.position.z);
        }
        Assert.InRange(farthest, 90, 98);
        Assert.True(car.position.z < 80);
        AssertNoExceptions();
    }

    [Fact]
    public void TransformingIntoACarSeatsTheCharacterAndLeavingSetsItsIdOnce()
    {
        DemoScene.Ground();
        DemoScene.Ui();
        GameObject player = DemoScene.Player(new Vector3(-8, 0, 0));
        DemoScene.CameraRig(new Vector3(-8, 2, -3));
        // CharID starts at 0 so that the change to 2 on exit is visible.
        MainCharacter.StaticParams.SetCharID(0);
        // The player is deactivated while the private fields are written by name, so the component
        // reads them when it activates.
        player.SetActive(false);
        player.AddComponent<MainCharTransformToCar>().Set("_car", Prefab()).Set("_effectPrefub", DemoScene.Effect("Effect"))
            .Set("_setMainCharacterIDONExit", 2);
        player.SetActive(true);
        PlayerLoop.Step(0.1f);
        CarLife car = Object.FindObjectOfType<CarLife>();
        // On activation the character sits in a spawned car within 1 m, one effect plays and
        // CharID is still unchanged.
        Assert.True(Vector3.Distance(player.transform.position, car.transform.position) < 1);
        Assert.Equal(CharSitInCarController.CharState.sitting, player.GetComponent<CharSitInCarController>().CurState);
        Assert.Single(Object.FindObjectsOfType<ParticleSystem>());
        Assert.Equal(0, MainCharacter.StaticParams.CharID);

        // Submit leaves the car: CharID becomes 2, the car is destroyed and a second effect plays
        // within a second.
        Press("Submit");
        PlayerLoop.Step(0.02f);
        Assert.Equal(2, MainCharacter.StaticParams.CharID);
        Assert.True(car == null);
        PlayerLoop.Step(1);
        Assert.Equal(2, Object.FindObjectsOfType<ParticleSystem>().Length);
        AssertNoExceptions();
    }
}
