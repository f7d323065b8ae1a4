/*
 * Tests that drive the village screens through their own handlers after booting the game with
 * TestGame. Each test calls BootToMenu. Saved state goes into the prepare callback, which writes
 * SecuredStorage keys between the two boots, so the second boot loads it like a real profile. The
 * tests then click as the player would and check HUD or screen labels, Game state and the saved
 * JSON strings. Every test ends by asserting that Engine.Exceptions is empty, so an error the game
 * logs but swallows still fails the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using SmartLocalization;
using Soomla.Store;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The village (issue 5): currencies, energy, timers, Herbalist, Lightweaver, Clan Hall, Fenrenex and equip.</summary>
public class VillageTests
{
    /// <summary>
    /// Missions to close for tests that need a profile further along the story and tutorial, such
    /// as the dissolve and Fenrenex tests. The array is passed straight to the params argument of
    /// BootToMenu.
    /// </summary>
    private static readonly string[] Veteran = { "BS_Story01", "Tutorial.3", "TutOpenLightweaver", "BS_Story03", "01-02-BerylCave.BerylCave01" };

    /// <summary>
    /// Reads a label's text under a child path. Transform.Find returns null on a wrong path, so a
    /// renamed widget fails with a null reference rather than a mismatched value.
    /// </summary>
    private static string Text(Component view, string path) { return view.transform.Find(path).GetComponent<UILabel>().text; }
    /// <summary>
    /// Uses activeInHierarchy, so a widget counts as hidden when any of its parents is inactive,
    /// not only when it is turned off itself.
    /// </summary>
    private static bool Shown(Component view, string path) { return view.transform.Find(path).gameObject.activeInHierarchy; }
    /// <summary>
    /// Compares with the game's current localisation, so the expected text follows whatever
    /// language the boot chose.
    /// </summary>
    private static string Loc(string key) { return LanguageManager.Instance.GetTextValue(key); }
    /// <summary>
    /// Builds the minimal rank JSON that the buildings read from their Save_*Rank keys; for
    /// example, Rank(1) gives {"Rank":1}.
    /// </summary>
    private static string Rank(int rank) { return "{\"Rank\":" + rank + "}"; }

    /// <summary>
    /// Presses a button the way the UI does: the handlers take no arguments and read
    /// UIButton.current to learn which widget was pressed.
    /// </summary>
    private static void Click(Component view, string path, Action handler)
    {
        // UIButton.current is left set after the call. A later handler run without Click still
        // sees this button.
        UIButton.current = view.transform.Find(path).GetComponent<UIButton>();
        handler();
    }

    /// <summary>The saved record of a building, as RankedWorker keeps it.</summary>
    private class Building { public int Rank; public bool IsBuilding; public DateTime Start, End; }

    /// <summary>
    /// Saves the spells right after unlocking so the clan survives the second boot in BootToMenu.
    /// </summary>
    private static void UnlockGreen()
    {
        Game.Spells.UnlockClan(E_FireFlyClan.Green);
        Game.Spells.Save();
    }

    /// <summary>
    /// Waits for both the screen and the fader, because the fader still covers the screen for a
    /// while after the equip screen appears.
    /// </summary>
    private static Screen_Equip OpenEquip()
    {
        Object.FindObjectOfType<HUD>().OnEquipButtonClicked();
        TestGame.RunUntil(() => Object.FindObjectOfType<Screen_Equip>() != null && TestGame.MenuFaded());
        return Object.FindObjectOfType<Screen_Equip>();
    }

    [Fact]
    public void CurrenciesShowOnTheHud()
    {
        // From the asserts below, a fresh profile starts with 500 light and 20 sunstones: 500 +
        // 250 = 750 and 20 - 5 = 15.
        TestGame.BootToMenu("BS_Story01");
        Game.User.GiveLight(250);
        Game.User.TakeSunStones(5);
        TestGame.Run(0.1f);
        Assert.Equal("750", Text(Object.FindObjectOfType<HUD>(), "LightLabel"));
        Assert.Equal("15", Text(Object.FindObjectOfType<HUD>(), "SunstoneLabel"));
        // The sunstone balance is also checked in the store inventory, so taking sunstones must
        // update both places.
        Assert.Equal(15, StoreInventory.GetItemBalance("currency_sunstone"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EnergyRefillsForTheTimeAwayAndIsSaved()
    {
        // Energy 5 with a refill time 650 s in the past simulates a player who left the game for
        // about eleven minutes.
        TestGame.BootToMenu(() =>
        {
            SecuredStorage.SetInt("Save_EnergyCount", 5);
            SecuredStorage.SetString("Save_EnergyRefill", DateTime.UtcNow.AddSeconds(-650).ToString());
        }, "BS_Story01");
        TestGame.Run(1f);
        // One point per 300 s gone: the refill was due 650 s ago, so three points.
        Assert.Equal(8, Game.User.Energy);
        Assert.Equal(8, SecuredStorage.GetInt("Save_EnergyCount"));
        HUD hud = Object.FindObjectOfType<HUD>();
        Assert.Equal("8/10", Text(hud, "EnergyLabel"));
        Assert.True(Shown(hud, "EnergyLabel/EnergyRefillLabel"));

        // Spending from full energy starts a new wait.
        Game.User.Energy = 10;
        // Setting 10 first makes the energy full. The drop to 9 then counts as spending from full
        // and writes a new refill time about 300 s ahead; the check allows 10 s of slack.
        Game.User.Energy = 9;
        Assert.True(DateTime.Parse(SecuredStorage.GetString("Save_EnergyRefill")) > DateTime.UtcNow.AddSeconds(290));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TimersFinishBuildingAndWorkDoneWhileTheGameWasClosed()
    {
        // Start and End are both five minutes back, so the building and the brew are already due
        // when the second boot loads them.
        DateTime past = DateTime.UtcNow.AddMinutes(-5);
        TestGame.BootToMenu(() =>
        {
            // IsBuilding with the default Rank 0 marks a building still under construction.
            // Finishing on load should raise it to rank 1 and clear IsBuilding.
            SecuredStorage.SetString("Save_LightweaverRank", JsonMapper.ToJson(new Building { IsBuilding = true, Start = past, End = past }));
            var task = new Worker.WorkTask { Category = Item.Category.Elixir, Item = "HealthElixir", WorkType = Worker.Work.Craft, StartTime = past, CompleteTime = past };
            SecuredStorage.SetString("Save_HerbalistWork", JsonMapper.ToJson(new List<Worker.WorkTask> { task }));
        }, "BS_Story01");
        TestGame.Run(1f);
        Assert.Equal(1, Game.Lightweaver.Rank);
        Assert.Contains("\"Rank\":1,\"IsBuilding\":false", SecuredStorage.GetString("Save_LightweaverRank"));
        // The finished brew leaves the saved queue ("[]") and lands in the inventory with Cnt 1.
        Assert.Equal("[]", SecuredStorage.GetString("Save_HerbalistWork"));
        Assert.Contains("{\"ID\":\"HealthElixir\",\"Cnt\":1,", SecuredStorage.GetString("Save_Inventory"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HerbalistBrewsAnElixir()
    {
        // Closing BS_Story03 as well makes the Herbalist usable, with both the Health and Mana
        // elixirs listed.
        TestGame.BootToMenu("BS_Story01", "BS_Story03");
        Screen_Herbalist herb = TestGame.Open<Screen_Herbalist>("Herbalist");
        Assert.NotNull(herb.transform.Find("Elixirs/ManaElixir"));
        Click(herb, "Elixirs/HealthElixir", herb.OnElixirClicked);
        // The price label takes the form "amount $L" for light and "amount $S" for sunstones.
        Assert.Equal("50 $L", Text(herb, "CraftDetails/Price"));
        // Short of the sunstone price: shown in red, the cook button off.
        Game.User.SetSunStones(1);
        // The Mana elixir is picked with 1 sunstone; the red price and the disabled cook button
        // show the shortfall. HealthElixir is picked again before cooking, so the brew costs
        // light.
        Click(herb, "Elixirs/ManaElixir", herb.OnElixirClicked);
        Assert.Equal(Color.red, herb.transform.Find("CraftDetails/Price").GetComponent<UILabel>().color);
        Assert.False(herb.transform.Find("CookButton").GetComponent<UIButton>().isEnabled);
        Click(herb, "Elixirs/HealthElixir", herb.OnElixirClicked);

        Click(herb, "CookButton", herb.OnCookButtonClicked);
        TestGame.Run(0.5f);
        // 500 - 50 = 450 light once the brew starts.
        Assert.Equal(450, Game.User.Light);
        Assert.Contains("\"Item\":\"HealthElixir\"", SecuredStorage.GetString("Save_HerbalistWork"));
        Assert.True(Shown(herb, "Shelf/Work1") && Shown(herb, "Shelf/Time1"));
        Assert.Equal("HealthElixir", herb.transform.Find("Shelf/Work1").GetComponent<UI2DSprite>().sprite2D.name);
        // Rank 1 has one place on the shelf.
        Assert.False(herb.transform.Find("CookButton").GetComponent<UIButton>().isEnabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HerbalistUpgradesAnElixir()
    {
        TestGame.BootToMenu("BS_Story01", "BS_Story03");
        Screen_Herbalist herb = TestGame.Open<Screen_Herbalist>("Herbalist");
        Click(herb, "Elixirs/HealthElixir", herb.OnElixirClicked);
        Assert.Equal("200 $L", Text(herb, "UpgradeGroup/Price"));
        // The level label shows the level the upgrade leads to, 2, not the current one.
        Assert.Equal(string.Format(Loc("Menu.Item.Level"), 2), Text(herb, "UpgradeGroup/Level"));

        Click(herb, "UpgradeGroup/UpgradeButton", herb.OnUpgradeButtonClicked);
        // The upgrade costs 200 light: 500 - 200 = 300.
        Assert.Equal(300, Game.User.Light);
        Assert.True(Shown(herb, "Shelf/Arrow1"));
        herb.OnWork1Clicked();
        // Selecting the shelf slot and speeding it up finishes the upgrade at once. The saved item
        // then has Rnk 1 and Cnt 0, because upgrading does not add an elixir.
        herb.OnSpeedUpButtonClicked();
        Assert.Contains("{\"ID\":\"HealthElixir\",\"Cnt\":0,\"Rnk\":1}", SecuredStorage.GetString("Save_Inventory"));
        // At its top rank the elixir offers no upgrade.
        Click(herb, "Elixirs/HealthElixir", herb.OnElixirClicked);
        Assert.False(Shown(herb, "UpgradeGroup") || Shown(herb, "UpgradeGroup/UpgradeButton"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CancelRefundsHalfAndSpeedUpWhenShortOffersSunstonePacks()
    {
        TestGame.BootToMenu("BS_Story01", "BS_Story03");
        Screen_Herbalist herb = TestGame.Open<Screen_Herbalist>("Herbalist");
        Click(herb, "Elixirs/HealthElixir", herb.OnElixirClicked);
        // Called without Click, so the handler still uses the HealthElixir button set by the line
        // above.
        herb.OnCookButtonClicked();
        Click(herb, "Shelf/Work1", herb.OnWork1Clicked);
        herb.OnCancelButtonClicked();
        // Cooking costs 50 and cancelling refunds half, 25: 500 - 50 + 25 = 475.
        Assert.Equal(475, Game.User.Light);
        Assert.Equal("[]", SecuredStorage.GetString("Save_HerbalistWork"));

        Click(herb, "Elixirs/HealthElixir", herb.OnElixirClicked);
        herb.OnCookButtonClicked();
        // With no sunstones the speed-up can't be paid, which leads the speed-up button to the
        // purchase popup.
        Game.User.SetSunStones(0);
        Click(herb, "Shelf/Work1", herb.OnWork1Clicked);
        Assert.True(Shown(herb, "SpeedUpButton"));
        // A one-minute brew costs 7 sunstones to speed up, matching GetSpeedUpCost(60) checked at
        // the end of this class.
        Assert.Equal("7 $S", Text(herb, "CraftDetails/Price"));

        // Short: the sunstone packs are offered; a paid one closes the popup and the speed-up goes on.
        herb.OnSpeedUpButtonClicked();
        Popup_BuySunstones popup = Object.FindObjectOfType<Popup_BuySunstones>();
        Assert.Equal(string.Format(Loc("Menu.NoSunstones"), 7), Text(popup, "Text"));
        Assert.Equal("160 $S  $3.99", Text(popup, "Packs/Sunstone160"));
        // Makes the store purchase succeed, so OnPackClicked credits the pack instead of failing.
        SoomlaStore.MarketPays = true;
        Click(popup, "Packs/Sunstone160", popup.OnPackClicked);
        Assert.False(popup.gameObject.activeSelf);
        // The pack brings 160 sunstones; the resumed speed-up takes 7: 0 + 160 - 7 = 153.
        Assert.Equal(153, Game.User.SunStones);
        Assert.Equal(1, Game.User.Inventory.GetItem("HealthElixir", Item.Category.Elixir).Count);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CancellingAQueuedBrewMovesTheLaterOneUpByItsOwnTimeAndAnEmptiedSaveFinishesNothing()
    {
        DateTime now = DateTime.UtcNow;
        // Brew i runs from now + 60·i s to now + 60·i + 60 s, so the three brews cover 0–60,
        // 60–120 and 120–180 s.
        Func<int, Worker.WorkTask> brew = i => new Worker.WorkTask { Category = Item.Category.Elixir, Item = "HealthElixir", WorkType = Worker.Work.Craft, StartTime = now.AddSeconds(60 * i), CompleteTime = now.AddSeconds(60 * i + 60) };
        // Three brews of a minute each in the queue, as a Herbalist with three shelf places keeps them.
        TestGame.BootToMenu(() => SecuredStorage.SetString("Save_HerbalistWork", JsonMapper.ToJson(new List<Worker.WorkTask> { brew(0), brew(1), brew(2) })), "BS_Story01", "BS_Story03");
        Screen_Herbalist herb = TestGame.Open<Screen_Herbalist>("Herbalist");
        // The second shelf slot (index 1) is cancelled, and the third brew shifts into index 1.
        Click(herb, "Shelf/Work2", herb.OnWork2Clicked);
        herb.OnCancelButtonClicked();
        // The third now starts when the first ends and takes its own minute.
        Assert.Equal(Game.Herbalist[0].CompleteTime, Game.Herbalist[1].StartTime);
        // The shifted brew now ends at about 120 s instead of 180 s, one minute after the first.
        // The last argument is the number of decimal places compared.
        Assert.Equal(60, (Game.Herbalist[1].CompleteTime - Game.Herbalist[0].CompleteTime).TotalSeconds, 1);

        // The saved queue found empty (its work done elsewhere): a due brew and a speed-up finish nothing.
        SecuredStorage.SetString("Save_HerbalistWork", "[]");
        // Making the first brew due while its saved queue is empty tests that completion checks
        // the save before granting anything.
        Game.Herbalist[0].CompleteTime = DateTime.UtcNow;
        TestGame.Run(1f);
        Assert.False(Game.Herbalist.IsWorking);
        Click(herb, "Elixirs/HealthElixir", herb.OnElixirClicked);
        herb.OnCookButtonClicked();
        // The save is emptied again after cooking, so the speed-up finds no saved task to finish.
        SecuredStorage.SetString("Save_HerbalistWork", "[]");
        Click(herb, "Shelf/Work1", herb.OnWork1Clicked);
        herb.OnSpeedUpButtonClicked();
        // The sunstones stay at the starting 20 and no elixir is granted, so neither the due brew
        // nor the speed-up paid or delivered anything.
        Assert.Equal(20, Game.User.SunStones);
        Assert.Equal(0, Game.User.Inventory.GetItem("HealthElixir", Item.Category.Elixir).Count);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LightweaverUpgradesGear()
    {
        // Starts the Lightweaver at rank 1, so the screen opens without a construction step.
        TestGame.BootToMenu(() => SecuredStorage.SetString("Save_LightweaverRank", Rank(1)), "BS_Story01");
        Screen_Lightweaver lw = TestGame.Open<Screen_Lightweaver>("LightWeaver");
        Assert.Equal("STELLISIA", Text(lw, "Description/Name"));
        Assert.Equal("100 $L", Text(lw, "UpgradeSign/Price"));

        Click(lw, "UpgradeButton", lw.OnUpgradeButtonClicked);
        // The Stellisia upgrade costs 100 light: 500 - 100 = 400.
        Assert.Equal(400, Game.User.Light);
        Assert.Contains("\"Item\":\"Stellisia\"", SecuredStorage.GetString("Save_LightweaverWork"));
        Assert.True(Shown(lw, "ReadyIn0") && Shown(lw, "SpeedUpSign"));
        Assert.False(Shown(lw, "UpgradeButton"));
        lw.OnSpeedUpButtonClicked();
        // Speeding up a one-minute job costs 7 sunstones: 20 - 7 = 13.
        Assert.Equal(13, Game.User.SunStones);
        Assert.Contains("{\"ID\":\"Stellisia\",\"Cnt\":1,\"Rnk\":1}", SecuredStorage.GetString("Save_Inventory"));

        // Good gear needs a Lightweaver above rank 1.
        Click(lw, "UpgradeButton", lw.OnUpgradeButtonClicked);
        Assert.Equal(Loc("Worker.Lightweaver.RankTooLow"), Text(Object.FindObjectOfType<Popup_OK>(), "Text"));
        Assert.Equal(400, Game.User.Light);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LightweaverDissolvesGearThatIsNotWorn()
    {
        TestGame.BootToMenu(() =>
        {
            // The Lightweaver and the Sage both start at rank 1, so the Lightweaver and Fenrenex
            // screens are reachable.
            SecuredStorage.SetString("Save_LightweaverRank", Rank(1));
            SecuredStorage.SetString("Save_SageRank", Rank(1));
        }, Veteran);
        Screen_Lightweaver lw = TestGame.Open<Screen_Lightweaver>("LightWeaver");
        Click(lw, "Items/NoviceRobe", lw.OnItemClicked);
        // NoviceRobe offers no dissolve button, while Stellisia does.
        Assert.False(Shown(lw, "DissolveButton"));
        Click(lw, "Items/Stellisia", lw.OnItemClicked);
        Assert.True(Shown(lw, "DissolveButton"));

        lw.OnDissolveButtonClicked();
        Popup_Confirm confirm = Object.FindObjectOfType<Popup_Confirm>();
        // The confirm text is the localised prompt followed by the refund, " 50$L".
        Assert.Equal(Loc("Menu.DissolveConfirm") + " 50$L", Text(confirm, "Text"));
        confirm.OK();
        TestGame.Run(0.1f);
        // Dissolving refunds 50 light: 500 + 50 = 550. The item also leaves the save and the item
        // list.
        Assert.Equal(550, Game.User.Light);
        Assert.DoesNotContain("Stellisia", SecuredStorage.GetString("Save_Inventory"));
        Assert.Null(lw.transform.Find("Items/Stellisia"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ClanHallUpgradesASpell()
    {
        // Three parts found make the Tree of Life available. The Green clan is unlocked and saved
        // before the second boot.
        TestGame.BootToMenu(() => { Game.Spells.GetSpell(E_FireFlyClan.Green, "TreeOfLife").PartsFound = 3; UnlockGreen(); }, "BS_Story01", "BS_Story03");
        Screen_ClanHall hall = TestGame.Open<Screen_ClanHall>("ClanHall");
        // Blue is not unlocked in this profile, so its tab is hidden.
        Assert.False(Shown(hall, "Clans/Blue"));
        Assert.Equal(Loc("Spell.Green.0.Name"), Text(hall, "Description/Name"));
        Assert.Equal("100 $L", Text(hall, "UpgradeGroup/Labels/Price"));

        Click(hall, "UpgradeGroup/UpgradeButton", hall.OnUpgradeClicked);
        Assert.Equal(400, Game.User.Light);
        // The first task upgrades the Shield, which is the Green clan's first spell, whose name
        // the description shows.
        Assert.Contains("\"Spell\":\"Shield\"", SecuredStorage.GetString("Save_ClanHallWork"));
        Assert.True(Shown(hall, "UpgradeGroup/SpeedUpButton") && Shown(hall, "ReadyIn0"));
        // A second task queued after it moves up by the time the speed-up saved.
        Click(hall, "Spell2", hall.OnSpell2Clicked);
        // A second upgrade, on Spell2, is queued behind the Shield task.
        Click(hall, "UpgradeGroup/UpgradeButton", hall.OnUpgradeClicked);
        Click(hall, "Spell1", hall.OnSpell1Clicked);
        // Reselecting Spell1 first makes the speed-up apply to the Shield task.
        hall.OnSpeedUpButtonClicked();
        // About 60 s remain afterwards: the queued task started when the Shield finished, so it
        // moves up to start now and keeps its own minute.
        Assert.InRange((Game.ClanHall.WorkCompleteTime - DateTime.UtcNow).TotalSeconds, 58, 61);
        Assert.Equal(13, Game.User.SunStones);
        // The finished upgrade raises the Shield to rank 1 and sets PartsFound back to 0.
        Assert.Contains("\"Shield\":{\"PartsFound\":0,\"Rank\":1", SecuredStorage.GetString("Save_Spells"));
        Assert.Equal(string.Format(Loc("Menu.Item.Level"), 1), Text(hall, "UpgradeGroup/Labels/Level"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ChoosingASpellBeyondTheLimitDropsTheOldest()
    {
        // With parts for the Tree of Life and the Sun Ray, the Green clan has three spells to
        // choose from.
        TestGame.BootToMenu(() => { Game.Spells.GetSpell(E_FireFlyClan.Green, "TreeOfLife").PartsFound = 3; Game.Spells.GetSpell(E_FireFlyClan.Green, "SunRay").PartsFound = 4; UnlockGreen(); }, "BS_Story01", "BS_Story03");
        Screen_ClanHall hall = TestGame.Open<Screen_ClanHall>("ClanHall");
        // The Shield and the Tree of Life are chosen when the spells load.
        Assert.False(Shown(hall, "SelectForFlightButton"));
        // The third spell is chosen while two are already chosen, so the first (the Shield) is
        // dropped. The list reads false, true, true.
        Click(hall, "Spell3", hall.OnSpell3Clicked);
        Click(hall, "SelectForFlightButton", hall.SelectSpellForFlight);
        Assert.Equal(new[] { false, true, true }, Game.Spells.GetSpells(E_FireFlyClan.Green).Select(s => s.IsSelectedForFlight));
        Assert.False(Shown(hall, "SelectForFlightButton"));

        // The choice, saved when an upgrade completes, is what a restart chooses.
        Click(hall, "UpgradeGroup/UpgradeButton", hall.OnUpgradeClicked);
        hall.OnSpeedUpButtonClicked();
        // Reboots on the same folders to check that the choice was saved.
        TestGame.Boot(TestGame.Save, TestGame.Cloud);
        // Only the star meadow is awaited, not the fade, because the spells are loaded by then.
        TestGame.RunUntil(() => Object.FindObjectOfType<Screen_StarMeadow>() != null);
        Assert.Equal(new[] { false, true, true }, Game.Spells.GetSpells(E_FireFlyClan.Green).Select(s => s.IsSelectedForFlight));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FenrenexMessagesRewardOnceTheirConditionIsMet()
    {
        TestGame.BootToMenu(() => SecuredStorage.SetString("Save_SageRank", Rank(1)), Veteran);
        Screen_Fenrenex fen = TestGame.Open<Screen_Fenrenex>("Fenrenex");
        // Finds the first star button whose child named after the message type is active; returns
        // null when no star shows that type.
        Func<string, UIButton> star = type => fen.GetComponentsInChildren<UIButton>().FirstOrDefault(b => b.transform.Find(type) != null && b.transform.Find(type).gameObject.activeSelf);
        Assert.NotNull(star("Simple"));
        Assert.NotNull(star("Holiday"));
        Assert.NotNull(star("Action"));
        UIButton gift = star("Reward");

        UIButton.current = gift;
        // Opening the unread gift clears its unread notification and shows its caption in upper
        // case.
        fen.OnStarClicked();
        Assert.Equal(Loc("Message.FirstGift.Caption").ToUpper(), Text(fen, "MessageWindow/CaptionLabel"));
        Assert.False(gift.transform.Find("UnreadNotif").gameObject.activeSelf);
        fen.OnMessageClosed();
        // The condition is not met yet, so closing gives nothing and the light stays at 500.
        Assert.Equal(500, Game.User.Light);

        // Read before its condition is met, it keeps its star after a restart.
        TestGame.Boot(TestGame.Save, TestGame.Cloud);
        TestGame.RunUntil(TestGame.MenuShown);
        fen = TestGame.Open<Screen_Fenrenex>("Fenrenex");
        gift = star("Reward");
        Assert.NotNull(gift);

        // Once the second story mission is closed the gift is given, once.
        Game.Missions.SetSavedMissionState("BS_Story02", MissionManager.MissionState.Closed);
        UIButton.current = gift;
        fen.OnStarClicked();
        fen.OnMessageClosed();
        // Closing twice is on purpose: the reward must be given once.
        fen.OnMessageClosed();
        // The reward is 200 light (500 to 700), 5 sunstones (20 to 25) and the SunAmulet.
        Assert.Equal(700, Game.User.Light);
        Assert.Equal(25, Game.User.SunStones);
        Assert.NotNull(Game.User.Inventory.GetItem("SunAmulet", Item.Category.Amulet));
        // IsRead and IsRecieved are both saved, so a later boot won't offer the gift again.
        Assert.Contains("{\"ID\":\"FirstGift\",\"IsRead\":true,\"IsRecieved\":true}", SecuredStorage.GetString("Save_Messages"));
        Assert.False(gift.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AStarLetGoByADoneMessageShowsAMessageThatWaited()
    {
        TestGame.BootToMenu(() => SecuredStorage.SetString("Save_SageRank", Rank(1)), Veteran);
        // Five messages to show under four stars.
        Game.Messages.Messages = Game.Messages.Messages.Append(new FenrenexMesssage { ID = "Spring", Type = FenrenexMesssage.MessageType.Holiday, DisplayConditions = new Condition(), CompleteConditions = new Condition(), Reward = new Reward() }).ToArray();
        Screen_Fenrenex fen = TestGame.Open<Screen_Fenrenex>("Fenrenex");
        // Like the finder in the previous test, but it returns every matching star, so they can be
        // counted.
        Func<string, UIButton[]> stars = type => fen.GetComponentsInChildren<UIButton>().Where(b => b.transform.Find(type) != null && b.transform.Find(type).gameObject.activeSelf).ToArray();
        Assert.Single(stars("Holiday"));

        // The welcome is read and done; its star goes back to the sky for the message that waited.
        UIButton.current = stars("Simple")[0];
        fen.OnStarClicked();
        fen.OnMessageClosed();
        Assert.Empty(stars("Simple"));
        // The screen is left and opened again twice before the star freed by the welcome shows the
        // waiting Spring message.
        for (int visit = 0; visit < 2; visit++)
        {
            fen.OnBackButtonClicked();
            TestGame.RunUntil(TestGame.MenuShown);
            fen = TestGame.Open<Screen_Fenrenex>("Fenrenex");
        }
        Assert.Equal(2, stars("Holiday").Length);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ASavedItemTheGameNoLongerHasIsSkippedAndARemovedElixirIsShown()
    {
        // The save holds an upgraded Stellisia, OldRelic and two Health elixirs. OldRelic must be
        // skipped without an error, while the other two still load.
        TestGame.BootToMenu(() => SecuredStorage.SetString("Save_Inventory", "[{\"ID\":\"Stellisia\",\"Cnt\":1,\"Rnk\":1},{\"ID\":\"OldRelic\",\"Cnt\":1,\"Rnk\":0},{\"ID\":\"HealthElixir\",\"Cnt\":2,\"Rnk\":0}]"), "BS_Story01");
        Assert.Equal(1, Game.User.Inventory.GetItem("Stellisia", Item.Category.Weapon).Rank);

        // A direct call: nothing in the game removes an elixir yet.
        int changes = 0;
        // Counts change events, so the single removal below must raise InventoryChanged once.
        Game.User.Inventory.InventoryChanged += () => changes++;
        Item used = Game.Items.Find("HealthElixir");
        // The Count on the passed item is the amount to remove: 2 - 1 leaves one elixir.
        used.Count = 1;
        Game.User.Inventory.RemoveItem(used);
        TestGame.Run(0.1f);
        Assert.Equal(1, changes);
        Assert.Equal(1, Game.User.Inventory.GetItem("HealthElixir", Item.Category.Elixir).Count);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EquipStellisiaOnTheEquipScreen()
    {
        TestGame.BootToMenu("BS_Story01");
        Screen_Equip equip = OpenEquip();
        // Checks that switching categories replaces the item list: the Cape list includes
        // TravelerHood before Weapon is chosen.
        Click(equip, "Categories/Cape", equip.OnCategoryClicked);
        Assert.NotNull(equip.transform.Find("Items/TravelerHood"));
        Click(equip, "Categories/Weapon", equip.OnCategoryClicked);
        Assert.True(Shown(equip, "TutorialArrow1"));

        Click(equip, "Items/Stellisia", equip.OnItemClicked);
        Assert.Equal("STELLISIA", Text(equip, "RightSideEquip/Name"));
        Assert.Equal(Loc("Stat.Damage.All"), Text(equip, "RightSideEquip/Details/Stat1/Name"));
        // Stellisia lists its damage bonus first, with the value 2.
        Assert.Equal("2", Text(equip, "RightSideEquip/Details/Stat1/Value"));
        Assert.True(Shown(equip, "TutorialArrow2") && Shown(equip, "RightSideEquip/EquipButton"));

        Click(equip, "RightSideEquip/EquipButton", equip.OnEquipClicked);
        Assert.Equal("Stellisia", SecuredStorage.GetString("Save_EquipWeapon"));
        Assert.Equal("Stellisia", equip.transform.Find("Lucia/Weapon").GetComponent<UI2DSprite>().sprite2D.name);
        // Equipping the weapon moves the tutorial on to the next mission step and hides its second
        // arrow.
        Assert.Equal(Tutorial.State.PlayMission02, Tutorial.CurrentState);
        Assert.False(Shown(equip, "TutorialArrow2"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StatsListTheBaseHealthAndTheWornBonuses()
    {
        TestGame.BootToMenu("BS_Story01");
        Screen_Equip equip = OpenEquip();
        Click(equip, "ShowStatsButton", equip.OnShowStatsButtonClicked);
        Transform[] rows = equip.transform.Find("RightSideStats/Stats").Cast<Transform>().ToArray();
        // The row names are the localisation keys of the stats; their labels show the localised
        // text in upper case.
        Assert.Equal(new[] { "Stat.Base.HP", "Stat.Base.ExtraHP", "Stat.Base.HPRegen" }, rows.Select(r => r.name));
        // 0.5f.ToString() follows the current culture's decimal separator, just as the label does.
        Assert.Equal(new[] { "100", "15", (0.5f).ToString() }, rows.Select(r => r.Find("Value").GetComponent<UILabel>().text));
        Assert.Equal(Loc("Stat.Base.HP").ToUpper(), rows[0].Find("Name").GetComponent<UILabel>().text);
        Assert.True(Shown(equip, "ShowEquipButton"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WorkSlotsFollowTheRank()
    {
        // A saved rank past the top is held at the top (Herbalist: 2).
        TestGame.BootToMenu(() =>
        {
            // Rank 9 lies past the Herbalist's top, so it is clamped to 2 on load.
            SecuredStorage.SetString("Save_HerbalistRank", Rank(9));
            SecuredStorage.SetString("Save_LightweaverRank", Rank(1));
        }, "BS_Story01");
        Assert.Equal(2, Game.Herbalist.Rank);
        Func<string, Item> elixir = id => Game.User.Inventory.GetItem(id, Item.Category.Elixir);
        // Two places at rank 2; a brewed elixir waiting on the shelf takes one.
        elixir("ManaElixir").Count = 1;
        // The first brew fills one of the two places; the Mana elixir waiting on the shelf fills
        // the other, so the second brew is refused.
        Assert.True(Game.Herbalist.StartWork(Worker.Work.Craft, elixir("HealthElixir")));
        Assert.False(Game.Herbalist.StartWork(Worker.Work.Craft, elixir("ManaElixir")));

        // The Lightweaver has one slot at any rank; the Clan Hall has rank + 1.
        List<Item> gear = Game.User.Inventory.GetItems();
        // The first inventory item takes the Lightweaver's only slot, so a second upgrade is
        // refused.
        Assert.True(Game.Lightweaver.StartWork(Worker.Work.Upgrade, gear[0]));
        Assert.False(Game.Lightweaver.StartWork(Worker.Work.Upgrade, gear[1]));
        Game.ClanHall.StartWork(E_FireFlyClan.Green, Game.Spells.GetSpell(E_FireFlyClan.Green, "Shield"));
        Assert.True(Game.ClanHall.HasFreeSlot());
        // The second clan task fills the last free slot.
        Game.ClanHall.StartWork(E_FireFlyClan.Blue, Game.Spells.GetSpell(E_FireFlyClan.Blue, "FrostWind"));
        Assert.False(Game.ClanHall.HasFreeSlot());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SpeedUpPriceAndMessageConditions()
    {
        TestGame.BootToMenu("BS_Story01");
        // Speed-up price: seconds ^ (1 / CompleteRatio), rounded down.
        Assert.Equal(new[] { 0, 7, 20 }, new[] { 0f, 60f, 400f }.Select(Game.User.GetSpeedUpCost));

        // An empty condition counts as met.
        Assert.True(new Condition().IsMet());
        // Met when the unlock mission is closed and the lock mission is still open; here only
        // BS_Story01 is closed.
        Assert.True(new Condition { UnlockMission = "BS_Story01", LockMission = "BS_Story02" }.IsMet());
        Assert.False(new Condition { UnlockMission = "BS_Story02" }.IsMet());
        Assert.False(new Condition { LockMission = "BS_Story01" }.IsMet());
        // A date in the future as the unlock date is not met yet, and a lock date in the past has
        // already expired.
        Assert.False(new Condition { UnlockDate = DateTime.UtcNow.AddDays(1).ToString("yyyy-MM-dd") }.IsMet());
        Assert.False(new Condition { LockDate = "2000-01-01" }.IsMet());
        // An unlock date that can't be parsed is ignored, so only the far-off lock date counts and
        // the condition is met.
        Assert.True(new Condition { UnlockDate = "not a date", LockDate = "2999-01-01" }.IsMet());
        // Play time is given as a TimeSpan string, one day here. A fresh profile has played less
        // than that, so the unlock fails and the lock holds.
        Assert.False(new Condition { UnlockPlayTime = "1.00:00:00" }.IsMet());
        Assert.True(new Condition { LockPlayTime = "1.00:00:00" }.IsMet());
        Assert.Empty(Engine.Exceptions);
    }
}
