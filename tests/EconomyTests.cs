/*
 * Scene tests for low health and low energy alerts, consumables, the shop, ammo and money, the
 * item panel, HUD counters, the character panel glow and an ally healer. Scene() builds the
 * ground, UI, player and camera and caches the player's life, inventory and character. Low and
 * Restore count static low and restore events and are unsubscribed later in the same test. Element
 * finds a UI component through GTAUIManager, Click calls a Button's onClick directly, and
 * Notification steps one frame before reading the notification text. Some values live in
 * PlayerPrefs and static fields, so tests check them again after a restart or with a second
 * player.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Health and energy watch, consumables, shop and money.</summary>
public class EconomyTests : SceneTest
{
    private GameObject _player;
    private CharLife _life;
    private CharInventory _inventory;
    private GTAThirdPersonCharacter _tpc;
    /// <summary>
    /// Count how often the low and restore events fire; xUnit creates a new class instance per
    /// test, so the counts start at 0 each time.
    /// </summary>
    private int _lows, _restores;

    private void Scene()
    {
        DemoScene.Ground();
        DemoScene.Ui();
        _player = DemoScene.Player(new Vector3(-8, 0, 0));
        DemoScene.CameraRig(new Vector3(-8, 2, -3));
        _life = _player.GetComponent<CharLife>();
        _inventory = _player.GetComponent<CharInventory>();
        _tpc = _player.GetComponent<GTAThirdPersonCharacter>();
        // Stepping 0.1 s lets start-up code run, so the cached components are initialised before a
        // test changes them.
        PlayerLoop.Step(0.1f);
    }

    private void Low() => _lows++;
    private void Restore() => _restores++;

    private static T Element<T>(UIElement type) where T : Component =>
        GTAUIManager.Instance.UIElementToButton(type).GetComponent<T>();

    /// <summary>
    /// Invoking onClick calls the listeners directly and does not check the button's interactable
    /// flag.
    /// </summary>
    private static void Click(Component c) => c.GetComponent<Button>().onClick.Invoke();

    private static string Notification()
    {
        // One frame lets the notification appear before its text is read.
        PlayerLoop.Step(0.02f);
        return Object.FindObjectOfType<UINotification>().GetComponentInChildren<Text>().text;
    }

    [Fact]
    public void LowHealthRaisesOncePerCrossingFlashesAidsAndShowsTheHint()
    {
        Scene();
        GameObject panel = DemoScene.Root("HintPanel");
        panel.AddComponent<Image>().enabled = false;
        HintHealth hint = DemoScene.Child(panel, "Hint").AddComponent<HintHealth>();
        hint.messageID = "idHintLowHealth";
        panel.SetActive(true);
        ControllerHealthPlayer.LowHealthPlayer += Low;
        ControllerHealthPlayer.RestoreLowHealthPlayer += Restore;
        Text text = hint.GetComponent<Text>();
        // 100 − 79 leaves 21, with no hint and no event; 3 more leaves 18, which shows the hint
        // but still raises no event; another 3 leaves 15.
        _life.TakeDamage(79);
        PlayerLoop.Step(0.5f);
        Assert.Equal(("", 0), (text.text, _lows));
        _life.TakeDamage(3);
        PlayerLoop.Step(0.5f);
        Assert.Equal(("Low health! Use a medical aid.", 0), (text.text, _lows));
        _life.TakeDamage(3);
        PlayerLoop.Step(0.02f);
        // The event arrives on the second frame after the damage, not the first.
        Assert.Equal(0, _lows);
        PlayerLoop.Step(0.02f);
        Assert.Equal((1, 0), (_lows, _restores));
        Assert.NotNull(Element<FlashingImage>(UIElement.aids));

        // Negative damage heals 35, up to 50, which fires restore once and removes the flashing
        // aid icon; 40 more damage drops health to 10 and raises low a second time, once per
        // crossing.
        _life.TakeDamage(-35);
        PlayerLoop.Step(0.5f);
        Assert.Equal((1, 1), (_lows, _restores));
        Assert.Null(Element<FlashingImage>(UIElement.aids));
        _life.TakeDamage(40);
        PlayerLoop.Step(0.5f);
        ControllerHealthPlayer.LowHealthPlayer -= Low;
        ControllerHealthPlayer.RestoreLowHealthPlayer -= Restore;
        Assert.Equal((2, 1), (_lows, _restores));
        // Hiding the message leaves the panel image disabled.
        hint.OnClickBtnHideMessage();
        Assert.False(panel.GetComponent<Image>().enabled);
        AssertNoExceptions();
    }

    [Fact]
    public void AidKitRestoresHealthAndIsKeptAtFullHealth()
    {
        Scene();
        // Two kits at 40 health: the first click heals to 100 and uses one kit; a second click at
        // full health keeps the last kit.
        _inventory.AidKit = 2;
        _life.TakeDamage(60);
        Click(Element<UseAid>(UIElement.aids));
        Assert.Equal((1, 100f), (_inventory.AidKit, _life.CurrentHealth));
        Click(Element<UseAid>(UIElement.aids));
        Assert.Equal(1, _inventory.AidKit);
        AssertNoExceptions();
    }

    [Fact]
    public void AidAndEnergyButtonsWaitForAPlayer()
    {
        // The UI alone, with no player, must run without exceptions.
        DemoScene.Ui();
        PlayerLoop.Step(0.1f);
        AssertNoExceptions();
    }

    [Fact]
    public void EnergyDrinkRefillsStaminaAndTheLowEnergyAlertShowsOncePerCrossing()
    {
        Scene();
        ControllerEnegryPlayer.LowEnergyPlayer += Low;
        ControllerEnegryPlayer.RestoreEnergyPlayer += Restore;
        _inventory.EnergyDrink = 1;
        // Stamina 0.19 raises the low-energy event once within 0.1 s, makes the energy button
        // flash and shows the alert panel fully opaque.
        _tpc.staminaParam = 0.19f;
        PlayerLoop.Step(0.1f);
        Assert.Equal((1, 0), (_lows, _restores));
        Assert.NotNull(Element<FlashingImage>(UIElement.energy));
        Image image = LowEnergyAllertPanel.Instance.GetComponent<Image>();
        Text text = image.GetComponentInChildren<Text>();
        Assert.Equal((1f, 1f), (image.color.a, text.color.a));
        // Non-empty quest text fades the alert out within one frame, and pause keeps its text
        // hidden even after the quest text is cleared.
        Element<Text>(UIElement.questDescription).text = "Find the bomb";
        PlayerLoop.Step(0.02f);
        Assert.Equal((0f, 0f), (image.color.a, text.color.a));
        Element<Text>(UIElement.questDescription).text = "";
        AppInfo.Instance.Pause = true;
        PlayerLoop.Step(0.02f);
        Assert.Equal(0f, text.color.a);
        AppInfo.Instance.Pause = false;

        // Drinking uses the single drink and sets stamina to 1; within 3 s restore fires, the
        // flashing stops and the alert panel object is destroyed.
        Click(Element<UseEnergetic>(UIElement.energy));
        Assert.Equal((0, 1f), (_inventory.EnergyDrink, _tpc.staminaParam));
        PlayerLoop.Step(3f);
        Assert.Equal((1, 1), (_lows, _restores));
        Assert.Null(Element<FlashingImage>(UIElement.energy));
        Assert.Null(Object.FindObjectOfType<LowEnergyAllertPanel>());
        // Dropping to 0.1 again raises low a second time and brings the panel back.
        _tpc.staminaParam = 0.1f;
        PlayerLoop.Step(0.1f);
        ControllerEnegryPlayer.LowEnergyPlayer -= Low;
        ControllerEnegryPlayer.RestoreEnergyPlayer -= Restore;
        Assert.Equal(2, _lows);
        Assert.NotNull(Object.FindObjectOfType<LowEnergyAllertPanel>());
        AssertNoExceptions();
    }

    private static BuyItem ShopButton(BuyItem.TypeItem item, BuyItem.TypeObtaining obtaining, string price)
    {
        GameObject go = DemoScene.Root("Buy");
        BuyItem buy = go.AddComponent<Button>().gameObject.AddComponent<BuyItem>();
        (buy.typeItem, buy.typeObtaining, buy.center) = (item, obtaining, DemoScene.Child(go, "Center"));
        (buy.price = DemoScene.Child(go, "Price").AddComponent<Text>()).text = price;
        (buy.check = DemoScene.Child(go, "Check")).SetActive(false);
        go.SetActive(true);
        PlayerLoop.Step(0.02f);
        return buy;
    }

    [Fact]
    public void ShopSellsForGoldUpToTheExactPriceClosesAndWhatWasBoughtIsKept()
    {
        Scene();
        // With 500 gold, the aid at 150 leaves 350, the drink at exactly 350 leaves 0, and an aid
        // at 1 is refused with "Not enough money" while its button stays usable.
        AchievementsManager.AddGold(500);
        BuyItem aid = ShopButton(BuyItem.TypeItem.AID, BuyItem.TypeObtaining.GOLD, "150");
        Click(aid);
        Assert.Equal((350, 1, "You got a medical aid"), (AchievementsManager.CurrentGold, _inventory.AidKit, Notification()));
        // A successful purchase shows the check mark, hides the center and disables the button.
        Assert.True(aid.check.activeSelf && !aid.center.activeSelf && !aid.GetComponent<Button>().interactable);

        BuyItem drink = ShopButton(BuyItem.TypeItem.ENERGETIC, BuyItem.TypeObtaining.GOLD, "350");
        Click(drink);
        Assert.Equal((0, 1, "You got an energy drink"), (AchievementsManager.CurrentGold, _inventory.EnergyDrink, Notification()));
        BuyItem more = ShopButton(BuyItem.TypeItem.AID, BuyItem.TypeObtaining.GOLD, "1");
        Click(more);
        Assert.Equal((0, 1, "Not enough money"), (AchievementsManager.CurrentGold, _inventory.AidKit, Notification()));
        Assert.True(more.GetComponent<Button>().interactable && !more.check.activeSelf);

        CloseMagazeBtn close = new GameObject("Close").AddComponent<CloseMagazeBtn>();
        close.magaz = new GameObject("Shop").transform;
        // The close button deactivates whatever transform is assigned to magaz.
        close.ClickBtn();
        Assert.False(close.magaz.gameObject.activeSelf);

        // The next start: a new player has what was bought.
        Object.Destroy(_player);
        // One frame after Destroy lets the old player go before the new one loads its counts.
        PlayerLoop.Step(0.02f);
        CharInventory next = DemoScene.Player(Vector3.zero).GetComponent<CharInventory>();
        Assert.Equal((1, 1), (next.AidKit, next.EnergyDrink));
        AssertNoExceptions();
    }

    [Fact]
    public void RewardedVideosGrantNothingUnlessTheAdsStandInIsSetPaid()
    {
        Scene();
        BuyItem shop = ShopButton(BuyItem.TypeItem.AID, BuyItem.TypeObtaining.REWARDEDVIDEO, "0");
        // A rewarded-video purchase clicked before any AdsManager exists, and again once one
        // exists but is unpaid, gives nothing.
        Click(shop);
        new GameObject("AdsManager").AddComponent<AdsManager>();
        Image amount = new GameObject("Amount").AddComponent<Image>(), video = new GameObject("Video").AddComponent<Image>();
        // The private ad settings are written by name: the aid adds 2 per ad and the energy drink
        // adds 1.
        UseAid aid = Element<UseAid>(UIElement.aids).Set("_addOnAdsAmount", 2).Set("_amountImage", amount).Set("_adsImage", video);
        aid.EnableRewardVideo = true;
        UseEnergetic energy = Element<UseEnergetic>(UIElement.energy).Set("_addOnAdsAmount", 1).Set("_showAmount", 1)
            .Set("_showAdsType", ShowADSType.severalTimes);
        Click(shop);
        Click(aid);
        PlayerLoop.Step(0.02f);
        Assert.Equal(0, _inventory.AidKit);
        // While unpaid, the aid button shows its amount image and hides the video image; payment
        // swaps the two.
        Assert.True(amount.gameObject.activeSelf && !video.gameObject.activeSelf);
        try
        {
            // Paid is static, so the finally block resets it even if an assertion throws and later
            // tests start unpaid.
            AdsManager.Paid = true;
            PlayerLoop.Step(0.02f);
            Assert.True(video.gameObject.activeSelf && !amount.gameObject.activeSelf);
            Click(aid);
            // Energy without EnableRewardVideo gives nothing, so only the aid's 2 count; once
            // enabled, the dialog's Yes grants 1 drink and the shop grants 1 more aid, giving (3,
            // 1).
            Click(energy);
            Assert.Equal((2, 0), (_inventory.AidKit, _inventory.EnergyDrink));
            energy.EnableRewardVideo = true;
            Click(energy);
            Click(Object.FindObjectOfType<DialogWindowExpPoint>().transform.Find("Yes"));
            Click(shop);
            Assert.Equal((3, 1), (_inventory.AidKit, _inventory.EnergyDrink));
        }
        finally
        {
            AdsManager.Paid = false;
        }
        // After the paid grant the rewarded shop item is disabled and an analytics event is
        // logged.
        Assert.False(shop.GetComponent<Button>().interactable);
        Assert.Contains("ClickButton RV_QUEST_Get_Med_Aid", MediatorUnityAnalytics.Events);
        AssertNoExceptions();
    }

    [Fact]
    public void AmmoIsBoughtFromTheSavedBalanceThatIsShownAndSaved()
    {
        // A balance of 250 and 20 rounds are read from PlayerPrefs and shown within 0.04 s.
        PlayerPrefs.SetInt("balance", 250);
        PlayerPrefs.SetInt("patronsCount", 20);
        Text text = new GameObject("Balance", typeof(Text), typeof(Balance)).GetComponent<Text>();
        Text counter = new GameObject("Patrons", typeof(Text), typeof(PatronsText)).GetComponent<Text>();
        PlayerLoop.Step(0.04f);
        Assert.Equal(("250", "20"), (text.text, counter.text));
        BayPatrons bay = new GameObject("Bay").AddComponent<BayPatrons>();
        // One purchase costs 100 and adds 100 rounds: 250 becomes 150 and 20 becomes 120, both
        // shown and saved.
        bay.OnClick();
        PlayerLoop.Step(0.5f);
        Assert.Equal(("150", 150, "120", 120), (text.text, PlayerPrefs.GetInt("balance"), counter.text, PlayerPrefs.GetInt("patronsCount")));
        // At 50, below the price of 100, a click changes nothing.
        Balance.balance = 50;
        bay.OnClick();
        Assert.Equal((50, 120), (Balance.balance, PatronsText.patronsCount));
    }

    [Fact]
    public void MoneyTextFollowsGoldFromEventKeyAndPollWhilePaused()
    {
        Scene();
        Text text = new GameObject("Money").AddComponent<Text>();
        // The text is assigned while the object is inactive, so ShowMoney has it when it
        // activates.
        text.gameObject.SetActive(false);
        text.gameObject.AddComponent<ShowMoney>().Set("_moneyText", text).gameObject.SetActive(true);
        // AddGold updates the text at once; the M key adds another 5000 within a frame; with
        // timeScale 0 the text still picks up a direct PlayerPrefs change to 42 within 0.2 s.
        AchievementsManager.AddGold(5000);
        Assert.Equal("5000", text.text);
        Input.SetKey(KeyCode.M, true);
        PlayerLoop.Step(0.02f);
        Input.SetKey(KeyCode.M, false);
        Assert.Equal("10000", text.text);
        Time.timeScale = 0;
        PlayerPrefs.SetInt("gold", 42);
        PlayerLoop.Step(0.2f);
        Assert.Equal("42", text.text);
        AssertNoExceptions();
    }

    private static Transform ItemPanel(string key, ItemInventory.TypeAction action)
    {
        GameObject go = DemoScene.Root(key);
        // Name, description, force 0.25 and action are private fields written by name; the
        // controller's labels, icon and buttons are set the same way.
        ItemInventory item = go.AddComponent<ItemInventory>().Set("name", key).Set("description", key + "_description")
            .Set("forceAction", 0.25f).Set("currentTypeAction", action);
        go.AddComponent<ControllerItemInventory>().Set("currentItem", item)
            .Set("NameItem", DemoScene.Child(go, "Name").AddComponent<Text>())
            .Set("DescriptionItem", DemoScene.Child(go, "Description").AddComponent<Text>())
            .Set("CountItem", DemoScene.Child(go, "Count").AddComponent<Text>())
            .Set("SpriteItem", DemoScene.Child(go, "Icon").AddComponent<Image>())
            .Set("ActionButton", DemoScene.Child(go, "Use").AddComponent<Button>())
            .Set("GotoMarketButton", DemoScene.Child(go, "Market").AddComponent<Button>());
        go.SetActive(true);
        PlayerLoop.Step(0.02f);
        return go.transform;
    }

    private static string Label(Transform panel, string child) => panel.Find(child).GetComponent<Text>().text;

    [Fact]
    public void ItemPanelUsesItemsBelowNinetySixPercentAndOpensTheMarketWhenNoneLeft()
    {
        Scene();
        GameObject market = new GameObject("Market");
        market.SetActive(false);
        new GameObject("Menu").AddComponent<CharacterMenu>().Set("_marketPanel", market);
        // Consumable counts are static and are set before the panels are built, so the count
        // labels read them.
        HeroesConsumables.HealthSmall = 2;
        HeroesConsumables.EnergySmall = 1;
        // 50 damage leaves 50; one use at force 0.25 adds 25 of 100, reaching 75 after 0.12 s.
        _life.TakeDamage(50);
        Transform health = ItemPanel("life_extract", ItemInventory.TypeAction.Health);
        Assert.Equal(("Life extract", "Restores a part of your health", "2"), (Label(health, "Name"), Label(health, "Description"), Label(health, "Count")));
        Assert.True(health.Find("Use").gameObject.activeSelf && !health.Find("Market").gameObject.activeSelf);
        Click(health.Find("Use"));
        PlayerLoop.Step(0.12f);
        Assert.Equal((75f, "1"), (_life.CurrentHealth, Label(health, "Count")));
        // At 96 health the use is refused and the count stays at 1, so items work only below 96
        // percent.
        _life.CurrentHealth = 96;
        Click(health.Find("Use"));
        Assert.Equal(1, HeroesConsumables.HealthSmall);

        Transform energy = ItemPanel("energy_cocktail", ItemInventory.TypeAction.Energy);
        // Stamina 0.5 plus 0.25 gives 0.75 and uses the last drink; at a count of 0 the panel
        // shows Market instead of Use, and Market opens the market panel.
        _tpc.staminaParam = 0.5f;
        Click(energy.Find("Use"));
        PlayerLoop.Step(0.12f);
        // The comparer allows 0.01 on stamina and compares the count label exactly.
        Assert.Equal((0.75f, "0"), (_tpc.staminaParam, Label(energy, "Count")), (a, b) => Mathf.Abs(a.Item1 - b.Item1) < 0.01f && a.Item2 == b.Item2);
        Assert.True(energy.Find("Market").gameObject.activeSelf && !energy.Find("Use").gameObject.activeSelf);
        Click(energy.Find("Market"));
        Assert.True(market.activeSelf);
        AssertNoExceptions();
    }

    [Fact]
    public void CountersAndWeaponButtonFollowTheInventory()
    {
        Scene();
        GameObject hud = DemoScene.Root("Hud");
        string[] types = { "knife", "gun", "ammo_armor", "aid", "energetic" };
        foreach (string type in types)
        {
            // Each counter text is tagged with the inventory type it shows.
            DemoScene.Child(hud, type).AddComponent<Text>().gameObject.AddComponent<CurKnifeCount_Kostil>().type = type;
        }
        GameObject hide = DemoScene.Child(hud, "HideWeapon");
        hide.AddComponent<HideWeaponBtn>();
        TakeGunBtnImageSwitcher take = DemoScene.Child(hud, "TakeGun").AddComponent<Image>().gameObject.AddComponent<TakeGunBtnImageSwitcher>();
        hud.SetActive(true);
        // After 1.6 s the counters read knife 1, gun 12, armor 3, aid 2 and energy 1, and the
        // hide-weapon button is shown.
        MeeleeWeapon knife = DemoScene.Child(_player, "Knife").AddComponent<MeeleeWeapon>();
        RangedWeapon pistol = DemoScene.Child(_player, "Pistol").AddComponent<RangedWeapon>();
        (knife.id, pistol.id, pistol.WeaponAmmo) = (Weapon.WeaponID.knife, Weapon.WeaponID.pistol, 12);
        (_inventory.Armor, _inventory.AidKit, _inventory.EnergyDrink) = (3, 2, 1);
        PlayerLoop.Step(1.6f);
        Assert.Equal(new[] { "1", "12", "3", "2", "1" }, Array.ConvertAll(types, t => Label(hud.transform, t)));
        Assert.True(hide.activeSelf);
        // Reads the private _playerPersonal by reflection to confirm that the switcher has found a
        // player.
        Assert.NotNull(typeof(TakeGunBtnImageSwitcher).GetField("_playerPersonal", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(take));

        // DestroyImmediate removes the knife at once; with no knife and no pistol ammo the hide
        // button disappears, and 1 round brings it back within 0.8 s.
        Object.DestroyImmediate(knife.gameObject);
        pistol.WeaponAmmo = 0;
        PlayerLoop.Step(0.8f);
        Assert.Equal("0", Label(hud.transform, "knife"));
        Assert.False(hide.activeSelf);
        pistol.WeaponAmmo = 1;
        PlayerLoop.Step(0.8f);
        Assert.True(hide.activeSelf);
        AssertNoExceptions();
    }

    [Fact]
    public void CharacterPanelGlowsOnLevelUpAndWhilePointsAreUnspent()
    {
        Scene();
        Image image = new GameObject("CharPanel").AddComponent<Image>();
        // The panel starts transparent; reaching level 2 lights it and logs the level-up.
        image.color = new Color(1, 1, 1, 0);
        new GameObject("Backlight").AddComponent<BacklightCharacterPanel>().charPanel = image;
        AchievementsManager.CurrentLvl = 2;
        Assert.True(image.color.a > 0);
        Assert.Contains("LevelUp 2", MediatorUnityAnalytics.Events);
        // With an unspent point the alpha pulses; min starts tracking only once alpha has reached
        // 1, so the first fade-in is skipped, and the low point is 0.1.
        CharParameters_Kostil.inst.ExpirencePoints = 1;
        float min = 1, max = 0;
        for (int frame = 0; frame < 60; frame++)
        {
            PlayerLoop.Step(0.02f);
            max = Mathf.Max(max, image.color.a);
            min = max == 1 ? Mathf.Min(min, image.color.a) : min;
        }
        Assert.Equal(1f, max);
        Assert.Equal(0.1f, min, 2);
        // With no points left the glow drops to 0 within 0.2 s.
        CharParameters_Kostil.inst.ExpirencePoints = 0;
        PlayerLoop.Step(0.2f);
        Assert.Equal(0f, image.color.a);
        AssertNoExceptions();
    }

    [Fact]
    public void AllyHealsTheLowPlayerAfterItsCooldownOnTheAnimationEventAndItsEffectsGo()
    {
        Scene();
        GameObject ally = DemoScene.Root("Ally", new Vector3(-6, 0, 0));
        ally.AddComponent<GTAThirdPersonCharacter>();
        // One effect prefab serves as both the hand particles and the heal particles.
        ParticleSystem prefab = Resources.MakeAsset(new GameObject("Effect")).AddComponent<ParticleSystem>();
        AllyHealPlayer heal = ally.AddComponent<AllyHealPlayer>().Set("_particleInHand", prefab).Set("_healParticles", prefab);
        ally.SetActive(true);
        Animator animator = ally.GetComponent<Animator>();
        // 49 damage leaves 51; after 2.5 s one more brings it to 50, which alone does not start
        // healing; stunning the player does, setting Heal within 0.2 s.
        _life.TakeDamage(49);
        PlayerLoop.Step(2.5f);
        _life.TakeDamage(1);
        PlayerLoop.Step(0.5f);
        Assert.False(animator.GetBool("Heal"));
        _tpc.SetStun(true, 5, 0);
        PlayerLoop.Step(0.2f);
        Assert.True(animator.GetBool("Heal"));

        // Calling Heal directly, as the animation event would, adds 10 (50 to 60), clears the stun
        // and spawns effects that are gone 5.02 s later.
        heal.Heal();
        Assert.Equal(60f, _life.CurrentHealth);
        Assert.False(_tpc.TPCState is StunState);
        Assert.NotNull(GameObject.Find("Effect(Clone)"));
        PlayerLoop.Step(5.02f);
        Assert.Null(GameObject.Find("Effect(Clone)"));
        AssertNoExceptions();
    }
}
