/*
 * Unit tests that build the demo scene or single components, advance time with PlayerLoop.Step and
 * check the state that results. They cover the full scene surviving ten seconds, command creation
 * that reuses and clamps values, fraction relations persisting through Save, transforms sorted by
 * distance, animator state behaviours that set values or raise events, and UI scalers and tooltips
 * reaching the expected scales and positions. Only the full-scene test ends with
 * AssertNoExceptions.
 */
using TPC_Animator;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

/// <summary>The scene of the start, and what runs as soon as the scripts build.</summary>
public class BuildTests : SceneTest
{
    [Fact]
    public void DemoSceneRunsTenSecondsWithoutErrors()
    {
        // Build returns the player object, which the last assertion uses to check that health is
        // still positive after the run.
        GameObject player = DemoScene.Build();
        // After ten simulated seconds the test expects the fight panel, at least one traffic
        // generator and a living player.
        PlayerLoop.Step(10);
        AssertNoExceptions();
        Assert.Equal(UIPanelState.fight, GTAUIManager.Instance.UIType);
        Assert.NotEmpty(Object.FindObjectsOfType<TrafficCarsGenerator>());
        Assert.True(player.GetComponent<CharLife>().CurrentHealth > 0);
    }

    [Fact]
    public void CommandSenderReusesOneCommandPerTypeAndClampsValues()
    {
        var sender = new TPCCommandSender();
        // 2.5 lies above the range, so the stored value is clamped to 1; -3 on the next call reads
        // back as -1, so clamping works in both directions.
        TPCCommand forward = sender.CreateCommand(TPCCommandType.forward, 2.5f);
        Assert.Equal(1f, forward.value);
        // A second forward request returns the same instance and overwrites its value, so the
        // earlier reference now shows -1; another type (up) gets a separate object.
        Assert.Same(forward, sender.CreateCommand(TPCCommandType.forward, -3f));
        Assert.Equal(-1f, forward.value);
        Assert.NotSame(forward, sender.CreateCommand(TPCCommandType.up, 0.5f));
    }

    [Fact]
    public void CommandSenderGivesAHitCommandToo()
    {
        TPCCommand hit = new TPCCommandSender().CreateCommand(TPCCommandType.hit, 0.5f);
        // 0.5 is inside the clamp range, so the hit command keeps it unchanged.
        Assert.Equal((TPCCommandType.hit, 0.5f), (hit.type, hit.value));
    }

    [Fact]
    public void FractionMapRelationsSurviveSaveIntoTheNextInstance()
    {
        // The test expects Instance to return one shared object that holds both the relation
        // matrix and its serialized list.
        FractionMap map = FractionMap.Instance;
        map.SetRelation(CharacterFraction.Enemy, CharacterFraction.Player, CharacterRelation.Hostile);
        Assert.Equal(CharacterRelation.Hostile, map.GetRelation(CharacterFraction.Enemy, CharacterFraction.Player));
        map.Save();
        Assert.Equal(CharacterRelation.Hostile, FractionMap.Instance.GetRelation(CharacterFraction.Enemy, CharacterFraction.Player));

        // A relation set through Instance is still there for Save through Instance.
        FractionMap.Instance.SetRelation(CharacterFraction.Player, CharacterFraction.Player, CharacterRelation.Hostile);
        FractionMap.Instance.Save();
        // Two cells now hold Hostile (Enemy to Player and Player to Player), so the list written
        // by Save has exactly two Hostile entries.
        Assert.Equal(2, map.serializedFractionRelations.FindAll(r => r == CharacterRelation.Hostile).Count);

        // A new session (matrix not serialized) loads them back, and drops a list of the wrong length.
        map.fractionRelations = null;
        Assert.Equal(CharacterRelation.Hostile, FractionMap.Instance.GetRelation(CharacterFraction.Player, CharacterFraction.Player));
        // Removing one entry leaves the list one shorter than the matrix needs; the rebuild
        // discards it, so the earlier Hostile reads back as the enum default.
        map.serializedFractionRelations.RemoveAt(0);
        map.fractionRelations = null;
        Assert.Equal(default(CharacterRelation), FractionMap.Instance.GetRelation(CharacterFraction.Enemy, CharacterFraction.Player));
    }

    [Fact]
    public void TransformsSortNearestFirst()
    {
        Transform center = new GameObject("center").transform;
        // The center is at the origin, so the distances are near 1, mid 4 and far 9; the order
        // follows distance, not the axis or the input order.
        Transform far = new GameObject("far").transform, near = new GameObject("near").transform, mid = new GameObject("mid").transform;
        far.position = new Vector3(0, 0, 9);
        near.position = new Vector3(1, 0, 0);
        mid.position = new Vector3(0, -4, 0);
        Transform[] all = { far, near, mid };
        // The passed array is reordered in place.
        center.SortTransformsByDistance(all);
        Assert.Equal(new[] { near, mid, far }, all);
    }

