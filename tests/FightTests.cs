/*
 * Runs the fight systems in a stepped demo scene and checks what they do. Each test builds ground,
 * camera rig and player through Scene, places enemy characters with Enemy, and gives input through
 * CrossPlatformInputManager. It moves time forward with PlayerLoop.Step, then checks health, combo
 * events, the enemy list, music, UI widgets and effects. Press is the shared input helper, and its
 * trailing wait decides how long a strike may play out before the next assertion.
 * FightningController.Instance and NPCEventMaster.Instance are read only after Scene has built the
 * player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Characters.ThirdPerson;
using UnityStandardAssets.ImageEffects;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The fight: melee by input, enemies and combo, super attack, weapons, magic, damage numbers, bars, vignette, outline.</summary>
public class FightTests : SceneTest
{
    /// <summary>
    /// xUnit makes a new instance for every test, so this runs before each one. Stamina and
    /// Strength are static, so without this a value such as Stamina 3 or Strength 2 set by an
    /// earlier test would change combo limits and damage here.
    /// </summary>
    public FightTests()
    {
        CharacterParameters.Stamina = CharacterParameters.Strength = 0;
    }

    /// <summary>
    /// The player stands at (-8, 0, 0) with the camera rig behind it at z -3. An enemy at x -8 with
    /// positive z is therefore straight ahead along world forward, and its z value is its distance.
    /// </summary>
    static GameObject Scene()
    {
        DemoScene.Ground();
        DemoScene.CameraRig(new Vector3(-8, 2, -3));
        return DemoScene.Player(new Vector3(-8, 0, 0));
    }

    /// <summary>
    /// AI is off by default, so the enemy stands still and never strikes back. Pass ai true only
    /// when the enemy's own attack is part of the test.
    /// </summary>
    static GTAThirdPersonCharacter Enemy(float x, float z, bool ai = false)
    {
        GTAThirdPersonCharacter enemy = DemoScene.Npc("Enemy", new Vector3(x, 0, z)).GetComponent<GTAThirdPersonCharacter>();
        enemy.CharAI.enabled = ai;
        return enemy;
    }

    /// <summary>
    /// Two overloads let tests pass either a character component or its game object.
    /// </summary>
    static CharLife Life(Component c) => c.GetComponent<CharLife>();
    static CharLife Life(GameObject g) => g.GetComponent<CharLife>();

    // A tap: down for one frame, then up.
    static void Press(string button, float seconds = 0.02f)
    {
        // The button is held for exactly one 0.02 s frame, which the fight code reads as a tap
        // rather than a hold.
        CrossPlatformInputManager.SetButtonDown(button);
        PlayerLoop.Step(0.02f);
        CrossPlatformInputManager.SetButtonUp(button);
        // The caller picks the wait after release: 0.5 s lets one combo strike finish before the
        // next, and 0 asserts right after the tap.
        PlayerLoop.Step(seconds);
    }

    [Fact]
    public void FireOneStrikesTheEnemyAheadAndFireTwoAtMaxComboStrikesHeavy()
    {
        GameObject player = Scene();
        CharLife enemy = Life(Enemy(-8, 0.8f));
        var damage = new List<float>();
        var combos = new List<int>();
        // Only damage dealt to this enemy by the player is recorded, so other damage events cannot
        // add entries.
        NPCEventMaster.Instance.OnNPCDamaged += (life, source, d) => { if (life == enemy && source == player) damage.Add(d); };
        FightningController fight = FightningController.Instance;
        fight.OnChangeComboIndex += combos.Add;
        // Components start during this first step, before any input is given.
        PlayerLoop.Step(0.1f);
        Press("Fire1", 0.5f);
        // One Fire1 strike takes 10 from the enemy's 100 health.
        Assert.Equal(90, enemy.CurrentHealth);
        Assert.Same(enemy.GetComponent<GTAThirdPersonCharacter>(), fight.CurrentEnemy);
        Assert.Contains(fight.CurrentEnemy, fight.Enemies);
        Press("Fire2"); // below the maximum: nothing
        Press("Fire1", 0.5f);
        Press("Fire1", 0.5f);
        Press("Fire2");
        // Three Fire1 strikes of 10 raise the combo to 3, the maximum at Stamina 0. Fire2 at that
        // maximum strikes for 15 and drops the combo to 0, giving combo events 1, 2, 3, 0.
        Assert.Equal(new[] { 10f, 10f, 10f, 15f }, damage);
        Assert.Equal(new[] { 1, 2, 3, 0 }, combos);
        AssertNoExceptions();
    }

    [Fact]
    public void AFireOneTapIsOneStrikeThatEndsByItsOwnTime()
    {
        Scene();
        // The enemy is spawned 0.6 s into the scene, so it is listed by a later check while the
        // strike is still running.
        PlayerLoop.Step(0.6f);
        // Listed by the next 1 s check of the fight controller, while the strike lasts.
        CharLife enemy = Life(Enemy(-8, 0.9f));
        var combos = new List<int>();
        FightningController.Instance.OnChangeComboIndex += combos.Add;
        // The 2 s wait is long enough for a repeated strike to show up. A single combo event 1 and
        // a single 10 damage prove that one tap gives one strike.
        Press("Fire1", 2f);
        Assert.Equal(90, enemy.CurrentHealth);
        Assert.Equal(new[] { 1 }, combos);
    }

    [Fact]
    public void APlainStrikeAfterAHeavyOneIsNotHeavy()
    {
        Animator animator = Scene().GetComponent<Animator>();
        Enemy(-8, 0.8f);
        PlayerLoop.Step(0.1f);
        for (int i = 0; i < 3; i++)
        {
            Press("Fire1", 0.5f);
        }
        Press("Fire2", 0.5f);
        // The heavy strike sets the animator's SuperAttack flag.
        Assert.True(animator.GetBool("SuperAttack"));
        Press("Fire1");
        // The next plain strike must clear the flag, or it would play as heavy too.
        Assert.False(animator.GetBool("SuperAttack"));
    }

    [Fact]
    public void FireOneWalksToAFartherEnemyOnceItIsListed()
    {
        GameObject player = Scene();
        // At 3 units ahead the enemy is out of reach, so the player has to move to strike it.
        CharLife enemy = Life(Enemy(-8, 3));
        PlayerLoop.Step(0.1f);
        Press("Fire1", 0.8f);
        // After 0.8 s the enemy is not yet listed, so the player has not moved; precision 1
        // compares z rounded to one decimal.
        Assert.Equal(0, player.transform.position.z, 1);
        // About 1.5 s into the scene the enemy has been listed, and the player has walked more
        // than a unit forward and struck.
        PlayerLoop.Step(0.6f);
        Assert.Equal(90, enemy.CurrentHealth);
        Assert.True(player.transform.position.z > 1);
    }

    [Fact]
    public void FireThreeInterruptsAnEnemyPreparingAStrikeAndStunsIt()
    {
        GameObject player = Scene();
        // With AI on, the enemy approaches the player and starts preparing a strike.
        GTAThirdPersonCharacter enemy = Enemy(-8, 2, true);
        // Waits at most 300 frames of 0.02 s (6 s) for the enemy to register as a counter-attack
        // target.
        for (int i = 0; i < 300 && ContrAttackTargetManager.ContrAttackTargets.Count == 0; i++)
        {
            PlayerLoop.Step(0.02f);
        }
        Assert.Equal(new[] { enemy.transform }, ContrAttackTargetManager.ContrAttackTargets);
        Press("Fire3");
        // Fire3 stuns the enemy at once and cancels its melee attack.
        Assert.IsType<StunState>(enemy.TPCState);
        Assert.False(enemy.melleAttackInProgress);
        // About 2.94 s after the counter the enemy is still stunned, and by about 3.14 s its state
        // is cleared. The stun therefore ends inside that window.
        PlayerLoop.Step(2.9f);
        Assert.IsType<StunState>(enemy.TPCState);
        PlayerLoop.Step(0.2f);
        Assert.Null(enemy.TPCState);
        // The interrupted strike never lands, so the player keeps full health.
        Assert.Equal(100, Life(player).CurrentHealth);
    }

    [Fact]
    public void EnemiesAreListedWithinFarDistanceOnTheCheckAndMusicFollows()
    {
        GameObject player = Scene();
        FightningController fight = FightningController.Instance;
        PlayerLoop.Step(0.1f);
        // Only Enemy-fraction characters on the grounded player's level are taken.
        GTAThirdPersonCharacter other = Enemy(-8, 5), high = Enemy(-8, 6);
        other.characterFraction = CharacterFraction.StandartNPC;
        high.transform.position += Vector3.up * 2;
        // AddEnemy returns false for both: one is the wrong fraction, and the other stands 2 units
        // above the player's level.
        Assert.False(fight.AddEnemy(other) || fight.AddEnemy(high));
        // With no wait after Jump the player is still airborne, so AddEnemy refuses even an
        // Enemy-fraction character on the ground.
        Press("Jump", 0);
        Assert.False(fight.AddEnemy(Enemy(-8, 7)));
        // Two seconds let the player land before enemies are added again.
        PlayerLoop.Step(2f);

        // a is 20 away and b is about 25.1 away (sqrt(4 + 625)).
        GTAThirdPersonCharacter a = Enemy(-8, 20), b = Enemy(-6, 25);
        Assert.True(fight.AddEnemy(a) && fight.AddEnemy(b));
        // AddEnemy accepts both, but the list stays empty until the next periodic check.
        Assert.Empty(fight.Enemies);
        PlayerLoop.Step(1f);
        // After the check both are listed nearest first, and the nearest becomes the current
        // enemy. The fight also switches the music to Fighting.
        Assert.Equal(new[] { a, b }, fight.Enemies);
        Assert.Same(a, fight.CurrentEnemy);
        Assert.Equal(MusicType.Fighting, MMusic.Instance.CurrentClip);
        // The first listed enemy gets a point 1 unit from the player point and the second a point
        // 3 units away.
        Assert.Equal(1f, Vector3.Distance(fight.GetEnemyPoint(a), fight.PlayerPoint.position), 3);
        Assert.Equal(3f, Vector3.Distance(fight.GetEnemyPoint(b), fight.PlayerPoint.position), 3);

        // a is moved 40 ahead, out of fight distance, and b is killed by 100 damage from the
        // player.
        a.transform.position = new Vector3(-8, 0, 40);
        Life(b).TakeDamage(100, player, 0);
        PlayerLoop.Step(1f);
        Assert.DoesNotContain(a, fight.Enemies);
        PlayerLoop.Step(1f); // the dead one left the list as it died
        Assert.Empty(fight.Enemies);
        // Once no enemies remain, the music returns to the level background clip.
        Assert.Equal(MusicType.LevelBackground, MMusic.Instance.CurrentClip);
        AssertNoExceptions();
    }

    // Two enemies far ahead, added to the fight.
    static FightningController TwoEnemies(out GTAThirdPersonCharacter a, out GTAThirdPersonCharacter b)
    {
        Scene();
        FightningController fight = FightningController.Instance;
        PlayerLoop.Step(0.1f);
        a = Enemy(-8, 20);
        b = Enemy(-6, 25);
        fight.AddEnemy(a);
        fight.AddEnemy(b);
        // The 1 s step lets the periodic check list both enemies before the helper returns.
        PlayerLoop.Step(1f);
        return fight;
    }

    [Fact]
    public void TwoEnemiesLeavingTogetherLeaveTheListOnTheSameCheck()
    {
        FightningController fight = TwoEnemies(out GTAThirdPersonCharacter a, out GTAThirdPersonCharacter b);
        Assert.Equal(2, fight.Enemies.Count);
        // Both move out of range in the same frame, so a single check must drop both.
        a.transform.position = b.transform.position = new Vector3(-8, 0, 40);
        PlayerLoop.Step(1f);
        Assert.Empty(fight.Enemies);
        Assert.Equal(MusicType.LevelBackground, MMusic.Instance.CurrentClip);
    }

    [Fact]
    public void TheNextEnemyBecomesTheTargetWhenTheCurrentOneLeaves()
    {
        FightningController fight = TwoEnemies(out GTAThirdPersonCharacter a, out GTAThirdPersonCharacter b);
        a.transform.position = new Vector3(-8, 0, 40);
        PlayerLoop.Step(1f);
        // When the current enemy leaves the list, the next listed enemy becomes the target.
        Assert.Same(b, fight.CurrentEnemy);
    }

    [Fact]
    public void DeadEnemiesLeaveTheListAsTheyDieWhoeverKilledThem()
    {
        FightningController fight = TwoEnemies(out GTAThirdPersonCharacter a, out GTAThirdPersonCharacter b);
        // The damage comes from a plain object and not the player, and no time is stepped. The
        // list must still be empty right after the two deaths.
        GameObject blast = new GameObject("Blast");
        Life(a).TakeDamage(100, blast, 0);
        Life(b).TakeDamage(100, blast, 0);
        Assert.Empty(fight.Enemies);
    }

    [Fact]
    public void TheNearestOfThreeEnemiesIsFoundWhereverItIsListed()
    {
        GameObject player = Scene();
        FightningController fight = FightningController.Instance;
        PlayerLoop.Step(0.1f);
        player.GetComponent<GTAThirdPersonUserControl>().enabled = false; // else its asking keeps the sort in its 1 s throttle
        // The distances are a 20, b about 15.1 and c about 5.1. They are added farthest first, so
        // the nearest sits last in the order of adding.
        GTAThirdPersonCharacter a = Enemy(-8, 20), b = Enemy(-6, 15), c = Enemy(-7, 5);
        fight.AddEnemy(a);
        fight.AddEnemy(b);
        fight.AddEnemy(c);
        PlayerLoop.Step(1f);
        Assert.Same(c, fight.GetNearEnemy());
    }

    [Fact]
    public void ComboResetsFiveSecondsAfterTheLastHitOrOnHitsTaken()
    {
        GameObject player = Scene();
        GameObject enemy = Enemy(-8, 0.8f).gameObject;
        FightningController fight = FightningController.Instance;
        var combos = new List<int>();
        fight.OnChangeComboIndex += combos.Add;
        PlayerLoop.Step(0.1f);
        // Right after the wait, about 4.92 s after the hit, the combo is still 1.
        Press("Fire1", 4.9f);
        Assert.Equal(1, fight.ComboIndex);
        // By about 5.1 s the combo has dropped to 0, as the event list shows.
        PlayerLoop.Step(0.2f);
        Assert.Equal(new[] { 1, 0 }, combos);

        // Under 2 Stamina one hit taken resets the combo; from 2 the second does.
        Press("Fire1", 0.5f);
        // At Stamina 0, a single hit taken sets the combo back to 0.
        Life(player).TakeDamage(5, enemy, 0);
        Assert.Equal(0, fight.ComboIndex);
        CharacterParameters.Stamina = 2;
        Press("Fire1", 0.5f);
        Life(player).TakeDamage(5, enemy, 0);
        // At Stamina 2 the first hit taken leaves the combo at 1.
        Assert.Equal(1, fight.ComboIndex);
        // The second hit taken at Stamina 2 resets it.
        Life(player).TakeDamage(5, enemy, 0);
        Assert.Equal(0, fight.ComboIndex);

        // From 3 Stamina the maximum is 2, and a hit at the maximum raises nothing.
        CharacterParameters.Stamina = 3;
        combos.Clear();
        for (int i = 0; i < 3; i++)
        {
            Press("Fire1", 0.5f);
        }
        // Three strikes give only events 1 and 2; the third strike is at the maximum and raises
        // nothing.
        Assert.Equal(new[] { 1, 2 }, combos);
    }

    [Fact]
    public void ComboWidgetShowsTheComboHighlightAndCooldown()
    {
        GameObject player = Scene();
        GameObject widget = DemoScene.Root("Combo");
        Image[] images = new Image[5];
        for (int i = 0; i < 5; i++)
        {
            // The first three images show combo steps, the fourth is the highlight and the fifth
            // is the cooldown.
            images[i] = DemoScene.Child(widget, "Image" + i).AddComponent<Image>();
        }
        widget.AddComponent<ComboWidget>().Set("_comboImages", images[..3]).Set("_highlightingImage", images[3]).Set("coolDownImage", images[4]);
        widget.SetActive(true);
        Enemy(-8, 0.8f);
        Func<bool[]> shown = () => Array.ConvertAll(images, i => i.gameObject.activeSelf);
        PlayerLoop.Step(0.1f);
        // Before any strike all five images are hidden.
        Assert.Equal(new bool[5], shown());
        Press("Fire1", 0.5f);
        Press("Fire1", 0.5f);
        // Two strikes show two combo images.
        Assert.Equal(new[] { true, true, false, false, false }, shown());
        Press("Fire1", 0.5f);
        // The third strike reaches the maximum at Stamina 0, so the highlight appears too.
        Assert.Equal(new[] { true, true, true, true, false }, shown());

        player.GetComponent<SuperAttack>().Activate();
        PlayerLoop.Step(2.5f);
        Assert.True(images[4].gameObject.activeSelf);
        // Precision 1 compares the cooldown fill rounded to one decimal place.
        Assert.Equal(0.75f, images[4].fillAmount, 1);
        PlayerLoop.Step(8f);
        // About 10.5 s after activation the cooldown is over and its image is hidden.
        Assert.False(images[4].gameObject.activeSelf);
    }

    /// <summary>
    /// Gives a particle-system asset to use as an effect prefab.
    /// </summary>
    static GameObject Fx() => Resources.MakeAsset(new GameObject("FX", typeof(ParticleSystem)));

    [Fact]
    public void SuperAttackHitsEachOtherFractionCharacterInRadiusOnceThenCoolsDown()
    {
        GameObject player = Scene();
        DemoScene.Root("FX").AddComponent<FightingFX>().Set("_superFX", Fx()).Set("_hitFX", Fx()).gameObject.SetActive(true);
        // The first is 1.5 ahead, the second 2 to the side and the third about 1.4 behind. The
        // fourth is 5 ahead, outside the radius.
        GTAThirdPersonCharacter[] all = { Enemy(-8, 1.5f), Enemy(-6, 0), Enemy(-9, -1), Enemy(-8, 5) };
        // This character is in the Player fraction, so the super attack must spare it.
        all[2].characterFraction = CharacterFraction.Player;
        // An extra collider on the first enemy gives it two colliders, and the attack must still
        // hit it only once.
        DemoScene.Child(all[0].gameObject, "Arm", Vector3.up).AddComponent<BoxCollider>();
        // Strength 2 makes a super hit cost 12 health (100 to 88).
        CharacterParameters.Strength = 2;
        SuperAttack super = player.GetComponent<SuperAttack>();
        int ready = 0;
        super.OnReady += () => ready++;
        PlayerLoop.Step(0.1f);
        super.Activate();
        PlayerLoop.Step(0.02f);
        // The second Activate, one frame later, falls within the cooldown, so health shows only
        // one hit.
        super.Activate();
        Assert.Equal(new[] { 88f, 88f, 100f, 100f }, Array.ConvertAll(all, c => Life(c).CurrentHealth));
        // There are three particle systems: the super effect plus one hit effect for each of the
        // two characters struck.
        Assert.Equal(3, Object.FindObjectsOfType<ParticleSystem>().Length);
        PlayerLoop.Step(9.8f);
        Assert.Equal(0, ready);
        PlayerLoop.Step(1.4f);
        // OnReady fires once, between about 9.82 s and 11.22 s after the activation.
        Assert.Equal(1, ready);
        CharacterParameters.Strength = 0;
    }

    [Fact]
    public void NextWeaponCyclesAndAGunFiresAtTheNearestUnblockedTargetAheadWhileAmmoLasts()
    {
        GameObject player = Scene();
        GTAThirdPersonCharacter tpc = player.GetComponent<GTAThirdPersonCharacter>();
        GTAThirdPersonUserControl control = player.GetComponent<GTAThirdPersonUserControl>();
        Weapon fists = tpc.currentWeapon;
        MeeleeWeapon knife = DemoScene.Child(player, "Knife").AddComponent<MeeleeWeapon>();
        // The gun sits at chest height, 1.2 up and 0.3 forward, which is where the line-of-sight
        // checks start.
        RangedWeapon gun = DemoScene.Child(player, "Gun", new Vector3(0, 1.2f, 0.3f)).AddComponent<RangedWeapon>();
        gun.WeaponAmmo = 3;
        GTAThirdPersonCharacter target = Enemy(-8, 10);
        target.gameObject.AddComponent<TargetableObject>();
        // A nearer target behind a wall and one behind the player are passed over.
        Transform walled = new GameObject("Walled", typeof(TargetableObject)).transform, behind = Object.Instantiate(walled);
        // The walled target is about 5.4 away and nearer than the enemy at 10. The target behind
        // is 3 away but lies backward.
        walled.position = new Vector3(-6, 0, 5);
        behind.position = new Vector3(-8, 0, -3);
        GameObject wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // The wall sits on the line from the gun to the walled target, about two thirds of the way
        // along it.
        wall.transform.position = new Vector3(-6.65f, 0, 3.4f);
        wall.transform.localScale = new Vector3(1, 1, 0.3f);
        PlayerLoop.Step(0.1f);
        // NextWeapon cycles fists, knife, gun, then back to fists.
        Press("NextWeapon");
        Assert.Same(knife, tpc.currentWeapon);
        Press("NextWeapon");
        Assert.Same(gun, tpc.currentWeapon);
        // Choosing the gun picks a battle target and puts the aim point on it.
        Assert.Same(target.transform, control.BattleTarget);
        Assert.Equal(target.transform.position, tpc.AimTargetPos);

        gun.StartAttack(tpc.strangthParam);
        PlayerLoop.Step(2f);
        // Three rounds of 10 damage leave 70, and then the gun is empty.
        Assert.Equal(70, Life(target).CurrentHealth);
        gun.WeaponAmmo = 5;
        gun.StartAttack(tpc.strangthParam);
        PlayerLoop.Step(0.34f);
        // Firing for 0.34 s spends 2 of the 5 rounds.
        gun.StopAttack();
        Object.Destroy(wall);
        PlayerLoop.Step(1f);
        Assert.Equal(3, gun.WeaponAmmo);
        // With the wall gone, the walled target is the nearest visible one ahead and becomes the
        // target.
        Assert.Same(walled, control.BattleTarget);
        Press("NextWeapon");
        Assert.Same(fists, tpc.currentWeapon);
        // Going back to fists clears the battle target.
        Assert.Null(control.BattleTarget);
    }

    [Fact]
    public void AGunAimsAlongThePlayersFacingWhenTurnedFromWorldForward()
    {
        GameObject player = Scene();
        // The player now faces +x. The target at (2, 0, 0) is 10 units straight ahead in that
        // direction.
        player.transform.rotation = Quaternion.Euler(0, 90, 0);
        DemoScene.Child(player, "Gun").AddComponent<RangedWeapon>();
        Transform target = new GameObject("Target", typeof(TargetableObject)).transform;
        target.position = new Vector3(2, 0, 0);
        GameObject.CreatePrimitive(PrimitiveType.Cube).transform.position = new Vector3(-8, 0, 5); // world forward only
        PlayerLoop.Step(0.1f);
        Press("NextWeapon");
        Assert.Same(target, player.GetComponent<GTAThirdPersonUserControl>().BattleTarget);
    }

    [Fact]
    public void FireOneWithAGunAfterBackingAwayFromTheFoundTargetDoesNotThrow()
    {
        GameObject player = Scene();
        DemoScene.Child(player, "Gun").AddComponent<RangedWeapon>();
        Enemy(-8, 0.8f);
        PlayerLoop.Step(0.1f);
        // A strike first makes the enemy the found target.
        Press("Fire1", 0.5f);
        // The player then backs away for two frames before switching to the gun and firing.
        CrossPlatformInputManager.SetAxis("Vertical", -1);
        PlayerLoop.Step(0.04f);
        CrossPlatformInputManager.SetAxis("Vertical", 0);
        Press("NextWeapon");
        Press("Fire1");
        AssertNoExceptions();
    }

    [Fact]
    public void MagicBallFormsAtTheHandsAndHitsItsTargetOrFliesAheadForItsLifetime()
    {
        GameObject player = Scene();
        GameObject prefab = DemoScene.Root("Ball");
        // A trigger collider lets the ball detect what it touches without colliding physically.
        prefab.AddComponent<SphereCollider>().isTrigger = true;
        prefab.AddComponent<MagicBall>().Set("goExplosion", DemoScene.Child(prefab, "Explosion"));
        prefab.SetActive(true);
        GameObject caster = Enemy(-8, 8).gameObject;
        MagicAttack magic = DemoScene.Child(caster, "Magic").AddComponent<MagicAttack>();
        magic.prefabBall = Resources.MakeAsset(prefab);
        magic.leftHand = HumanBodyBones.LeftHand;
        magic.rightHand = HumanBodyBones.RightHand;
        // Each cast animation name is paired with the hand or hands the ball forms at.
        magic.Set("_dataAniamtions", new[]
        {
            new MagicAttack.DataAniamtion { nameAnimation = "CastLeft", typeAnimation = MagicAttack.TypeAnimation.LEFT_HAND },
            new MagicAttack.DataAniamtion { nameAnimation = "CastBoth", typeAnimation = MagicAttack.TypeAnimation.BOTH_HANDS }
        });
        Animator animator = caster.GetComponent<Animator>();
        Transform left = animator.GetBoneTransform(HumanBodyBones.LeftHand), right = animator.GetBoneTransform(HumanBodyBones.RightHand);
        var damage = new List<(CharLife, GameObject, float)>();
        NPCEventMaster.Instance.OnNPCDamaged += (life, source, d) => damage.Add((life, source, d));
        PlayerLoop.Step(0.1f);
        // The animator is in the named layer-2 state when the cast animation calls its events.
        animator.Play("CastLeft", 2);
        // A left-hand cast creates the ball exactly at the left hand.
        magic.OnCreateMagicBall();
        MagicBall ball = Object.FindObjectOfType<MagicBall>();
        Assert.Equal(left.position, ball.transform.position);
        // A null target makes the ball fly straight ahead.
        magic.OnThrowMagicBall(null);
        PlayerLoop.Step(1f);
        // The ball travels 3 units forward in 1 s.
        Assert.Equal(3f, ball.transform.position.z - left.position.z, 1);
        PlayerLoop.Step(9f);
        // By 10 s the ball has been destroyed, and a destroyed Unity object compares as false.
        Assert.False(ball);

        // The caster is turned to face the player, who stands 8 units behind it along z.
        caster.transform.rotation = Quaternion.Euler(0, 180, 0);
        animator.Play("CastBoth", 2);
        magic.OnCreateMagicBall();
        ball = Object.FindObjectOfType<MagicBall>();
        PlayerLoop.Step(0.2f);
        // A both-hands cast keeps the ball at the midpoint between the hands.
        Assert.True(Vector3.Distance((left.position + right.position) / 2, ball.transform.position) < 0.01f);
        magic.OnThrowMagicBall(Life(player));
        PlayerLoop.Step(3f);
        // The ball thrown at the player deals 10 damage from the caster, and nothing else is
        // damaged.
        Assert.Equal(new[] { (Life(player), caster, 10f) }, damage);
        PlayerLoop.Step(5f);
        Assert.False(ball);
        AssertNoExceptions();
    }

    [Fact]
    public void DamageNumbersRiseAndHideRedAboveHalfAgainAndAreReused()
    {
        GameObject player = Scene();
        GameObject canvas = DemoScene.Root("DamageText");
        Text first = DemoScene.Child(canvas, "Text").AddComponent<Text>();
        // The single Text child is the first entry of the pool the manager draws damage numbers
        // from.
        canvas.AddComponent<DamageTextManager>();
        canvas.SetActive(true);
        GTAThirdPersonCharacter enemy = Enemy(-8, 0.8f);
        PlayerLoop.Step(0.1f);
        Press("Fire1", 0);
        // The number starts at the screen point 2 units above the enemy.
        Vector3 screen = Camera.main.WorldToScreenPoint(enemy.transform.position + Vector3.up * 2);
        Assert.Equal("10", first.text);
        Assert.True(Mathf.Abs(screen.x - first.transform.position.x) < 1);
        PlayerLoop.Step(0.2f);
        // After 0.2 s it has risen more than 30 pixels and grown past 1.2 scale.
        Assert.True(first.transform.position.y > screen.y + 30 && first.transform.localScale.x > 1.2f);

        Life(enemy).TakeDamage(15, player, 0);
        Life(enemy).TakeDamage(23, player, 0);
        Text[] texts = canvas.GetComponentsInChildren<Text>();
        Assert.Equal(new[] { "10", "15", "23" }, Array.ConvertAll(texts, t => t.text));
        // Health goes 90, 75, 52, and only the number for 23 is red.
        Assert.Equal(new[] { Color.white, Color.white, Color.red }, Array.ConvertAll(texts, t => t.color));
        PlayerLoop.Step(1f);
        // After a second the numbers are hidden; GetComponentsInChildren skips inactive objects by
        // default.
        Assert.Empty(canvas.GetComponentsInChildren<Text>());

        Life(player).TakeDamage(5, enemy.gameObject, 0);
        // Damage taken by the player shows no number.
        Assert.Empty(canvas.GetComponentsInChildren<Text>());
        Life(enemy).TakeDamage(7, player, 0);
        Assert.Equal("7", first.text);
        // The next number reuses the first text, and the pool stays at three texts counting hidden
        // ones.
        Assert.Equal(3, canvas.GetComponentsInChildren<Text>(true).Length);
    }

    [Fact]
    public void HealthBarsFollowShowOnDamageFadeAndAreReused()
    {
        GameObject player = Scene();
        GameObject prefab = DemoScene.Root("Bar");
        prefab.AddComponent<HealthbarA>().Set("healthbar", DemoScene.Child(prefab, "Fill").AddComponent<Image>())
            .Set("showTime", 1f).Set("disappearingTime", 0.5f);
        GameObject bars = DemoScene.Root("Healthbars");
        bars.AddComponent<Healthbars>().Set("goPrefab", Resources.MakeAsset(prefab))
            .Set("deltaAlive", new Vector3(0, 2.2f, 0)).Set("deltaDead", new Vector3(0, 0.5f, 0));
        bars.SetActive(true);
        GTAThirdPersonCharacter a = Enemy(-8, 5), b = Enemy(-5, 5);
        PlayerLoop.Step(0.2f);
        HealthbarA[] all = bars.GetComponentsInChildren<HealthbarA>();
        HealthbarA bar = all[0];
        // The two enemies get one bar each.
        Assert.Equal(new[] { Life(a), Life(b) }, Array.ConvertAll(all, h => h.dObj));
        Assert.Equal("(-8.00, 2.20, 5.00)", bar.transform.position.ToString());
        // A bar stays transparent until its character is damaged.
        Assert.Equal(0, bar.healthbar.color.a);

        Life(a).TakeDamage(25, player, 0);
        a.GetComponent<RagdollHelper>().ragdolled = true;
        PlayerLoop.Step(0.1f);
        // 25 damage of 100 leaves the fill at 0.75.
        Assert.Equal(0.75f, bar.healthbar.fillAmount);
        Assert.Equal(1, bar.healthbar.color.a);
        // The ragdolled character's bar moves down to the 0.5 offset.
        Assert.Equal("(-8.00, 0.50, 5.00)", bar.transform.position.ToString());
        PlayerLoop.Step(1.5f);
        // After 1.5 s, the show time plus the fade, the bar has nearly vanished.
        Assert.True(bar.healthbar.color.a < 0.1f);

        Object.Destroy(a.gameObject);
        PlayerLoop.Step(0.1f);
        // A destroyed character's bar is hidden.
        Assert.False(bar.gameObject.activeSelf);
        GTAThirdPersonCharacter c = Enemy(-2, 5);
        PlayerLoop.Step(0.2f);
        Assert.Same(Life(c), bar.dObj);
        Assert.Equal("(-2.00, 2.20, 5.00)", bar.transform.position.ToString());
        // The hidden bar is reused for the new enemy, so the bar count stays at two.
        Assert.Equal(2, bars.GetComponentsInChildren<HealthbarA>(true).Length);
    }

    [Fact]
    public void VignetteEasesToItsValuesWhileEnemiesExistAndToZeroOtherwise()
    {
        Scene();
        GameObject camera = Camera.main.gameObject;
        // The camera is off while its components are added and set up, and only then switched back
        // on.
        camera.SetActive(false);
        var vignette = camera.AddComponent<VignetteAndChromaticAberration>();
        // These values are what the vignette eases back to while enemies exist.
        vignette.intensity = 0.5f;
        vignette.blur = 0.8f;
        vignette.chromaticAberration = 2f;
        camera.AddComponent<VigneteEnabler>();
        camera.SetActive(true);
        Func<float[]> values = () => new[] { vignette.intensity, vignette.blur, vignette.chromaticAberration };
        PlayerLoop.Step(0.5f);
        // With no enemies, blur has fallen from 0.8 to 0.3 after 0.5 s.
        Assert.Equal(0.3f, vignette.blur, 2);
        PlayerLoop.Step(1.6f);
        // By about 2.1 s every value has reached zero.
        Assert.Equal(new float[3], values());
        FightningController.Instance.AddEnemy(Enemy(-8, 10));
        PlayerLoop.Step(3f);
        // Once an enemy is added, the values return to the ones set above within 3 s.
        Assert.Equal(new[] { 0.5f, 0.8f, 2f }, values());
    }

    [Fact]
    public void OutlineCopiesTheMaterialPerRendererOfTheBattleTargetAndRestoresIt()
    {
        GameObject player = Scene();
        DemoScene.Child(player, "Gun").AddComponent<RangedWeapon>();
        GameObject target = Enemy(-8, 10).gameObject;
        target.AddComponent<TargetableObject>();
        Material[] originals = new Material[2];
        Renderer[] renderers = new Renderer[2];
        for (int i = 0; i < 2; i++)
        {
            // Each original material has its own texture, so a copy can be checked for the right
            // one.
            originals[i] = new Material((Shader)null) { mainTexture = new Texture2D(2, 2) };
            renderers[i] = DemoScene.Child(target, "Part" + i).AddComponent<MeshRenderer>();
            renderers[i].sharedMaterial = originals[i];
        }
        Material outline = new Material((Shader)null);
        DemoScene.Root("Outline").AddComponent<OutlineTargetingObject>().Set("baseOutlineMaterial", outline).gameObject.SetActive(true);
        PlayerLoop.Step(0.1f);
        // Switching to the gun picks this enemy as the battle target, and the 1 s wait lets the
        // outline apply.
        Press("NextWeapon", 1f);
        for (int i = 0; i < 2; i++)
        {
            Material copy = renderers[i].sharedMaterial;
            // Each renderer gets its own new material, neither the original nor the base outline,
            // keeping the original texture.
            Assert.True(copy != originals[i] && copy != outline && copy.mainTexture == originals[i].mainTexture);
        }
        Press("NextWeapon", 1f);
        // Switching back to fists clears the target, and every renderer gets back its original
        // material.
        Assert.Equal(originals, Array.ConvertAll(renderers, r => r.sharedMaterial));
    }
}
