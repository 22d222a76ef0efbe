/*
 * Drives the player character through a stepped simulation, one test per control: running and
 * jumping, tilt steering, flight, stun and blocking states, the camera rig, picking up and
 * carrying objects, the thrown shield, foot grounding and foot IK, and stamina. Each test builds
 * its scene with Scene, sets input through the CrossPlatformInputManager setters or Input, and
 * advances time with PlayerLoop.Step. It then checks positions, states and animator values of the
 * returned character. Press, Box and Peak are helpers shared by the tests, and the base class
 * empties the scene before and after each test.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;
using static UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager;

/// <summary>The player's own controls: move, jump, fly, stun, camera, pick up, shield, feet.</summary>
public class PlayerTests : SceneTest
{
    // Ground, the player at (-8, 0, 0) and the camera rig behind it.
    static GTAThirdPersonCharacter Scene()
    {
        DemoScene.Ground();
        GameObject player = DemoScene.Player(new Vector3(-8, 0, 0));
        DemoScene.CameraRig(new Vector3(-8, 2, -3));
        // A first 0.1 s step runs the new objects for a few frames before the test sets any input.
        PlayerLoop.Step(0.1f);
        return player.GetComponent<GTAThirdPersonCharacter>();
    }

    /// <summary>
    /// Holds the button for a single 0.02 s step and then releases it, so the down press is seen
    /// for exactly one step; the release itself is only seen in the caller's next step.
    /// </summary>
    static void Press(string button)
    {
        SetButtonDown(button);
        PlayerLoop.Step(0.02f);
        SetButtonUp(button);
    }

    /// <summary>
    /// The default unit BoxCollider is raised by 0.5, so the box's bottom sits at position.y and it
    /// rests on the ground. The caller adds behaviour components such as PickableObject after
    /// activation. Mass is 50 for the pick-up tests and 5 for carried bags.
    /// </summary>
    static GameObject Box(Vector3 position, float mass)
    {
        GameObject box = DemoScene.Root("Box", position);
        box.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        box.AddComponent<Rigidbody>().mass = mass;
        box.SetActive(true);
        return box;
    }

    // Runs frame by frame and returns the highest the player got.
    static float Peak(GTAThirdPersonCharacter tpc, float seconds)
    {
        // Starts below any reachable height, so the first frame always sets the peak.
        float peak = float.MinValue;
        // Steps one frame at a time rather than in one Step(seconds) call, so the height is
        // sampled between frames and the top of the arc is not missed.
        for (float t = 0; t < seconds; t += PlayerLoop.FrameTime)
        {
            PlayerLoop.Step(PlayerLoop.FrameTime);
            peak = Mathf.Max(peak, tpc.transform.position.y);
        }
        return peak;
    }

    [Fact]
    public void VerticalRunsAlongTheCameraAndJumpRisesAndLands()
    {
        GTAThirdPersonCharacter tpc = Scene();
        // The rig sits behind the player on -z, so forward along the camera is +z.
        SetAxis("Vertical", 1);
        PlayerLoop.Step(1);
        // About 5 m in 1 s is a run speed of about 5 m/s, while x held at -8 shows there is no
        // sideways drift.
        Assert.InRange(tpc.transform.position.z, 4.5f, 5.5f);
        Assert.Equal(-8f, tpc.transform.position.x, 2);
        Assert.True(tpc.M_IsGrounded);
        Assert.Equal(1f, tpc.M_Animator.GetFloat("Forward"), 2);

        SetAxis("Vertical", 0);
        // With the axis released, one jump press must lift the player over 1.5 m within 1.5 s and
        // then land it grounded at y 0.
        Press("Jump");
        Assert.True(Peak(tpc, 1.5f) > 1.5f);
        Assert.True(tpc.M_IsGrounded);
        Assert.Equal(0f, tpc.transform.position.y, 2);
        AssertNoExceptions();
    }

    [Fact]
    public void TiltSteersOnlyPastTheDeadZone()
    {
        GTAThirdPersonCharacter tpc = Scene();
        // User control is switched off so only AlternativeUIController steers; holding the left
        // mouse button and tilting the device are its input.
        tpc.GetComponent<GTAThirdPersonUserControl>().enabled = false;
        tpc.gameObject.AddComponent<AlternativeUIController>();
        Input.SetMouseButton(0, true);
        Input.acceleration = new Vector3(0.2f, 0, 0);
        PlayerLoop.Step(1);
        // At 0.2 sideways tilt the player moves at 5 m/s but its yaw stays 0, so this tilt is
        // inside the dead zone.
        Assert.Equal(5f, tpc.velocity.magnitude, 1);
        Assert.Equal(0f, tpc.transform.eulerAngles.y, 1);

        // A 0.5 tilt is past the dead zone and turns the player to between 20° and 90° within 0.2
        // s.
        Input.acceleration = new Vector3(0.5f, 0, 0);
        PlayerLoop.Step(0.2f);
        Assert.InRange(tpc.transform.eulerAngles.y, 20f, 90f);
        AssertNoExceptions();
    }

    [Fact]
    public void FlightStartsOnJumpFollowsTheAxesAndEndsOnJump()
    {
        GTAThirdPersonCharacter tpc = Scene();
        tpc.canFly = true;
        Press("Jump");
        Assert.True(tpc.IsFlying);
        SetAxis("Vertical", 1);
        SetAxis("Up", 1);
        SetAxis("Horizontal", 0.5f);
        PlayerLoop.Step(1);
        // One second of Up 1 raises the player 4–6 m, Vertical 1 carries it past z 7, and
        // Horizontal 0.5 turns its heading to 30–60°.
        Assert.InRange(tpc.transform.position.y, 4f, 6f);
        Assert.True(tpc.transform.position.z > 7f);
        Assert.InRange(tpc.transform.eulerAngles.y, 30f, 60f);

        SetAxis("Vertical", 0);
        SetAxis("Up", 0);
        // A second jump press clears TPCState at once, and within 3 s the player is back on the
        // ground.
        Press("Jump");
        Assert.Null(tpc.TPCState);
        PlayerLoop.Step(3);
        Assert.True(tpc.M_IsGrounded);
        AssertNoExceptions();
    }

    [Fact]
    public void StunAndBlockingControlEndThemselves()
    {
        GTAThirdPersonCharacter tpc = Scene();
        // A 3 s stun: at 2.9 s the state is still StunState and forward input has not moved the
        // player, while at 3.1 s the state is cleared and the same input moves it again.
        tpc.SetStun(true, 3, 0.5f);
        SetAxis("Vertical", 1);
        PlayerLoop.Step(2.9f);
        Assert.IsType<StunState>(tpc.TPCState);
        Assert.Equal(0f, tpc.transform.position.z, 2);
        PlayerLoop.Step(0.2f);
        Assert.Null(tpc.TPCState);
        PlayerLoop.Step(0.5f);
        Assert.True(tpc.transform.position.z > 1f);
        tpc.SetStun(true, 3, 0.5f);
        // SetStun(false, ...) right after a stun ends it without waiting for its time to run out.
        tpc.SetStun(false, 0, 0);
        Assert.Null(tpc.TPCState);

        // Lifted under BlockingControl: grounding follows the fall and the landing.
        SetAxis("Vertical", 0);
        // The player is raised 2 m: it is not grounded after 0.1 s and has landed by 1.6 s with
        // BlockingControl still set. By 3.1 s the state has cleared itself.
        tpc.transform.position += Vector3.up * 2;
        tpc.TPCState = new BlockingControl(tpc);
        PlayerLoop.Step(0.1f);
        Assert.False(tpc.M_IsGrounded);
        PlayerLoop.Step(1.5f);
        Assert.True(tpc.M_IsGrounded);
        Assert.IsType<BlockingControl>(tpc.TPCState);
        PlayerLoop.Step(1.5f);
        Assert.Null(tpc.TPCState);
        AssertNoExceptions();
    }

    [Fact]
    public void CameraFollowsTheHipsOrbitsRecentresAndKeepsOutOfWalls()
    {
        GTAThirdPersonCharacter tpc = Scene();
        Transform rig = CameraFollowChar.inst.transform, hips = tpc.transform.Find("Hips");
        // After 3 s the rig has settled 3 m from the hips, level with them and behind them on -z.
        PlayerLoop.Step(3);
        Assert.Equal(3f, Vector3.Distance(rig.position, hips.position), 1);
        Assert.Equal(hips.position.y, rig.position.y, 2);
        Assert.True(rig.position.z < hips.position.z);

        // Mouse X is held for 0.2 s and then released. 0.5 s later the rig yaw reads 50°, compared
        // to whole degrees.
        SetAxis("Mouse X", 1);
        PlayerLoop.Step(0.2f);
        SetAxis("Mouse X", 0);
        PlayerLoop.Step(0.5f);
        Assert.Equal(50f, rig.eulerAngles.y, 0);

        // Two seconds of forward movement recentre the rig: its yaw matches the player's, and the
        // hips are more than 2 m ahead of it along the player's forward.
        SetAxis("Vertical", 1);
        PlayerLoop.Step(2);
        Assert.Equal(tpc.transform.eulerAngles.y, rig.eulerAngles.y, 0);
        Assert.True(Vector3.Dot(hips.position - rig.position, tpc.transform.forward) > 2f);

        SetAxis("Vertical", 0);
        PlayerLoop.Step(1);
        // A 4 m cube centred 4 m behind the hips has its near face 2 m behind them. The 3 m follow
        // distance would put the rig inside the cube, so it must pull in under 2 m and stay out of
        // the box.
        GameObject wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
        wall.transform.localScale = new Vector3(4, 4, 4);
        wall.transform.position = hips.position - tpc.transform.forward * 4f;
        PlayerLoop.Step(0.5f);
        Assert.True(Vector3.Distance(rig.position, hips.position) < 2f);
        Assert.False(wall.GetComponent<BoxCollider>().bounds.Contains(rig.position));
        AssertNoExceptions();
    }

    [Fact]
    public void PickUpButtonRunsToTheObjectHoldsItAndDropsIt()
    {
        GTAThirdPersonCharacter tpc = Scene();
        // The box stands 3 m ahead. A press starts runToObj, and after 1 s the state is holding
        // with this box lifted above 2 m.
        GameObject box = Box(new Vector3(-8, 0, 3), 50);
        box.AddComponent<PickableObject>();
        Press("PickUpObject");
        Assert.Equal(CharPickingUpObject.PickingState.runToObj, tpc.PickUpObjectController.PickingUpState);
        PlayerLoop.Step(1);
        Assert.Equal(CharPickingUpObject.PickingState.holding, tpc.PickUpObjectController.PickingUpState);
        Assert.Same(box.transform, tpc.PickUpObjectController.PickedObject);
        Assert.True(box.transform.position.y > 2f);

        // A second press removes the controller at once. The test uses == null because a destroyed
        // Unity object only compares equal to null through Unity's overloaded operator.
        Press("PickUpObject");
        Assert.True(tpc.PickUpObjectController == null);
        PlayerLoop.Step(2);
        // After the drop the box is non-kinematic again, rests at y 0 and lies more than 2 m ahead
        // of the player.
        Assert.False(box.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(0f, box.transform.position.y, 2);
        Assert.True(box.transform.position.z > tpc.transform.position.z + 2);
        AssertNoExceptions();
    }

    [Fact]
    public void AutoTakeObjectPutsItsCarryableInThePlayersHand()
    {
        GTAThirdPersonCharacter tpc = Scene();
        // With AutoTakeObject no button is needed: within 2 s the bag 0.5 m in front is in hand,
        // OnTaked has fired once, and the bag sits exactly on the right-hand bone.
        GameObject bag = Box(new Vector3(-8, 0, 0.5f), 5);
        CarrybleObject carried = bag.AddComponent<CarrybleObject>();
        bag.AddComponent<AutoTakeObject>();
        int taken = 0, dropped = 0;
        carried.OnTaked += () => taken++;
        carried.OnDroped += () => dropped++;
        PlayerLoop.Step(2);
        Assert.Same(carried, tpc.ObjectInHand);
        Assert.Equal(1, taken);
        Assert.Equal(tpc.M_Animator.GetBoneTransform(HumanBodyBones.RightHand).position, bag.transform.position);

        // Clearing ObjectInHand is the drop: OnDroped fires once and the Rigidbody is no longer
        // kinematic.
        tpc.ObjectInHand = null;
        Assert.Equal(1, dropped);
        Assert.False(bag.GetComponent<Rigidbody>().isKinematic);
        AssertNoExceptions();
    }

    [Fact]
    public void ACarriedObjectLinesItsTurnedPivotUpWithTheHand()
    {
        GTAThirdPersonCharacter tpc = Scene();
        GameObject bag = Box(new Vector3(-8, 0, 3), 5);
        // The pivot is offset by (0, 0.5, 0.2) and turned 90° about y. After one step the pivot,
        // not the bag's origin, must match the hand in both position and rotation.
        Transform pivot = DemoScene.Child(bag, "Pivot", new Vector3(0, 0.5f, 0.2f)).transform;
        pivot.localRotation = Quaternion.Euler(0, 90, 0);
        tpc.ObjectInHand = bag.AddComponent<CarrybleObject>().Set("_pivotPoint", pivot);
        PlayerLoop.Step(0.1f);
        Transform hand = tpc.M_Animator.GetBoneTransform(HumanBodyBones.RightHand);
        Assert.Equal(0f, Quaternion.Angle(hand.rotation, pivot.rotation), 1);
        Assert.Equal(hand.position, pivot.position);
    }

    [Fact]
    public void ThrownShieldHitsTheCharacterAheadAndComesBack()
    {
        GTAThirdPersonCharacter tpc = Scene();
        // The shield rests at local (0, 1, -0.3) on the player, and the dummy stands 8 m ahead.
        // The throw unparents the shield, within 0.8 s the dummy loses 20 health, and 1 s later
        // the shield is back on the player at exactly its starting offset.
        Transform shield = DemoScene.Child(tpc.gameObject, "Shield", new Vector3(0, 1, -0.3f)).AddComponent<ShieldController>().transform;
        GameObject dummy = DemoScene.Root("Dummy", new Vector3(-8, 0, 8));
        CharLife life = dummy.AddComponent<CharLife>();
        dummy.SetActive(true);
        Press("ThrowShield");
        Assert.Null(shield.parent);
        PlayerLoop.Step(0.8f);
        Assert.Equal(life.MaxHealth - 20f, life.CurrentHealth);
        PlayerLoop.Step(1);
        Assert.Same(tpc.transform, shield.parent);
        Assert.Equal(new Vector3(0, 1, -0.3f), shield.localPosition);
        AssertNoExceptions();
    }

    [Fact]
    public void FeetGroundContactDrivesGravityAndFootIKThatLetsGoOffTheStep()
    {
        GTAThirdPersonCharacter tpc = Scene();
        // A separate body at (3, 1, 0) has feet 0.08 above its origin, about 1.08 m up. The feet
        // start InAir with gravity on, and after 0.6 s they report OnGraund with gravity off and
        // the left foot at y 0.
        GameObject body = DemoScene.Root("Body", new Vector3(3, 1, 0));
        Rigidbody rb = body.AddComponent<Rigidbody>();
        body.AddComponent<Animator>();
        body.AddComponent<DZCharController>();
        FootPlacementData left = DemoScene.Child(body, "L", new Vector3(-0.1f, 0.08f, 0)).AddComponent<FootPlacementData>();
        FootPlacementData right = DemoScene.Child(body, "R", new Vector3(0.1f, 0.08f, 0)).AddComponent<FootPlacementData>();
        body.SetActive(true);
        PlayerLoop.Step(0.1f);
        Assert.Equal(FootPlacementData.OnGraundState.InAir, left.onGraund);
        Assert.True(rb.useGravity);
        PlayerLoop.Step(0.5f);
        Assert.Equal(FootPlacementData.OnGraundState.OnGraund, right.onGraund);
        Assert.False(rb.useGravity);
        Assert.Equal(0f, left.transform.position.y, 1);
        // Raising one foot by 0.5 m flips it to InAir within 0.06 s and turns gravity back on.
        left.transform.localPosition += Vector3.up * 0.5f;
        PlayerLoop.Step(0.06f);
        Assert.Equal(FootPlacementData.OnGraundState.InAir, left.onGraund);
        Assert.True(rb.useGravity);

        // Only the player's left foot has ground (a 0.2 step) within 0.4 below it.
        GameObject step = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // The 0.1 × 0.2 × 0.3 step centred at y 0.1 spans y 0 to 0.2 under x -8.1 only. The left
        // foot's IK weight becomes 1 with its target 0.06 above the step top (0.26), and the right
        // foot's weight stays 0.
        step.transform.localScale = new Vector3(0.1f, 0.2f, 0.3f);
        step.transform.position = new Vector3(-8.1f, 0.1f, 0);
        PlayerLoop.Step(0.02f);
        Assert.Equal(1f, tpc.M_Animator.GetIKPositionWeight(AvatarIKGoal.LeftFoot));
        Assert.Equal(0.26f, tpc.M_Animator.GetIKPosition(AvatarIKGoal.LeftFoot).y, 2);
        Assert.Equal(0f, tpc.M_Animator.GetIKPositionWeight(AvatarIKGoal.RightFoot));
        // Walked 4 m off the step, the foot is no longer pinned to it.
        SetAxis("Vertical", 1);
        PlayerLoop.Step(0.8f);
        SetAxis("Vertical", 0);
        // One idle 0.02 s step after the walk lets the IK values update before they are read.
        PlayerLoop.Step(0.02f);
        Assert.Equal(0f, tpc.M_Animator.GetIKPositionWeight(AvatarIKGoal.LeftFoot));
        AssertNoExceptions();
    }

    [Fact]
    public void RunningAndJumpingSpendStaminaThatRecovers()
    {
        GTAThirdPersonCharacter tpc = Scene();
        // Half input walks at 2.5 m/s and leaves stamina at 1; one second at full input then costs
        // 0.05.
        SetAxis("Vertical", 0.5f);
        PlayerLoop.Step(1);
        Assert.Equal(1f, tpc.staminaParam);
        Assert.Equal(2.5f, tpc.velocity.magnitude, 2);
        SetAxis("Vertical", 1);
        PlayerLoop.Step(1);
        Assert.Equal(0.95f, tpc.staminaParam, 2);
        SetAxis("Vertical", 0);
        // A jump costs 0.10 (0.95 to 0.85). Stamina holds during the second in the air, then rises
        // 0.05 in the next 0.5 s, about 0.1 per second, and is back at the cap of 1 within 2 s.
        Press("Jump");
        PlayerLoop.Step(0.02f);
        Assert.Equal(0.85f, tpc.staminaParam, 2);
        PlayerLoop.Step(1);
        Assert.Equal(0.85f, tpc.staminaParam, 2);
        PlayerLoop.Step(0.5f);
        Assert.Equal(0.9f, tpc.staminaParam, 2);
        PlayerLoop.Step(2);
        Assert.Equal(1f, tpc.staminaParam);

        // Without stamina the player only walks; below 5 % a held jump is cancelled after one jump.
        tpc.staminaParam = 0;
        SetAxis("Vertical", 1);
        PlayerLoop.Step(0.2f);
        // At zero stamina, full input is held to the 2.5 m/s walking speed.
        Assert.Equal(2.5f, tpc.velocity.magnitude, 2);
        SetAxis("Vertical", 0);
        tpc.staminaParam = 0.12f;
        // Jump stays held down. One jump from 0.12 leaves about 0.02, below the 0.05 limit: the
        // first Peak window rises above 1 m and the second stays under 0.01 m.
        SetButtonDown("Jump");
        Assert.True(Peak(tpc, 1.4f) > 1f);
        Assert.True(Peak(tpc, 2f) < 0.01f);
    }

    [Fact]
    public void StatesRaiseStartAndEndEventsAndSetStunFalseEndsOnlyAStun()
    {
        GTAThirdPersonCharacter tpc = Scene();
        // Assigning TPCState raises OnStartStateEvent once, FlyState turns gravity off, and
        // SetStun(false) leaves this non-stun state in place.
        var fly = new FlyState(tpc);
        int starts = 0, ends = 0;
        fly.OnStartStateEvent += () => starts++;
        fly.OnEndStateEvent += () => ends++;
        tpc.TPCState = fly;
        Assert.Equal(1, starts);
        Assert.False(tpc.M_Rigidbody.useGravity);
        tpc.SetStun(false, 0, 0);
        Assert.Same(fly, tpc.TPCState);

        // A stun replaces the fly state: the fly state's end event fires and gravity returns, and
        // the new stun state's own end event fires once its 1 s has passed.
        tpc.SetStun(true, 1, 0);
        Assert.Equal(1, ends);
        Assert.True(tpc.M_Rigidbody.useGravity);
        bool stunEnded = false;
        tpc.TPCState.OnEndStateEvent += () => stunEnded = true;
        PlayerLoop.Step(1.1f);
        Assert.True(stunEnded);
    }

    [Fact]
    public void PickUpIsCancelledByVerticalInputAndSkipsMovingObjects()
    {
        GTAThirdPersonCharacter tpc = Scene();
        // The box stands 3.4 m ahead. Vertical -1 held for 0.04 s cancels the run to it and
        // removes the controller.
        GameObject box = Box(new Vector3(-8, 0, 3.4f), 50);
        box.AddComponent<PickableObject>();
        Press("PickUpObject");
        Assert.NotNull(tpc.PickUpObjectController);
        SetAxis("Vertical", -1);
        PlayerLoop.Step(0.04f);
        Assert.True(tpc.PickUpObjectController == null);

        SetAxis("Vertical", 0);
        // Placed 2 m to the side and moving at 1.5 m/s, the box is not taken, so no controller is
        // created.
        box.transform.position = tpc.transform.position + Vector3.right * 2;
        box.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 1.5f);
        Press("PickUpObject");
        Assert.True(tpc.PickUpObjectController == null);
    }
}
