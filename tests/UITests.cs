/*
 * Plays the game's UI scripts inside built demo scenes and checks them through the resulting scene
 * state. The checks cover which panel the UI manager shows for walking, driving, flying, fighting
 * and menu buttons, and which flag buttons appear for nearby cars, pickable objects and enemies.
 * They also cover flashing, highlighting, jumping and joystick outlines, colour schemes, particle
 * copies, the hint queue and pausing. Canvas children are looked up by path and buttons through
 * the manager, so each assertion reads the live scene. Time advances only through PlayerLoop.Step,
 * which fixes when each effect is checked.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityStandardAssets.Characters.ThirdPerson;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

/// <summary>The UI: panels, flag buttons, flashing, highlighting, colours, particles, hints, pause.</summary>
public class UITests : SceneTest
{
    /// <summary>
    /// Looks under "Canvas" by path and fails if either the canvas or the child is missing, so a
    /// renamed panel shows up as an exception rather than a false result.
    /// </summary>
    static GameObject Ui(string path) => GameObject.Find("Canvas").transform.Find(path).gameObject;
    static GTAUIManager Manager => GTAUIManager.Instance;
    /// <summary>
    /// Resolves through the manager each time, because the button object for one element can differ
    /// per panel, as the flashing test shows.
    /// </summary>
    static GameObject Button(UIElement type) => Manager.UIElementToButton(type).gameObject;
    static UIPanelState Shown => Manager.UIType;
    /// <summary>
    /// On needs every path active, while Off needs none active, so Off is not the negation of On
    /// when several paths are given.
    /// </summary>
    static bool On(params string[] paths) => paths.All(p => Ui(p).activeSelf);
    static bool Off(params string[] paths) => !paths.Any(p => Ui(p).activeSelf);
    static bool Shows(params UIElement[] types) => types.All(t => Button(t).activeSelf);
    static bool Hides(params UIElement[] types) => !types.Any(t => Button(t).activeSelf);

    /// <summary>
    /// Ground, UI and camera rig come before the player, who stands at the origin with the rig 3
    /// units behind and 2 above.
    /// </summary>
    static GameObject PlayerScene()
    {
        DemoScene.Ground();
        DemoScene.Ui();
        DemoScene.CameraRig(new Vector3(0, 2, -3));
        return DemoScene.Player(Vector3.zero);
    }

    /// <summary>
    /// The button reads as held for exactly one 0.02 s step, then is released, so scripts that poll
    /// for a press see it once.
    /// </summary>
    static void Press(string button)
    {
        CrossPlatformInputManager.SetButtonDown(button);
        PlayerLoop.Step(0.02f);
        CrossPlatformInputManager.SetButtonUp(button);
    }

    [Fact]
    public void PanelsFollowThePlayerOnFootInACarAndFlying()
    {
        GameObject player = PlayerScene();
        GameObject rig = GameObject.Find("CameraRig");
        DemoScene.Car("Car", new Vector3(0, 0, 3)).SetActive(true);
        PlayerLoop.Step(0.2f);
        Assert.Equal(UIPanelState.move, Shown);
        Assert.True(On("MovePanel", "JoystickPanel", "Minimap"));

        // inputType is static and outlives this test, so it is set to a known value before
        // entering and put back to 0 after the check.
        GTACarInputTypesMeneger.inputType = 3;
        Press("Submit");
        PlayerLoop.Step(3);
        Assert.Equal(UIPanelState.inCar, Shown);
        Assert.Equal(1, GTACarInputTypesMeneger.inputType);
        GTACarInputTypesMeneger.inputType = 0;
        // Entering the car swaps the camera rig from CameraFollowChar to RCC_Camera, and leaving
        // swaps it back.
        Assert.True(On("CarPanel1") && Off("MovePanel", "JoystickPanel") && rig.GetComponent<RCC_Camera>().enabled);
        Assert.False(rig.GetComponent<CameraFollowChar>().enabled);

        Press("Submit");
        PlayerLoop.Step(0.5f);
        Assert.Equal(UIPanelState.move, Shown);
        Assert.True(Off("CarPanel1") && rig.GetComponent<CameraFollowChar>().enabled);
        Assert.False(rig.GetComponent<RCC_Camera>().enabled);

        // Jump only leads to the fly panel once canFly is set.
        player.GetComponent<GTAThirdPersonCharacter>().canFly = true;
        Press("Jump");
        PlayerLoop.Step(0.2f);
        Assert.Equal(UIPanelState.fly, Shown);
        Assert.True(On("FlyPanel", "UniversalPanel"));
        AssertNoExceptions();
    }

    [Fact]
    public void MapAndCharacterPanelsAreKeptAndPauseFollowsThePanel()
    {
        PlayerScene();
        Button[] buttons = new Button[3];
        UIPanelState[] panels = { UIPanelState.mapWindow, UIPanelState.character, UIPanelState.move };
        // Each GTAUIChanger button gets its target panel through the Set helper; clicking one asks
        // the manager for that panel.
        for (int i = 0; i < 3; i++)
        {
            GameObject go = DemoScene.Child(Ui("UniversalPanel"), panels[i].ToString());
            go.AddComponent<GTAUIChanger>().Set("panelToShow", panels[i]);
            buttons[i] = go.AddComponent<Button>();
        }
        PlayerLoop.Step(0.2f);
        buttons[0].onClick.Invoke();
        PlayerLoop.Step(1);
        Assert.Equal(UIPanelState.mapWindow, Shown);
        Assert.True(On("MapWindow", "UniversalPanel") && Off("MovePanel", "Minimap", "JoystickPanel"));

        buttons[1].onClick.Invoke();
        PlayerLoop.Step(1);
        Assert.Equal(UIPanelState.character, Shown);
        // Showing the character panel stops scaled time, and going back to the move panel restores
        // a time scale of 1.
        Assert.Equal(0, Time.timeScale);

        buttons[2].onClick.Invoke();
        PlayerLoop.Step(0.2f);
        Assert.Equal(UIPanelState.move, Shown);
        Assert.Equal(1, Time.timeScale);
        AssertNoExceptions();
    }

    [Fact]
    public void TheBackStateKeepsTheShownPanel()
    {
        DemoScene.Ui();
        // Setting bck directly, without a step, must leave the default move panel and the
        // universal panel on.
        Manager.UIType = UIPanelState.bck;
        Assert.True(On("MovePanel", "UniversalPanel"));
    }

    [Fact]
    public void FlagButtonsFollowNearbyCarPickableObjectAndEnemies()
    {
        GameObject player = PlayerScene();
        PlayerLoop.Step(0.2f);
        // With nothing nearby, the car and super power buttons are hidden, while the quest and
        // pause buttons show.
        Assert.True(Hides(UIElement.carEnterButton, UIElement.superPowerButton) && Shows(UIElement.questButton, UIElement.pauseButton));

        // The car 3 units ahead and the pickable cube 2 units to the side are enough to bring up
        // both buttons within 0.1 s.
        DemoScene.Car("Car", new Vector3(0, 0, 3)).SetActive(true);
        GameObject box = GameObject.CreatePrimitive(PrimitiveType.Cube);
        box.AddComponent<Rigidbody>();
        box.AddComponent<PickableObject>();
        box.transform.position = new Vector3(2, 0.5f, 0);
        PlayerLoop.Step(0.1f);
        Assert.True(Shows(UIElement.carEnterButton, UIElement.superPowerButton));
        // A hide from elsewhere lasts only until the next fixed step.
        Manager.HideUIElement(UIElement.questButton);
        PlayerLoop.Step(0.02f);
        Assert.True(Shows(UIElement.questButton));

        Transform enemy = DemoScene.Npc("Enemy", new Vector3(0, 0, 6));
        // Damage from the enemy 6 units away, plus 1.5 s, moves the UI into the fight panel, where
        // the quest and pause buttons are hidden.
        player.GetComponent<CharLife>().TakeDamage(1, enemy.gameObject, 0);
        PlayerLoop.Step(1.5f);
        Assert.Equal(UIPanelState.fight, Shown);
        Assert.True(On("FightPanel", "JoystickPanel") && Hides(UIElement.questButton, UIElement.pauseButton));
        AssertNoExceptions();
    }

    [Fact]
    public void FlashingIsKeptAcrossPanelSwitchesUntilStopped()
    {
        DemoScene.Ui();
        // The move panel's button is kept so it can be checked again after the switch to the fight
        // panel and back.
        GameObject onMove = Button(UIElement.superPowerButton);
        Manager.StartFlashingUIElement(UIElement.superPowerButton);
        PlayerLoop.Step(0.1f);
        Assert.NotEqual(1f, onMove.GetComponent<Image>().color.a);

        Manager.UIType = UIPanelState.fight;
        GameObject onFight = Button(UIElement.superPowerButton);
        // The fight panel's own button picks up the flashing that was started before the switch.
        Assert.NotNull(onFight.GetComponent<FlashingImage>());
        Manager.StopFlashingUIElement(UIElement.superPowerButton);
        PlayerLoop.Step(0.02f);
        // Stopping takes effect on the shown button at the next step, but the hidden move button
        // keeps its FlashingImage until the move panel is shown, and only then is its alpha
        // restored to 1.
        Assert.Null(onFight.GetComponent<FlashingImage>());
        Assert.NotNull(onMove.GetComponent<FlashingImage>());
        Manager.UIType = UIPanelState.move;
        PlayerLoop.Step(0.02f);
        Assert.Null(onMove.GetComponent<FlashingImage>());
        Assert.Equal(1f, onMove.GetComponent<Image>().color.a);
    }

    [Fact]
    public void HighlightingAndJumpingPulseUntilStoppedThenRestoreAndOutlineSurvivesAPanelSwitch()
    {
        DemoScene.Ui();
        GameObject quest = Button(UIElement.questButton);
        Manager.StartHighlightingUIElement(UIElement.questButton);
        PlayerLoop.Step(0.02f);
        // The outline starts at full alpha and has faded below 0.01 by 0.3 s later.
        Assert.Equal(1f, quest.GetComponent<NicerOutline>().effectColor.a);
        PlayerLoop.Step(0.3f);
        Assert.True(quest.GetComponent<NicerOutline>().effectColor.a < 0.01f);
        // The fight panel hides the move panel's button; back on the move panel it is outlined again.
        GameObject car = Button(UIElement.carEnterButton);
        Manager.StartHighlightingUIElement(UIElement.carEnterButton);
        Manager.UIType = UIPanelState.fight;
        PlayerLoop.Step(0.02f);
        // The fight panel deactivates the move panel's car button, yet the outline is still on it
        // when the move panel returns.
        Assert.False(car.activeInHierarchy);
        Manager.UIType = UIPanelState.move;
        PlayerLoop.Step(0.02f);
        Assert.NotNull(car.GetComponent<NicerOutline>());
        Manager.StopHighlightingUIElement(UIElement.questButton);
        UIManagebleElement aids = Manager.UIElementToButton(UIElement.aids);
        // Jumping and highlighting run together on one element; the 0.6 s values (scale 1.2, red
        // at alpha 0.8) are the ones the test expects at that time.
        aids.StartJumping(1.5f, true);
        aids.StartHighlighting(Color.red, 2, 2);
        PlayerLoop.Step(0.6f);
        Assert.Equal(1.2f, aids.transform.localScale.x, 2);
        Assert.Equal(new Color(1, 0, 0, 0.8f), aids.GetComponent<Image>().color);
        aids.StopJumping();
        aids.StopHighlighting();
        // Stopping needs about two short steps to clean up. After that the components are removed,
        // the scale returns to 1 and the image returns to white.
        PlayerLoop.Step(0.04f);
        Assert.Null(quest.GetComponent<HighlightingImage>());
        Assert.Null(quest.GetComponent<NicerOutline>());
        Assert.Equal(1f, aids.transform.localScale.x);
        Assert.Equal(Color.white, aids.GetComponent<Image>().color);

        GameObject root = DemoScene.Root("Joystick");
        Image frame = root.AddComponent<Image>();
        frame.color = Color.blue;
        // The frame image is given its own blue colour so the test can confirm that highlighting
        // puts it back after stopping.
        UIManagebleJoystick joystick = root.AddComponent<UIManagebleJoystick>().Set("joystickFrame", frame);
        root.SetActive(true);
        joystick.StartHighlighting(Color.green, 3, 2);
        PlayerLoop.Step(0.2f);
        Assert.Equal(new Color(0, 1, 0, 0.4f), root.GetComponent<Outline>().effectColor);
        joystick.StopHighlighting();
        PlayerLoop.Step(0.04f);
        Assert.Null(root.GetComponent<Outline>());
        Assert.Equal(Color.blue, frame.color);
    }

    [Fact]
    public void ColorSchemeSetsAndReadsTheFlaggedComponents()
    {
        GameObject go = DemoScene.Child(DemoScene.Root("Menu"), "Title");
        go.AddComponent<Text>();
        go.AddComponent<Button>();
        go.AddComponent<Outline>();
        UIColorScheme scheme = go.AddComponent<UIColorScheme>();
        // Only the flagged parts change: text colour, button normal colour and the outline state.
        scheme.colorText = scheme.colorButtonNormal = scheme.setOutText = true;
        scheme.SetColor(Color.red);
        scheme.SetStateOutLine(false);
        Assert.Equal(Color.red, go.GetComponent<Text>().color);
        Assert.Equal(Color.red, go.GetComponent<Button>().colors.normalColor);
        // The test expects GetColorData to stay red even after the button's colours are reset to
        // the default block.
        go.GetComponent<Button>().colors = ColorBlock.defaultColorBlock;
        Assert.Equal(Color.red, scheme.GetColorData());
        Assert.False(go.GetComponent<Outline>().enabled || scheme.GetStateOutLine());

        // With the outline removed and the text and button flags cleared, the calls log one error
        // and one log line naming the object's path; Debug.Lines must hold exactly those two.
        Object.DestroyImmediate(go.GetComponent<Outline>());
        scheme.colorText = scheme.colorButtonNormal = false;
        scheme.SetStateOutLine(true);
        scheme.SetColor(Color.blue);
        Assert.Equal(new[] { "Error: Not find Text Menu\\Title", "Log: Not find active checkBox Menu\\Title" }, Debug.Lines);
    }

    [Fact]
    public void ParticlesPlayUnderTheCanvasOnEachEnableAndAreRemovedAfterTheirDuration()
    {
        GameObject canvas = DemoScene.Ui();
        GameObject prefab = Resources.MakeAsset(new GameObject("Sparks", typeof(ParticleSystem)));
        prefab.GetComponent<ParticleSystem>().duration = 1;
        GameObject reward = DemoScene.Root("Reward", new Vector3(10, 20, 0));
        reward.AddComponent<PlayParticlesOnEnable>().Set("_particles", prefab.GetComponent<ParticleSystem>());
        // Each enable makes a new copy, so the enable, disable, enable sequence leaves two copies
        // under the canvas.
        reward.SetActive(true);
        reward.SetActive(false);
        reward.SetActive(true);
        ParticleSystem[] copies = canvas.GetComponentsInChildren<ParticleSystem>();
        Assert.Equal(2, copies.Length);
        // A copy takes the object's position (10, 20, 0) as its local position under the canvas
        // and is already emitting.
        Assert.Equal(new Vector3(10, 20, 0), copies[0].transform.localPosition);
        Assert.True(copies[0].isPlaying && copies[0].particleCount > 0);
        int children = canvas.transform.childCount;
        // With a duration of 1, a 1.1 s step removes both copies from the canvas.
        PlayerLoop.Step(1.1f);
        Assert.Equal(children - 2, canvas.transform.childCount);
    }

    [Fact]
    public void DirectedParticlesFlyToTheElementAndDieThere()
    {
        GameObject canvas = DemoScene.Ui();
        Transform aids = Button(UIElement.aids).transform;
        aids.position = new Vector3(0, 0, 4);
        UIParticlesManager.Instance.CreateDirectedUIParticles(ParticlesType.Health, Vector3.zero, UIElement.aids);
        ParticleSystem particles = canvas.GetComponentInChildren<ParticleSystem>();
        // The copy is cloned from an asset named after the particle type.
        Assert.Equal("ParticlesHealth(Clone)", particles.name);
        PlayerLoop.Step(2);
        Assert.Equal(0, particles.particleCount);

        // An undefined particle type and UIElement.none each log an error and create nothing. Only
        // the first, now empty, system is left.
        UIParticlesManager.Instance.CreateDirectedUIParticles((ParticlesType)9, Vector3.zero, aids);
        UIParticlesManager.Instance.CreateDirectedUIParticles(ParticlesType.Coins, Vector3.zero, UIElement.none);
        Assert.Contains("Error: 9 particles not found in ParticlesAsset.", Debug.Lines);
        Assert.Contains("Error: UIElement none not found.", Debug.Lines);
        Assert.Single(canvas.GetComponentsInChildren<ParticleSystem>());
    }

    /// <summary>
    /// A hint subclass that raises countShowing to 2, used by the queue test.
    /// </summary>
    class RepeatedHint : Hint
    {
        RepeatedHint() { countShowing = 2; }
    }

    // A hint text on its hidden panel, as the scene holds it.
    static T Hint<T>(GameObject canvas, string id, float delay, params MiniMapMark[] marks) where T : Hint
    {
        // Panel image and text both start disabled, so Showing reports false until the hint is
        // shown.
        GameObject panel = DemoScene.Child(canvas, "Hint " + id);
        panel.AddComponent<Image>().enabled = false;
        GameObject text = DemoScene.Child(panel, "Text");
        text.AddComponent<Text>().enabled = false;
        T hint = text.AddComponent<T>();
        hint.messageID = id;
        hint.delay = delay;
        hint.marks = marks;
        return hint;
    }

    /// <summary>
    /// Uses the text's enabled flag as the measure of whether a hint is visible.
    /// </summary>
    static bool Showing(Hint hint) => hint.GetComponent<Text>().enabled;

    [Fact]
    public void HintShowsItsTextBlinksWithTheLowHealthBarAndHides()
    {
        GameObject player = PlayerScene(), canvas = GameObject.Find("Canvas");
        MiniMapMark mark = DemoScene.Child(canvas, "Mark").AddComponent<MiniMapMark>();
        Hint hint = Hint<Hint>(canvas, "idHintLowHealth", 2, mark), closed = Hint<Hint>(canvas, "closed", 10);
        Image bar = Ui("LifeIndicator").GetComponent<Image>(), panel = hint.transform.parent.GetComponent<Image>();
        PlayerLoop.Step(0.1f);
        hint.Show();
        // The 60 damage sets the bar's fill to 0.4, and the low-health hint lights its minimap
        // mark.
        player.GetComponent<CharLife>().TakeDamage(60);
        PlayerLoop.Step(0.1f);
        Assert.True(Showing(hint) && panel.enabled && mark.migaet);
        Assert.Equal("Low health! Use a medical aid.", hint.GetComponent<Text>().text);
        Assert.Equal(0.4f, bar.fillAmount, 3);
        Assert.Equal(1f, bar.color.a);

        // Another 20 damage makes the bar blink. Over 50 frames of 0.02 s, the panel's alpha must
        // match the bar's on each frame, and the mark's image must go off at least once.
        player.GetComponent<CharLife>().TakeDamage(20);
        float min = 1;
        bool blinked = false;
        for (int frame = 0; frame < 50; frame++)
        {
            PlayerLoop.Step(0.02f);
            min = Mathf.Min(min, bar.color.a);
            blinked |= !mark.GetComponent<Image>().enabled;
            Assert.Equal(bar.color.a, panel.color.a);
        }
        Assert.True(min < 0.5f && blinked && Showing(hint));
        // The hint was shown at about 0.1 s and has run about 1.1 s, so one more second passes its
        // 2 s delay. The hint, panel and mark then turn off, and the mark image is left enabled.
        PlayerLoop.Step(1);
        Assert.False(Showing(hint) || panel.enabled || mark.migaet);
        Assert.True(mark.GetComponent<Image>().enabled);

        closed.Show();
        PlayerLoop.Step(0.1f);
        Assert.True(Showing(closed));
        // With a 10 s delay still running, the hide button closes both the text and the panel at
        // once, without a step.
        closed.OnClickBtnHideMessage();
        Assert.False(Showing(closed) || closed.transform.parent.GetComponent<Image>().enabled);
        AssertNoExceptions();
    }

    [Fact]
    public void HintsShowInQueueOrderAndAShownHintWaits30Seconds()
    {
        GameObject canvas = DemoScene.Ui();
        // The shared hint clock may hold time from an earlier scene.
        typeof(Hint).GetField("lastTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
        Hint a = Hint<RepeatedHint>(canvas, "a", 1), b = Hint<Hint>(canvas, "b", 1);
        PlayerLoop.Step(0.02f);
        // Showing a again while it is queued leaves it showing first and b next. The repeated a is
        // only seen again after the 30-second wait.
        a.Show();
        b.Show();
        a.Show();
        PlayerLoop.Step(0.1f);
        Assert.True(Showing(a) && !Showing(b));
        PlayerLoop.Step(1);
        // a's 1 s delay ends by 1.1 s, and b follows it.
        Assert.True(!Showing(a) && Showing(b));
        PlayerLoop.Step(29.5f);
        // By about 30.6 s nothing is showing; by about 31.6 s the second showing of a appears.
        Assert.False(Showing(a) || Showing(b));
        PlayerLoop.Step(1);
        Assert.True(Showing(a));
    }

    [Fact]
    public void SetPauseStopsScaledTimeWhileUnscaledUiMoves()
    {
        DemoScene.Ui();
        GameObject ball = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        ball.AddComponent<Rigidbody>();
        ball.transform.position = new Vector3(0, 10, 0);
        GameObject menu = DemoScene.Root("PauseMenu");
        menu.AddComponent<SetPause>();
        // While the pause menu is active, Time.time stays at 0 and the ball stays at height 10,
        // but the flashing still changes alpha, so the UI runs on unscaled time.
        menu.SetActive(true);
        Manager.StartFlashingUIElement(UIElement.aids);
        PlayerLoop.Step(0.1f);
        Assert.Equal(0f, Time.time);
        Assert.Equal(10f, ball.transform.position.y);
        Assert.NotEqual(1f, Button(UIElement.aids).GetComponent<Image>().color.a);

        menu.SetActive(false);
        PlayerLoop.Step(0.1f);
        Assert.True(ball.transform.position.y < 10f);
        menu.SetActive(true);
        // Destroying the menu while it is still active also brings the time scale back to 1.
        Object.Destroy(menu);
        PlayerLoop.Step(0.1f);
        Assert.Equal(1, Time.timeScale);
    }
}
