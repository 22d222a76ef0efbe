/*
 * Covers talks with NPCs, quest events and the bomb that listens to them, the low-health hint,
 * localization lookup, screenshots and distance-based activation of tree blocks. Talk builds a
 * trigger-based conversation from TalkingStep entries made by Say and spawns a Citizen at each
 * spawn point. The tests then bring a player into the trigger, press the window's Next button with
 * Click, and use Frames to see which speaker the camera is aimed at. The quest events are static,
 * so the constructor empties them before each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Dialogue, quests, localization, screenshot and trees LOD.</summary>
public class StoryTests : SceneTest
{
    /// <summary>
    /// A single controller per test instance is handed to the talk, so tests can check by reference
    /// that player and actor switch to it during the talk and back afterwards.
    /// </summary>
    readonly RuntimeAnimatorController _talking = new RuntimeAnimatorController();

    public StoryTests()
    {
        // A fresh start of the game: the static quest events hold no handlers of earlier tests.
        foreach (string e in new[] { "OnQuestStarted", "OnQuestCompleted" })
        {
            // Setting the event's private static field to null drops every handler an earlier test
            // attached.
            typeof(GTAQuestSystem).GetField(e, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
    }

    /// <summary>
    /// Steps default to actor 0 and a non-player speaker. The message is a localization key such as
    /// idNoMoney, or plain text such as a, which XLocalization.Get returns unchanged.
    /// </summary>
    static TalkingWithNPC.TalkingStep Say(string message, int actor = 0, bool player = false) =>
        new TalkingWithNPC.TalkingStep { message = message, _actorID = actor, actorIsPlayer = player };

    /// <summary>Ground, game canvas, camera rig and a talk trigger at the origin with a Citizen per spawn point.</summary>
    TalkingWithNPC Talk(int actors, bool destroyAfterEnd, params TalkingWithNPC.TalkingStep[] steps)
    {
        DemoScene.Ground();
        DemoScene.Ui();
        DemoScene.CameraRig(new Vector3(0, 2, -8));
        GameObject root = DemoScene.Root("Talk");
        BoxCollider trigger = root.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        // A 4 × 2 × 4 trigger centred on the root, so a player placed at the origin or walking in
        // from z -5 enters it.
        trigger.size = new Vector3(4, 2, 4);
        var points = new SpawnPointNPCAsset[actors];
        for (int i = 0; i < actors; i++)
        {
            // Spawn points are 3 m apart along x at z 3, so point 0 is at (0, 0, 3) and point 1 at
            // (3, 0, 3).
            points[i] = DemoScene.Child(root, "Point" + i, new Vector3(3 * i, 0, 3)).AddComponent<SpawnPointNPCAsset>().Set("_npcKey", "Citizen");
        }
        TalkingWithNPC talk = root.AddComponent<TalkingWithNPC>().Set("_steps", new List<TalkingWithNPC.TalkingStep>(steps))
            .Set("_actorsSpawnPoints", points).Set("_talkingAnimator", _talking).Set("destroyAfterEnd", destroyAfterEnd);
        // The object is activated only after every field is set, so its components are enabled
        // with the full configuration.
        root.SetActive(true);
        return talk;
    }

    // Presses the window's Next button.
    static void Click(TalkingUI ui) => ui.GetComponentInChildren<Button>().OnPointerClick(new PointerEventData());

    /// <summary>
    /// True when the camera looks within 1° of a point 1.5 m above the speaker along its up axis.
    /// </summary>
    static bool Frames(Transform speaker)
    {
        Transform cam = Camera.main.transform;
        return Vector3.Angle(cam.forward, speaker.position + speaker.up * 1.5f - cam.position) < 1f;
    }

    [Fact]
    public void PlayerInTheTriggerTalksStepByStepAndGetsEverythingBack()
    {
        Talk(1, false, Say("idNoMoney"), Say("life_extract", player: true));
        Animator actor = Object.FindObjectOfType<AICharacter>().GetComponent<Animator>();
        Assert.Equal(new Vector3(0, 0, 3), actor.transform.position);
        Canvas menu = GameMenu.Instance.GetComponent<Canvas>();
        Transform rig = Camera.main.transform.parent;
        // An enemy 20 m away is told to attack, so the test can check that the talk deactivates it
        // and reactivates it afterwards.
        Transform enemy = DemoScene.Npc("Enemy", new Vector3(0, 0, -20));
        GameObject player = DemoScene.Player(Vector3.zero);
        var playerController = new RuntimeAnimatorController();
        player.GetComponent<Animator>().runtimeAnimatorController = playerController;
        PlayerLoop.Step(0.02f);
        enemy.GetComponent<AICharacter>().Attack(player.transform);
        PlayerLoop.Step(0.2f);
        TalkingUI ui = Object.FindObjectOfType<TalkingUI>();
        Text text = ui.GetComponentInChildren<Text>();
        // While talking, the window draws above the game menu, and both animators use the talk
        // controller. Both bodies are kinematic, user control and the menu are off, the enemy is
        // inactive, and the camera is detached from its rig and aimed at the actor.
        Assert.True(ui.GetComponent<Canvas>().sortingOrder > menu.sortingOrder);
        Assert.Same(_talking, player.GetComponent<Animator>().runtimeAnimatorController);
        Assert.Same(_talking, actor.runtimeAnimatorController);
        Assert.True(player.GetComponent<Rigidbody>().isKinematic && actor.GetComponent<Rigidbody>().isKinematic);
        Assert.False(player.GetComponent<GTAThirdPersonUserControl>().enabled);
        Assert.False(enemy.gameObject.activeSelf || menu.enabled);
        Assert.Null(Camera.main.transform.parent);
        Assert.True(Frames(actor.transform));
        // Typed at 30 characters a second: a few letters of the localized text so far.
        Assert.StartsWith(text.text, "Not enough money");
        Assert.InRange(text.text.Length, 1, 10);
        PlayerLoop.Step(1f);
        Assert.Equal("Not enough money", text.text);

        // Next moves the framing to the player's line at once, with no step in between.
        Click(ui);
        Assert.True(Frames(player.transform));
        PlayerLoop.Step(1f);
        Assert.Equal("Life extract", text.text);

        // Next on the last step ends the talk. After one step the window is gone and everything is
        // restored: the player's own controller, the actor's empty controller, physics, control,
        // enemy and menu, and the camera back on its rig at zero local offset.
        Click(ui);
        PlayerLoop.Step(0.02f);
        Assert.True(ui == null);
        Assert.Same(playerController, player.GetComponent<Animator>().runtimeAnimatorController);
        Assert.Null(actor.runtimeAnimatorController);
        Assert.False(player.GetComponent<Rigidbody>().isKinematic || actor.GetComponent<Rigidbody>().isKinematic);
        Assert.True(player.GetComponent<GTAThirdPersonUserControl>().enabled);
        Assert.True(enemy.gameObject.activeSelf && menu.enabled);
        Assert.Same(rig, Camera.main.transform.parent);
        Assert.Equal(Vector3.zero, Camera.main.transform.localPosition);
        AssertNoExceptions();
    }

    [Fact]
    public void StepsSpeakInOrderAndTheLastEndsTheTalkAndRemovesItWhenAsked()
    {
        // Two actors and destroyAfterEnd: the steps speak as actor 1, the player, then actor 0,
        // and OnNextStep reports each message in that order.
        TalkingWithNPC talk = Talk(2, true, Say("a", 1), Say("b", player: true), Say("c", 0));
        AICharacter[] actors = Object.FindObjectsOfType<AICharacter>();
        var shown = new List<string>();
        talk.OnNextStep.AddListener(step => shown.Add(step.message));
        GameObject player = DemoScene.Player(new Vector3(0, 0, -5));
        // Two seconds of forward walking from z -5 carry the player into the trigger, so the talk
        // starts by entering it, not by placement.
        CrossPlatformInputManager.SetAxis("Vertical", 1);
        PlayerLoop.Step(2f);
        CrossPlatformInputManager.SetAxis("Vertical", 0);
        Assert.True(Frames(actors[1].transform));
        TalkingUI ui = Object.FindObjectOfType<TalkingUI>();
        Click(ui);
        Assert.True(Frames(player.transform));
        Click(ui);
        Assert.True(Frames(actors[0].transform));
        PlayerLoop.Step(0.02f);
        // Before the last click the window still exists.
        Assert.True(ui != null);

        Click(ui);
        PlayerLoop.Step(0.02f);
        Assert.Equal(new[] { "a", "b", "c" }, shown);
        // With destroyAfterEnd, the talk, its window and both spawned actors are destroyed after
        // the last step.
        Assert.True(ui == null && talk == null && actors[0] == null && actors[1] == null);
        AssertNoExceptions();
    }

    [Fact]
    public void TheWindowFollowsTheTalkThePlayerEntered()
    {
        // The copy at x 20 is the trigger the player stands in, and the window shows that talk's
        // line and closes on its click.
        TalkingWithNPC first = Talk(1, false, Say("idNoMoney"));
        Object.Instantiate(first, new Vector3(20, 0, 0), Quaternion.identity);
        DemoScene.Player(new Vector3(20, 0, 0));
        PlayerLoop.Step(1f);
        TalkingUI ui = Object.FindObjectOfType<TalkingUI>();
        Assert.Equal("Not enough money", ui.GetComponentInChildren<Text>().text);
        Click(ui);
        PlayerLoop.Step(0.02f);
        Assert.True(ui == null);
        AssertNoExceptions();
    }

    [Fact]
    public void ATalkWithoutStepsStartsNothing()
    {
        // A talk with no steps opens no window, and control, menu and camera parenting stay as
        // they were.
        Talk(1, false);
        GameObject player = DemoScene.Player(Vector3.zero);
        PlayerLoop.Step(0.2f);
        Assert.Null(Object.FindObjectOfType<TalkingUI>());
        Assert.True(player.GetComponent<GTAThirdPersonUserControl>().enabled && GameMenu.Instance.GetComponent<Canvas>().enabled);
        Assert.NotNull(Camera.main.transform.parent);
    }

    [Fact]
    public void AFlyingPlayerStartsTheTalkOnlyOnceLanded()
    {
        Talk(1, false, Say("a"));
        GameObject player = DemoScene.Player(new Vector3(0, 0, -10));
        GTAThirdPersonCharacter tpc = player.GetComponent<GTAThirdPersonCharacter>();
        tpc.canFly = true;
        PlayerLoop.Step(0.1f);
        CrossPlatformInputManager.SetButtonDown("Jump");
        PlayerLoop.Step(0.1f);
        Assert.True(tpc.IsFlying);
        CrossPlatformInputManager.SetButtonUp("Jump");
        // The flying player is moved into the trigger, but no talk starts while it is in the air.
        player.transform.position = Vector3.zero;
        PlayerLoop.Step(0.2f);
        Assert.Null(Object.FindObjectOfType<TalkingUI>());

        // The second Jump press ends flight, and only then does the window appear.
        CrossPlatformInputManager.SetButtonDown("Jump");
        PlayerLoop.Step(0.2f);
        Assert.False(tpc.IsFlying);
        Assert.NotNull(Object.FindObjectOfType<TalkingUI>());
    }

    [Fact]
    public void CompletingTheQuestSetsOffTheBombWhereItStands()
    {
        // Boom is given to the bomb through MakeAsset, and instances are found by the (Clone)
        // suffix Unity's Instantiate adds. None exists until the quest completes, and then one
        // appears at the bomb's position (3, 0, 4).
        Transform boom = Resources.MakeAsset(new GameObject("Boom")).transform;
        GameObject bomb = DemoScene.Root("Bomb", new Vector3(3, 0, 4));
        bomb.AddComponent<BombQuest>().Set("_boom", boom);
        bomb.SetActive(true);
        int started = 0;
        var results = new List<bool>();
        GTAQuestSystem.OnQuestStarted += () => started++;
        GTAQuestSystem.OnQuestCompleted += results.Add;
        GameObject quest = new GameObject("Quest");
        // Adding BaseQuest raises OnQuestStarted once within the next step.
        quest.AddComponent<BaseQuest>();
        PlayerLoop.Step(0.02f);
        Assert.Equal(1, started);
        Assert.Null(GameObject.Find("Boom(Clone)"));

        // Complete(true) from a separate CompleteBaseQuest reports success exactly once and
        // destroys the quest object.
        new GameObject("Finish").AddComponent<CompleteBaseQuest>().Complete(true);
        PlayerLoop.Step(0.02f);
        Assert.Equal(new[] { true }, results);
        Assert.True(quest == null);
        Assert.Equal(bomb.transform.position, GameObject.Find("Boom(Clone)").transform.position);
    }

    [Fact]
    public void ABombGoneBeforeTheQuestEndsLeavesTheOtherListenersBe()
    {
        GameObject bomb = DemoScene.Root("Bomb");
        bomb.AddComponent<BombQuest>().Set("_boom", Resources.MakeAsset(new GameObject("Boom")).transform);
        bomb.SetActive(true);
        PlayerLoop.Step(0.02f);
        // The bomb is destroyed before any completion, and a later QuestCompleted still reaches
        // the other handler exactly once.
        Object.Destroy(bomb);
        PlayerLoop.Step(0.02f);
        var results = new List<bool>();
        GTAQuestSystem.OnQuestCompleted += results.Add;
        GTAQuestSystem.QuestCompleted(true);
        Assert.Equal(new[] { true }, results);
    }

    [Fact]
    public void HintHealthHoldsItsCheckWhileAQuestIsActive()
    {
        DemoScene.Ui();
        GameObject player = DemoScene.Player(Vector3.zero);
        GameObject panel = DemoScene.Root("HintPanel");
        panel.AddComponent<Image>();
        HintHealth hint = DemoScene.Child(panel, "Hint").AddComponent<HintHealth>();
        hint.messageID = "idHintLowHealth";
        panel.SetActive(true);
        PlayerLoop.Step(0.02f);
        BaseQuest quest = new GameObject("Quest").AddComponent<BaseQuest>();
        // 90 damage is taken while a quest is active, and the hint text stays empty.
        player.GetComponent<CharLife>().TakeDamage(90);
        PlayerLoop.Step(0.5f);
        Assert.Equal("", hint.GetComponent<Text>().text);

        // Once the quest completes unsuccessfully, the localized low-health message appears within
        // 0.1 s.
        quest.Completed(false);
        PlayerLoop.Step(0.1f);
        Assert.Equal("Low health! Use a medical aid.", hint.GetComponent<Text>().text);
    }

    [Fact]
    public void LocalizationGivesTheTableTextOrTheKeyItself()
    {
        Assert.Equal("Not enough money", XLocalization.Get("idNoMoney"));
        // An unknown key comes back as the key itself.
        Assert.Equal("no_such_key", XLocalization.Get("no_such_key"));
    }

    [Fact]
    public void BackslashAndTakeWriteNumberedScreenshotsAtSupersize()
    {
        // Each run writes into its own temporary folder, made current so the relative screenshot
        // names land there. The finally block restores the old folder and deletes the new one even
        // if an assert fails.
        string dir = Path.Combine(Path.GetTempPath(), "shots" + Guid.NewGuid().ToString("N"));
        string cwd = Directory.GetCurrentDirectory();
        Directory.CreateDirectory(dir);
        Directory.SetCurrentDirectory(dir);
        try
        {
            TakeScreenshot shot = new GameObject("Shot").AddComponent<TakeScreenshot>();
            // Holding backslash over several frames in 0.1 s writes only Screenshot_0.png. Take
            // then writes Screenshot_1.png, so the counter carries across both ways of taking a
            // shot.
            Input.SetKey(KeyCode.Backslash, true);
            PlayerLoop.Step(0.1f);
            Assert.Equal(new[] { "Screenshot_0.png" }, Array.ConvertAll(Directory.GetFiles(dir), Path.GetFileName));
            shot.Take();
            Assert.True(File.Exists("Screenshot_1.png"));
            byte[] png = File.ReadAllBytes("Screenshot_0.png");
            // PNG stores the width and height as big-endian 32-bit integers at bytes 16–19 and
            // 20–23 of the IHDR chunk, and both must be four times the screen size.
            Assert.Equal(Screen.width * 4, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
            Assert.Equal(Screen.height * 4, png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
        }
        finally
        {
            Directory.SetCurrentDirectory(cwd);
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void OnlyTreeBlocksNearTheCameraAreActiveEachInterval()
    {
        GameObject cam = new GameObject("Camera");
        cam.AddComponent<Camera>().tag = "MainCamera";
        GameObject forest = DemoScene.Root("Forest");
        // The near block is about 71 m from the camera at the origin, and the far one about 1414 m
        // away.
        GameObject near = DemoScene.Child(forest, "Near", new Vector3(50, 0, 50));
        GameObject far = DemoScene.Child(forest, "Far", new Vector3(1000, 0, -1000));
        forest.AddComponent<TreesLod>();
        forest.SetActive(true);
        PlayerLoop.Step(0.02f);
        // After the first step the near block is still inactive. The loop then waits up to 100
        // frames of 0.02 s, 2 s in all, for the first check to activate it.
        Assert.False(near.activeInHierarchy);
        for (int frame = 0; frame < 100 && !near.activeInHierarchy; frame++)
        {
            PlayerLoop.Step(0.02f);
        }
        Assert.False(far.activeInHierarchy);

        // The next check comes an interval (0.3 * dist / 50 = 1.8 s) later.
        cam.transform.position = far.transform.position;
        // At 1.7 s the old state still holds, and by 1.9 s the blocks have swapped.
        PlayerLoop.Step(1.7f);
        Assert.True(near.activeInHierarchy);
        PlayerLoop.Step(0.2f);
        Assert.False(near.activeInHierarchy);
        Assert.True(far.activeInHierarchy);
    }
}