    [Fact]
    public void AnimationNumIsSetOnEntryOrAfterItsTime()
    {
        Animator animator = new GameObject("npc").AddComponent<Animator>();
        var now = ScriptableObject.CreateInstance<SetAnimationNum>();
        now.animType = 3;
        // With no time set, entry writes animType to the AnimationNum integer at once.
        now.OnStateEnter(animator, default(AnimatorStateInfo), 0);
        Assert.Equal(3, animator.GetInteger("AnimationNum"));

        var later = ScriptableObject.CreateInstance<SetAnimationNum>();
        later.animType = 5;
        // A 0.1 s delay means entry alone leaves AnimationNum at 3.
        later.time = 0.1f;
        later.OnStateEnter(animator, default(AnimatorStateInfo), 0);
        for (int frame = 0; frame < 4; frame++)
        {
            PlayerLoop.Step(0.02f);
            later.OnStateUpdate(animator, default(AnimatorStateInfo), 0);
        }
        // Four 0.02 s steps add up to 0.08 s, which is short of the delay, so the value is still
        // the 3 set earlier.
        Assert.Equal(3, animator.GetInteger("AnimationNum"));
        for (int frame = 0; frame < 3; frame++)
        {
            PlayerLoop.Step(0.02f);
            later.OnStateUpdate(animator, default(AnimatorStateInfo), 0);
        }
        // Three more steps bring the elapsed time to 0.14 s, past 0.1 s, so the update writes 5.
        Assert.Equal(5, animator.GetInteger("AnimationNum"));
    }

    [Fact]
    public void StartAnimationBehaviourRaisesOnEveryEntry()
    {
        var behaviour = ScriptableObject.CreateInstance<StartAnimationBehaviour>();
        int entries = 0;
        behaviour.OnAnimationEnter += () => entries++;
        // A null animator is passed; the event still fires on each entry, so two entries count 2.
        behaviour.OnStateEnter(null, default(AnimatorStateInfo), 0);
        behaviour.OnStateEnter(null, default(AnimatorStateInfo), 0);
        Assert.Equal(2, entries);
    }

    [Fact]
    public void SizeChangerPulsesAndRestoresTheOriginalScale()
    {
        GameObject button = new GameObject("button");
        button.transform.localScale = Vector3.one * 2;
        SizeChanger still = button.AddComponent<SizeChanger>();
        // Factor 1.5 without pulsing turns the starting scale of 2 into 3 immediately.
        still.InitSizeChanger(1.5f, false);
        Assert.Equal(3f, button.transform.localScale.x, 3);

        // In pulsing mode the scale moves over time; at 1.5 s the test expects about 2.5 (one
        // decimal).
        still.InitSizeChanger(3f, true);
        PlayerLoop.Step(1.5f);
        Assert.Equal(2.5f, button.transform.localScale.x, 1);
        // Destroy restores the scale recorded before any change (2), not the pulsed value or the
        // 1.5× value.
        still.Destroy();
        Assert.Equal(2f, button.transform.localScale.x, 3);
    }

    [Fact]
    public void ScalerPulsesBetweenItsScalesWhilePaused()
    {
        GameObject badge = new GameObject("badge", typeof(RectTransform));
        badge.AddComponent<Scaler>();
        // With the time scale at 0 the assertions can only pass if the pulse advances on unscaled
        // time.
        Time.timeScale = 0;
        float max = 0, min = 2;
        for (int frame = 0; frame < 100; frame++)
        {
            PlayerLoop.Step(0.02f);
            max = Mathf.Max(max, badge.transform.localScale.x);
            min = Mathf.Min(min, badge.transform.localScale.x);
        }
        // Over 100 frames (2 s) the scale peaks at 1.05 and falls back to 1, to two decimals.
        Assert.Equal(1.05f, max, 2);
        Assert.Equal(1f, min, 2);
    }

    [Fact]
    public void TooltipShowsTextAtOffsetAndHides()
    {
        GameObject tooltip = new GameObject("tooltip");
        // The object is built inactive so the Text child and the offset are in place before the
        // component activates; after activation it starts hidden.
        tooltip.SetActive(false);
        new GameObject("text").transform.SetParent(tooltip.transform);
        tooltip.transform.GetChild(0).gameObject.AddComponent<Text>();
        BoundTooltipItem item = tooltip.AddComponent<BoundTooltipItem>();
        item.ToolTipOffset = new Vector3(0, 10, 0);
        tooltip.SetActive(true);
        Assert.False(item.IsActive);

        // Instance is expected to be this item; showing at (5,5,0) plus the (0,10,0) offset puts
        // the tooltip at (5,15,0).
        BoundTooltipItem.Instance.ShowTooltip("Hello", new Vector3(5, 5, 0));
        Assert.True(item.IsActive);
        Assert.Equal("Hello", item.TooltipText.text);
        Assert.Equal(new Vector3(5, 15, 0), tooltip.transform.position);
        item.HideTooltip();
        Assert.False(item.IsActive);

        // Adding Accordion also adds a VerticalLayoutGroup, and its transition defaults to
        // Instant.
        var accordion = new GameObject("accordion").AddComponent<Accordion>();
        Assert.NotNull(accordion.GetComponent<VerticalLayoutGroup>());
        Assert.Equal(Accordion.Transition.Instant, accordion.transition);
    }
}
