/*
 * Scenario tests for the AI characters. Each one builds a small scene with the DemoScene helpers,
 * advances the game only through PlayerLoop.Step in fixed slices, and checks AICharacter states
 * and targets, health, the fight controller and the counter-attack list. Waits are written as
 * fixed steps or as StepUntil polls with a time limit. Several tests count on the clock starting
 * at zero, as with the criminal's search at 10 s. Private members are reached by reflection where
 * the scripts expose nothing, and most tests end with AssertNoExceptions from SceneTest.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>AI characters: tactic fight, criminal, follow, walking, fake attack and machine-gun mode.</summary>
public class AITests : SceneTest
{
    /// <summary>
    /// The camera rig stands 2 up and 3 back along z from the given spot, e.g. at (-8, 2, -3) for a
    /// player at (-8, 0, 0). The ground and the rig are made before the player, which is what the
    /// helper returns.
    /// </summary>
    static GameObject Player(Vector3 position)
    {
        DemoScene.Ground();
        DemoScene.CameraRig(position + new Vector3(0, 2, -3));
        return DemoScene.Player(position);
    }

    /// <summary>
    /// Gives the AICharacter of the character DemoScene builds for the key, so tests can read and
    /// change its state, targets and fields directly.
    /// </summary>
    static AICharacter Npc(string key, Vector3 position) => DemoScene.Npc(key, position).GetComponent<AICharacter>();

    static GameObject Car(Vector3 position)
    {
        GameObject car = DemoScene.Car("Car", position);
        // The car is activated before it is returned, so its components take part from the next
        // PlayerLoop step on; tests that seat a character pass the returned transform to SitInCar.
        car.SetActive(true);
        return car;
    }

    // Ground with one short sidewalk, so a walker stays near its start.
    static void ShortSidewalk(Vector3 center)
    {
        GameObject ground = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // A cube 1 high centred at y = -0.5 puts its top face at y = 0, the height the characters
        // are spawned at.
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.transform.localScale = new Vector3(200, 1, 200);
        // Only this patch around the given centre gets the sidewalk area, while the ground cube
        // always sits at the origin, whatever centre is passed.
        NavMesh.AddArea(center, new Vector3(4, 0, 4), DemoScene.SidewalkArea);
    }

    // Runs frames until done() holds, for at most the seconds.
    static bool StepUntil(System.Func<bool> done, float seconds)
    {
        // The condition is tested before each 0.02 s step, so one that already holds costs no
        // step, and a limit of 5 s allows about 250 steps. The final call lets a condition met by
        // the last step still count.
        for (float t = 0; t < seconds && !done(); t += 0.02f)
        {
            PlayerLoop.Step(0.02f);
        }
        return done();
    }

    [Fact]
    public void EnemyNearThePlayerTakesItsPointWaitsPreparesAndStrikes()
    {
        GameObject player = Player(new Vector3(-8, 0, 0));
        CharLife health = player.GetComponent<CharLife>();
        AICharacter enemy = Npc("Enemy", new Vector3(-8, 0, 2.5f));
        // With no chance of a super attack the first strike must be the plain one, which the check
        // on the SuperAttack parameter confirms.
        enemy.SuperAttackProbability = 0;
        Animator animator = enemy.GetComponent<Animator>();

        // Allow at most 5 s for the enemy to start its wind-up.
        Assert.True(StepUntil(() => enemy.PreperingMeleeAttackNow, 5));
        // Time.time is past FightIdleTime when the wind-up starts, so the enemy first waits at
        // least that long from the start of the scene.
        Assert.True(Time.time > enemy.FightIdleTime);
        // By then the enemy must stand within 1 of the point the fight controller hands it near
        // the player.
        Assert.True(Vector3.Distance(enemy.transform.position, FightningController.Instance.GetEnemyPoint(enemy.TPC)) < 1);
        // While it prepares, the enemy is listed as a counter-attack target.
        Assert.Contains(enemy.transform, ContrAttackTargetManager.ContrAttackTargets);
        PlayerLoop.Step(0.5f);
        // Half a second into the wind-up, progress between 0.4 and 0.6 means it runs at about one
        // unit per second.
        Assert.InRange(enemy.stateProgress, 0.4f, 0.6f);

        // The strike must land within the next 0.6 s; the player's health is taken to start at
        // 100.
        Assert.True(StepUntil(() => health.CurrentHealth < 100, 0.6f));
        Assert.False(animator.GetBool("SuperAttack"));
        // After the strike it repositions and leaves the counter list.
        Assert.True(StepUntil(() => !enemy.PreperingMeleeAttackNow, 1));
        Assert.DoesNotContain(enemy.transform, ContrAttackTargetManager.ContrAttackTargets);

        // With a super attack now certain, the next hit, expected within 5 s, must set the
        // SuperAttack parameter.
        enemy.SuperAttackProbability = 1;
        float before = health.CurrentHealth;
        Assert.True(StepUntil(() => health.CurrentHealth < before, 5));
        Assert.True(animator.GetBool("SuperAttack"));
        AssertNoExceptions();
    }

    [Fact]
    public void OnlyTheCurrentEnemyPreparesUnlessItIsBeingHit()
    {
        GameObject player = Player(new Vector3(-8, 0, 0));
        AICharacter first = Npc("Criminal", new Vector3(-8, 0, 5));
        AICharacter second = Npc("Criminal", new Vector3(-8, 0, -5));
        bool firstPrepared = false, secondPrepared = false;
        // The two criminals stand 5 on either side of the player. 400 frames of 0.02 s make 8 s,
        // and the second may not prepare on any single frame.
        for (int frame = 0; frame < 400; frame++)
        {
            PlayerLoop.Step(0.02f);
            firstPrepared |= first.PreperingMeleeAttackNow;
            Assert.False(second.PreperingMeleeAttackNow);
        }
        Assert.True(firstPrepared);
        // Of the two criminals at equal distance, the first is the one made the current enemy.
        Assert.Same(first.TPC, FightningController.Instance.CurrentEnemy);

        // While the player keeps hitting the current enemy, the other may take its turn.
        for (int frame = 0; frame < 150; frame++)
        {
            // A 1-point hit from the player every 10 frames (0.2 s) keeps the current enemy under
            // attack for all 150 frames, which is 15 hits in 3 s. The first criminal must not
            // prepare on any of these frames.
            if (frame % 10 == 0)
            {
                first.GetComponent<CharLife>().TakeDamage(1, player, 0);
            }
            PlayerLoop.Step(0.02f);
            secondPrepared |= second.PreperingMeleeAttackNow;
            Assert.False(first.PreperingMeleeAttackNow);
        }
        Assert.True(secondPrepared);
        AssertNoExceptions();
    }

    [Fact]
    public void WhileTheFlyingPlayerHasNoCurrentEnemyTheOthersWait()
    {
        GameObject player = Player(new Vector3(-8, 0, 0));
        AICharacter first = Npc("Criminal", new Vector3(-8, 0, 5));
        AICharacter second = Npc("Criminal", new Vector3(-8, 0, -5));
        // Two seconds let the fight start before the player switches into FlyState and the current
        // enemy is killed with 1000 damage.
        PlayerLoop.Step(2);
        GTAThirdPersonCharacter tpc = player.GetComponent<GTAThirdPersonCharacter>();
        tpc.TPCState = new FlyState(tpc);
        first.GetComponent<CharLife>().TakeDamage(1000, player, 0);
        PlayerLoop.Step(5);
        // Five seconds later the controller still names no enemy. The second criminal is checked
        // only at this point and must not be preparing.
        Assert.Null(FightningController.Instance.CurrentEnemy);
        Assert.False(second.PreperingMeleeAttackNow);
        AssertNoExceptions();
    }

    [Fact]
    public void DamageRestartsTheWindUpAHitByThePlayerDropsItToIdleAndDeathEndsIt()
    {
        GameObject player = Player(new Vector3(-8, 0, 0));
        CharLife health = player.GetComponent<CharLife>();
        AICharacter enemy = Npc("Enemy", new Vector3(-8, 0, 2.5f));
        CharLife life = enemy.GetComponent<CharLife>();

        // Waiting until the wind-up is past halfway makes a restart visible as progress falling
        // below 0.1.
        Assert.True(StepUntil(() => enemy.stateProgress > 0.5f, 5));
        // Damage given without the player as attacker restarts the wind-up but does not call off
        // the attack.
        life.TakeDamage(5);
        PlayerLoop.Step(0.1f);
        Assert.True(enemy.stateProgress < 0.1f);
        Assert.False(enemy.PreperingMeleeAttackNow);
        Assert.DoesNotContain(enemy.transform, ContrAttackTargetManager.ContrAttackTargets);
        // The wind-up goes on from the start and still ends in the strike.
        Assert.True(StepUntil(() => health.CurrentHealth < 100, 2));

        Assert.True(StepUntil(() => enemy.stateProgress > 0.5f, 5));
        // Damage from the player instead drops the enemy to idle. For the fight idle time less 0.1
        // s it neither prepares nor hurts the player, and then it prepares again within 0.5 s.
        life.TakeDamage(5, player, 0);
        float before = health.CurrentHealth;
        PlayerLoop.Step(enemy.FightIdleTime - 0.1f);
        Assert.False(enemy.PreperingMeleeAttackNow);
        Assert.Equal(before, health.CurrentHealth);
        Assert.True(StepUntil(() => enemy.PreperingMeleeAttackNow, 0.5f));

        // Killed while preparing, it strikes no more and is gone.
        life.TakeDamage(1000);
        PlayerLoop.Step(4);
        Assert.Equal(before, health.CurrentHealth);
        // Relies on the == of UnityEngine.Object treating a destroyed object as null, as in Unity.
        Assert.True(enemy == null);
        Assert.Empty(ContrAttackTargetManager.ContrAttackTargets);
        AssertNoExceptions();
    }

    [Fact]
    public void AFighterGoneLeavesNoHandlerWithTheEventMaster()
    {
        Player(new Vector3(-8, 0, 0));
        AICharacter enemy = Npc("Enemy", new Vector3(-8, 0, 2.5f));
        // OnNPCDamaged is a private instance field, so its handler count is read by reflection. A
        // delegate field with no handler is null, so the count is taken only once the enemy is in
        // Attack.
        var field = typeof(NPCEventMaster).GetField("OnNPCDamaged", BindingFlags.Instance | BindingFlags.NonPublic);
        System.Func<int> handlers = () => ((System.Delegate)field.GetValue(NPCEventMaster.Instance)).GetInvocationList().Length;
        PlayerLoop.Step(0.1f);
        Assert.Equal(AICharacterState.Attack, enemy.CurrentState);
        int fighting = handlers();
        // Destroying the fighter must take away exactly one handler within a single frame.
        Object.Destroy(enemy.gameObject);
        PlayerLoop.Step(0.02f);
        Assert.Equal(fighting - 1, handlers());
    }

    [Fact]
    public void CriminalAttacksThePlayerWithin30AndIsMarkedOnce()
    {
        // At 60 away on z the criminal must stay a plain criminal with no map marker. At 25 away,
        // inside the 30 named by the test, it turns to attack once the player stops climbing.
        GameObject player = Player(new Vector3(-8, 0, -60));
        AICharacter criminal = Npc("Criminal", new Vector3(-8, 0, 0));
        PlayerLoop.Step(1);
        Assert.Equal(AICharacterState.Criminal, criminal.CurrentState);
        Assert.Null(criminal.GetComponent<IndicateObjOnMap>());

        // Near, but the fight controller takes no enemy while the player climbs.
        player.transform.position = criminal.transform.position + new Vector3(0, 0, -25);
        player.GetComponent<GTAThirdPersonCharacter>().IsClimbing = true;
        PlayerLoop.Step(0.5f);
        Assert.Equal(AICharacterState.Criminal, criminal.CurrentState);
        player.GetComponent<GTAThirdPersonCharacter>().IsClimbing = false;
        PlayerLoop.Step(0.5f);
        Assert.Equal(AICharacterState.Attack, criminal.CurrentState);
        Assert.Same(player.transform, criminal.AttackTarget);
        // The attack puts a red IndicateObjOnMap on the criminal.
        Assert.Equal(Color.red, criminal.GetComponent<IndicateObjOnMap>().Color);

        // Forcing the criminal state back shows that it attacks again at once but adds no second
        // marker.
        criminal.ChangeState(AICharacterState.Criminal);
        PlayerLoop.Step(0.5f);
        Assert.Equal(AICharacterState.Attack, criminal.CurrentState);
        Assert.Single(criminal.GetComponents<IndicateObjOnMap>());
        AssertNoExceptions();
    }

    [Fact]
    public void CriminalRunsToAnEmptyCarDropsItWhenTakenAndGetsIntoItLater()
    {
        ShortSidewalk(new Vector3(-8, 0, 0));
        // The car stands away from the sidewalk patch, and within 60 s the criminal's follow point
        // must be the car's position.
        GameObject car = Car(new Vector3(8, 0, 20));
        CarSeatsSystem seats = car.GetComponentInChildren<CarSeatsSystem>();
        AICharacter criminal = Npc("Criminal", new Vector3(-8, 0, 0));
        Assert.True(StepUntil(() => criminal.FollowPoint == car.transform.position, 60));
        // Any transform as HumanDriver makes the car taken. Within 0.1 s the criminal aims at
        // another point, and 5 s later it is still not in a car.
        seats.HumanDriver = new GameObject("Driver").transform;
        PlayerLoop.Step(0.1f);
        Assert.NotEqual(car.transform.position, criminal.FollowPoint);
        PlayerLoop.Step(5);
        Assert.Null(criminal.TPC.SitInCarController);

        // Freeing the seat lets the criminal go back, and within 60 s it must be the car's driver,
        // seated.
        seats.HumanDriver = null;
        Assert.True(StepUntil(() => seats.HumanDriver == criminal.transform, 60));
        Assert.Equal(CharSitInCarController.CharState.sitting, criminal.TPC.SitInCarController.CurState);
        AssertNoExceptions();
    }

    [Theory, InlineData(false), InlineData(true)]
    public void CriminalAttacksTheNearestCitizenOneInACarOnlyWithAGun(bool gun)
    {
        ShortSidewalk(new Vector3(-8, 0, 0));
        AICharacter criminal = Npc("Criminal", new Vector3(-8, 0, 0));
        // In the gun case a pistol with 10 rounds is added as a child, and this is what lets the
        // criminal pick a citizen sitting in a car.
        if (gun)
        {
            RangedWeapon pistol = DemoScene.Child(criminal.gameObject, "Pistol").AddComponent<RangedWeapon>();
            pistol.id = Weapon.WeaponID.pistol;
            pistol.WeaponAmmo = 10;
        }
        AICharacter walker = Npc("Citizen", new Vector3(-8, 0, 10));
        // The two citizens 10 and 20 away are set Idle, and the driver added later is only 3 away,
        // so the chosen target shows whether the seated one was skipped.
        Npc("Citizen", new Vector3(-8, 0, 20)).ChangeState(AICharacterState.Idle);
        walker.ChangeState(AICharacterState.Idle);
        // The nearest, seated in a car just before the search at 10 s (a seated citizen drives off).
        PlayerLoop.Step(9.8f);
        AICharacter driver = Npc("Citizen", new Vector3(-8, 0, -3));
        // The car is placed 2 along x from the driver, and the next 0.4 s carries the clock from
        // 9.8 s past 10 s.
        driver.TPC.SitInCar(Car(new Vector3(-6, 0, -3)).transform, true);
        PlayerLoop.Step(0.4f);
        AICharacter target = gun ? driver : walker;
        Assert.Equal(AICharacterState.Attack, criminal.CurrentState);
        Assert.Same(target.transform, criminal.AttackTarget);

        Assert.True(StepUntil(() => target.GetComponent<CharLife>().CurrentHealth < 100, 5));
        // The target gone, it is a criminal on the street again.
        Object.Destroy(target.gameObject);
        PlayerLoop.Step(0.1f);
        Assert.Equal(AICharacterState.Criminal, criminal.CurrentState);
        AssertNoExceptions();
    }

    [Fact]
    public void CriminalWithAShotgunShootsACitizenDriving15mAway()
    {
        DemoScene.Ground();
        AICharacter criminal = Npc("Criminal", new Vector3(-8, 0, 0));
        RangedWeapon shotgun = DemoScene.Child(criminal.gameObject, "Shotgun", new Vector3(0, 1.2f, 0.3f)).AddComponent<RangedWeapon>();
        shotgun.id = Weapon.WeaponID.shotgun;
        shotgun.WeaponAmmo = 15;
        // Seated just before the criminal's search at 10 s.
        PlayerLoop.Step(9.8f);
        // The driver is 4 along x and 14 along z from the criminal, about 14.6 away (the square
        // root of 16 + 196), inside the 15 m named by the test.
        AICharacter driver = Npc("Citizen", criminal.transform.position + new Vector3(4, 0, 14));
        GameObject car = Car(driver.transform.position);
        driver.TPC.SitInCar(car.transform, true);
        PlayerLoop.Step(1);
        Assert.Same(driver.transform, criminal.AttackTarget);
        // Within 1 s at least one shell is spent. A hit may land on the car or on the driver, so
        // either health dropping passes.
        Assert.True(shotgun.WeaponAmmo < 15);
        Assert.True(car.GetComponent<CarLife>().CurrentHealth < 90 || driver.GetComponent<CharLife>().CurrentHealth < 100);
    }

    [Fact]
    public void CriminalDrivingGetsOutToAttackThePlayer10mAway()
    {
        GameObject player = Player(new Vector3(-8, 0, 0));
        AICharacter criminal = Npc("Criminal", new Vector3(-2, 0, 8));
        // The seated criminal is 6 along x and 8 along z from the player, which is exactly 10 away
        // (the square root of 36 + 64).
        criminal.TPC.SitInCar(Car(new Vector3(-2, 0, 8)).transform, true);
        PlayerLoop.Step(1);
        // Within 1 s it must have left the car and be attacking the player.
        Assert.Null(criminal.TPC.SitInCarController);
        Assert.Equal(AICharacterState.Attack, criminal.CurrentState);
        Assert.Same(player.transform, criminal.AttackTarget);
    }

    [Fact]
    public void FollowerWalksOrRunsToItsTargetAndReturnsWhenItIsGone()
    {
        DemoScene.Ground();
        AICharacter citizen = Npc("Citizen", new Vector3(-8, 0, 0));
        Transform target = new GameObject("Target").transform;
        // The target is 40 ahead along z, so the follower moves straight along z and velocity.z
        // alone gives its speed.
        target.position = new Vector3(-8, 0, 40);
        PlayerLoop.Step(0.1f);

        citizen.FollowTarget = target;
        citizen.ChangeState(AICharacterState.Follow);
        PlayerLoop.Step(0.5f);
        Assert.Equal(target.position, citizen.FollowPoint);
        // Walking speed is about 2.5 after 0.5 s, and running speed is about 5 after 0.2 s more.
        Assert.InRange(citizen.TPC.velocity.z, 2.4f, 2.6f);
        citizen.ChangeState(AICharacterState.FollowRun);
        PlayerLoop.Step(0.2f);
        Assert.InRange(citizen.TPC.velocity.z, 4.9f, 5.1f);

        // Once the target is destroyed, the follower goes back to walking the sidewalk within 0.1
        // s.
        Object.Destroy(target.gameObject);
        PlayerLoop.Step(0.1f);
        Assert.Equal(AICharacterState.WalkingOnSideWalk, citizen.CurrentState);
        AssertNoExceptions();
    }

    [Fact]
    public void CitizenWalksFromWayPointToWayPointOnTheSidewalk()
    {
        DemoScene.Ground();
        AICharacter citizen = Npc("Citizen", new Vector3(-8, 0, 0));
        var wayPoints = new List<Vector3>();
        // 1500 iterations of 0.02 s each, plus 0.2 s more for every new way point seen.
        for (int frame = 0; frame < 1500; frame++)
        {
            PlayerLoop.Step(0.02f);
            Vector3 point = citizen.FollowPoint;
            if (wayPoints.Count > 0 && point == wayPoints[wayPoints.Count - 1])
            {
                continue;
            }
            // A new way point once within 1 of the last (seen a frame later).
            if (wayPoints.Count > 0)
            {
                Vector3 left = wayPoints[wayPoints.Count - 1] - citizen.transform.position;
                // The extra 0.1 over the threshold allows for the walking done before the switch
                // shows: at 2.5 per second, a 0.02 s frame adds 0.05.
                Assert.True(new Vector2(left.x, left.z).magnitude < 1.1f);
            }
            NavMeshHit hit;
            // A radius of 0.01 means the way point lies on the sidewalk area itself; the mask is
            // the single bit for that area's index.
            Assert.True(NavMesh.SamplePosition(point, out hit, 0.01f, 1 << DemoScene.SidewalkArea));
            wayPoints.Add(point);
            // After 0.2 s toward the new point, the citizen must be walking at about 2.5.
            PlayerLoop.Step(0.2f);
            Assert.InRange(citizen.TPC.velocity.magnitude, 2.4f, 2.6f);
        }
        // The run must yield at least three distinct way points.
        Assert.True(wayPoints.Count >= 3);
        AssertNoExceptions();
    }

    [Fact]
    public void CitizensKeepToTheSidewalksAndFollowTheirCorners()
    {
        DemoScene.Ground();
        // A side street off the left sidewalk makes two corners.
        NavMesh.AddArea(new Vector3(-21, 0, 0), new Vector3(20, 0, 6), DemoScene.SidewalkArea);
        AICharacter[] citizens = { Npc("Citizen", new Vector3(-8, 0, 10)), Npc("Citizen", new Vector3(-8, 0, -10)) };
        NavMeshHit hit;
        // 3000 frames make 60 s, and on every frame both citizens must be within 0.5 of sidewalk
        // area.
        for (int frame = 0; frame < 3000; frame++)
        {
            PlayerLoop.Step(0.02f);
            foreach (AICharacter citizen in citizens)
            {
                Assert.True(NavMesh.SamplePosition(citizen.transform.position, out hit, 0.5f, 1 << DemoScene.SidewalkArea));
            }
        }
    }

    [Fact]
    public void FakeAttackFacesItsTargetWithoutDamageAndMachineGunModeStaysOn()
    {
        DemoScene.Ground();
        AICharacter target = Npc("Citizen", new Vector3(-8, 0, 0));
        // The fighter stands at (-6, 0, -2) and the target at (-8, 0, 0), so facing the target
        // means a forward along (-2, 0, 2). The helper gets the target through Set with the name
        // _attackTarget.
        GameObject npc = DemoScene.Root("Fighter", new Vector3(-6, 0, -2));
        npc.AddComponent<AIFakeAttackHelper>().Set("_attackTarget", target.transform);
        npc.AddComponent<AttackControllAI>();
        npc.SetActive(true);
        Animator animator = npc.GetComponent<Animator>();
        // One frame must be enough to turn within 1 degree and enter FightingAttack, while the
        // target's health stays at 100.
        PlayerLoop.Step(0.02f);

        Assert.True(Vector3.Angle(npc.transform.forward, new Vector3(-2, 0, 2)) < 1);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("FightingAttack"));
        Assert.Equal(100, target.GetComponent<CharLife>().CurrentHealth);
        // Clearing MachineGunMode must be undone by the next frame.
        animator.SetBool("MachineGunMode", false);
        PlayerLoop.Step(0.02f);
        Assert.True(animator.GetBool("MachineGunMode"));
        AssertNoExceptions();
    }
}
