/*
 * Plays missions, story events and rewards through the menu's handlers and the flight scene, then
 * checks screens, saved mission states, SecuredStorage strings and the user's balances. Click sets
 * UIButton.current, calls the bound handler and runs the game for 0.6 s, so a screen change can
 * happen before the next check. OpenMap walks from the star meadow through a region map to a
 * mission map. ShowReward fills Game.MissionResult and opens the reward popup without flying.
 * ClaimUntilOffer accepts item and light panels until the partner or ad panel is left open. Each
 * test boots with a list of missions already closed.
 */
using System;
using System.IO;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using Xunit;
using State = MissionManager.MissionState;

/// <summary>Missions, story and rewards (issue 6): maps and mission start (J31, J32), the story with its narrator, book and
/// clan unlocks (J33-J36), the tutorial (J37), the reward popup with the partner bonus, the ad and achievements (J38-J41);
/// a mission's item, spell-part and unlock drops claimed (J51, J38).</summary>
public class StoryTests
{
    /// <summary>
    /// Looks up the component at a child path; a missing path makes Transform.Find return null and
    /// the call throw.
    /// </summary>
    private static T Find<T>(Component view, string path) where T : Component { return view.transform.Find(path).GetComponent<T>(); }
    private static string Text(Component view, string path) { return Find<UILabel>(view, path).text; }
    private static string L(string key) { return LanguageManager.Instance.GetTextValue(key); }
    /// <summary>
    /// Uses activeInHierarchy, so a child under an inactive parent counts as hidden. ShopTests uses
    /// activeSelf instead.
    /// </summary>
    private static bool Shown(Component view, string path) { return view.transform.Find(path).gameObject.activeInHierarchy; }

    /// <summary>A click on a widget: NGUI sets the sender, then calls the handler bound to it.</summary>
    private static void Click(Component view, string path, Action handler)
    {
        UIButton.current = Find<UIButton>(view, path);
        handler();
        // 0.6 s of game time after the handler lets a screen change it started run before the
        // caller checks anything.
        TestGame.Run(0.6f);
    }

    /// <summary>From the star meadow through the region map to a mission map.</summary>
    private static Map_Small OpenMap(string region, string map)
    {
        // The handler's name is used with its capital L as it stands.
        UnityEngine.Object.FindObjectOfType<Screen_StarMeadow>().OnMapButtonCLicked();
        TestGame.Run(0.6f);
        // The region map is found by name, and its map button is clicked with the map's name as
        // the path. The chosen map must then be the active screen.
        var regionMap = (Map_Small)GUIScreen.FindScreen(region);
        Click(regionMap, map, regionMap.OnMapClicked);
        Assert.Equal(map, GUIScreen.ActiveScreenName);
        return (Map_Small)GUIScreen.FindScreen(map);
    }

    /// <summary>
    /// Returns the first owned item with that ID, or null when there is none, which the NotNull
    /// checks rely on.
    /// </summary>
    private static Item Owned(string id) { return Game.User.Inventory.GetItems().Find(i => i.UniqueIdentifier == id); }

    /// <summary>Unlocked on the Google Play stand-in.</summary>
    private static bool Unlocked(string id) { return SA_Singleton<GooglePlayManager>.Instance.Achievements.Exists(a => a.id == id); }

    /// <summary>
    /// Reads a mission row's state label, for example "Closed" or "LightRequired".
    /// </summary>
    private static string MissionState(Map_Small map, string mission) { return Text(map, "Missions/" + mission + "/State"); }

    /// <summary>Opens the reward popup for a mission as the menu does on its return from a flight, objectives met as given.</summary>
    private static Popup_Reward ShowReward(string mission, bool primary, int enemiesKilled = 0, int collectedLight = 0)
    {
        // The mission config is loaded from Resources/Missions, and the primary objective's result
        // is forced to the given value.
        Game.CurrentMission = Resources.Load<MissionConfig>("Missions/" + mission);
        Game.CurrentMission.PrimaryObjective.Objective.ForceSucceed = primary;
        Game.MissionResult.EnemiesKilled = enemiesKilled;
        Game.MissionResult.CollectedLight = collectedLight;
        // Fresh empty pickup lists, so pickups from an earlier flight or call do not reach this
        // popup.
        Game.MissionResult.PickedItems = new System.Collections.Generic.List<DropItemData>();
        Game.MissionResult.PickedItemUnlocks = new System.Collections.Generic.List<SavedItem>();
        Game.MissionResult.PickedSpellParts = new System.Collections.Generic.List<SpellData.Spell>();
        Popup_Reward.Show();
        // A tenth of a second lets the popup open before it is looked up.
        TestGame.Run(0.1f);
        return UnityEngine.Object.FindObjectOfType<Popup_Reward>();
    }

    /// <summary>Confirms each item dialog and the light panel; returns the panel left open (partner or ad), or null when closed.</summary>
    private static string ClaimUntilOffer(Popup_Reward reward)
    {
        // At most 20 rounds of 0.5 s, about 10 s of game time, so a panel that never closes ends
        // the loop instead of hanging the test.
        for (int i = 0; i < 20 && Popup_Reward.IsActive(); i++)
        {
            // The partner and ad panels are returned before anything else is accepted, leaving the
            // choice on them to the caller.
            if (Shown(reward, "NvidiaPanel")) return "NvidiaPanel";
            if (Shown(reward, "AdvertisementPanel")) return "AdvertisementPanel";
            if (Shown(reward, "ItemPanel")) reward.ItemAccepted();
            else if (Shown(reward, "RewardPanel") && Find<UIButton>(reward, "RewardPanel/LightAcceptButton").isEnabled) reward.OnCloseLightClicked();
            // Half a second per round lets the next panel replace the one just accepted.
            TestGame.Run(0.5f);
        }
        // Null means the popup closed, or the 20 rounds ran out, without either offer showing.
        return null;
    }

    [Fact]
    public void J31_J32_J38_J39_FlyAMissionFromItsMapAndClaimTheRewards()
    {
        // Only BS_Story01 is closed. Equipping Stellisia moves the tutorial past its map step,
        // which enables the mission buttons (see J37).
        TestGame.BootToMenu("BS_Story01");
        Game.User.Equip.EquipItem(Game.Items.Find("Stellisia"));
        Map_Small map = OpenMap("Map01_BerylShire", "Map01_01_GreenMeadow");
        Assert.Equal("Closed", MissionState(map, "BS_Story01"));
        Assert.Equal("Available", MissionState(map, "BS_Story02"));
        Assert.Equal("Locked", MissionState(map, "BS_Story03"));
        // A locked mission's button is disabled, not just labelled Locked.
        Assert.False(Find<UIButton>(map, "Missions/BS_Story03").isEnabled);

        // J32: the start popup shows the mission; flying costs its energy.
        Click(map, "Missions/BS_Story02", map.OnMissionClicked);
        Popup_MissionStart start = Popup_MissionStart.Screen;
        Assert.True(start.gameObject.activeSelf);
        Assert.Equal(L("Mission.BS_Story02.Caption"), Text(start, "CaptionLabel"));
        Assert.Equal(L("Menu.Fly"), Text(start, "FlyButton/Label"));
        start.OnFlyButtonReleased();
        // Pressing Fly takes the mission's energy cost at once, leaving 9.
        Assert.Equal(9, Game.User.Energy);

        // The flight, to its score screen; closing it returns to the map with the rewards shown (J38).
        Engine.SetAxis("Fire", 1f);
        // Fire is held for up to 60 s until the score screen is shown, then released.
        TestGame.RunUntil(() => GameObject.Find("Screen_Score") != null && GameObject.Find("Screen_Score").activeInHierarchy, 60f);
        Engine.SetAxis("Fire", 0f);
        // Closing the score screen returns to the menu on the mission's map, where the reward
        // popup opens.
        UnityEngine.Object.FindObjectOfType<GuiGamePlayController>().CloseScoreScreen();
        TestGame.RunUntil(() => Popup_Reward.IsActive());
        Assert.Equal("Map01_01_GreenMeadow", GUIScreen.ActiveScreenName);
        Assert.False(Game.MissionResult.HasSomethingToClaim);
        Popup_Reward reward = UnityEngine.Object.FindObjectOfType<Popup_Reward>();
        Assert.Equal(L("Reward.Item.Recived"), Text(reward, "ItemPanel/ItemCaption"));
        Assert.Equal("Lumina", Text(reward, "ItemPanel/ItemName"));
        int light = Game.User.Light;
        // The light expected after claiming is the collected light plus the light for the score,
        // read before any panel is accepted.
        int total = Game.MissionResult.CollectedLight + Game.MissionResult.LightForScore;

        // J39: the partner bonus after its mission: an item and 5 sunstones, given once.
        Assert.Equal("NvidiaPanel", ClaimUntilOffer(reward));
        Assert.Equal(L("Reward.Partner.Caption"), Text(reward, "NvidiaPanel/Caption"));
        // Sunstones are read just before the partner panel closes, so the +5 checked below comes
        // from that panel alone.
        int sunstones = Game.User.SunStones;
        reward.CloseNvidiaPanel();
        TestGame.Run(0.5f);
        Assert.False(Popup_Reward.IsActive());
        Assert.Equal(light + total, Game.User.Light);
        Assert.Equal(sunstones + 5, Game.User.SunStones);
        Assert.NotNull(Owned("Lumina"));
        Assert.NotNull(Owned("StarCape"));
        // The partner bonus is recorded as a closed mission named Reward.Partner, and that record
        // is what keeps it to one grant.
        Assert.Equal(State.Closed, Game.Missions.GetSavedMissionState("Reward.Partner"));

        // Saved: Finished with its stars, then closed by the map, which unlocks the next mission.
        bool o1, o2, o3;
        // The three out flags are the saved objectives; o1 is the primary one, met on this flight.
        Game.Missions.GetSavedMissionObjectives("BS_Story02", out o1, out o2, out o3);
        Assert.True(o1);
        Assert.Equal(State.Closed, Game.Missions.GetSavedMissionState("BS_Story02"));
        // The map screen is looked up again after the popup, and its row must show the first star
        // and the Closed state.
        map = (Map_Small)GUIScreen.FindScreen("Map01_01_GreenMeadow");
        Assert.True(Shown(map, "Missions/BS_Story02/Star1"));
        Assert.Equal("Closed", MissionState(map, "BS_Story02"));
        Assert.Contains("\"Lumina\"", SecuredStorage.GetString("Save_Inventory"));
        // Saving also wrote at least one file to the cloud folder.
        Assert.NotEmpty(Directory.GetFiles(TestGame.Cloud));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J51_J38_AMissionDropsAnItemOnceTheSpellPartsAndAnUnlock()
    {
        // Past the tutorial (the Sage built), BS_Story03 flown twice from its map: its waves drop the item, once only,
        // the three parts of the Tree of Life and the Ember Ring's unlock.
        TestGame.BootToMenu(() => SecuredStorage.SetString("Save_SageRank", "{\"Rank\":1}"),
            "BS_Story01", "Tutorial.1", "Tutorial.Prologue", "Tutorial.3", "TutOpenLightweaver", "BS_Story03", "01-02-BerylCave.BerylCave01", "01-02-BerylCave.SageArrives");
        // Boots past the tutorial with the Sage at rank 1, so BS_Story03's map is open and its
        // drops are still unclaimed.
        Map_Small map = OpenMap("Map01_BerylShire", "Map01_01_GreenMeadow");
        // The three drop kinds, named by their spawned objects' names.
        string[] loot = { "DropItem", "DropSpellPart", "DropItemUnlock" };
        // Two flights: the first must drop and claim everything, and the second none of the three
        // kinds.
        for (int flight = 0; flight < 2; flight++)
        {
            Click(map, "Missions/BS_Story03", map.OnMissionClicked);
            // The start popup lists all three drop kinds before the first flight and none before
            // the second.
            Assert.Equal(flight == 0 ? 3 : 0, loot.Count(d => Popup_MissionStart.Screen.transform.Find("Drops/" + d) != null));
            Popup_MissionStart.Screen.OnFlyButtonReleased();
            // Waits until the flight scene has loaded and the pilot exists before the waves are
            // looked for.
            TestGame.RunUntil(() => Application.loadedLevelName == "Flight Scene" && FlightKit.Pilot != null);
            var dropped = new System.Collections.Generic.List<string>();
            for (int wave = 0; wave < 3; wave++)
            {
                // Each of the three waves is waited for up to 15 s, and one enemy of it is killed.
                TestGame.RunUntil(() => FlightKit.Live<Enemy>().Exists(e => e.WaveIndex == wave), 15f);
                Enemy enemy = FlightKit.Live<Enemy>().Find(e => e.WaveIndex == wave);
                // Damage equal to the enemy's current health kills it.
                enemy.TakeDamage(enemy.Health);
                // 0.05 s lets the drops spawn before they are listed.
                TestGame.Run(0.05f);
                foreach (Drop d in FlightKit.Live<Drop>())
                {
                    // Unity appends "(Clone)" to instantiated copies, so it is stripped to compare
                    // against the drop names.
                    dropped.Add(d.name.Replace("(Clone)", ""));
                    FlightKit.Pilot.Transform.position = d.Transform.position; // flown into
                    TestGame.Run(0.1f);
                }
            }
            // After the waves, the flight runs on for up to 60 s until the score screen shows.
            TestGame.RunUntil(() => GameObject.Find("Screen_Score") != null && GameObject.Find("Screen_Score").activeInHierarchy, 60f);
            UnityEngine.Object.FindObjectOfType<GuiGamePlayController>().CloseScoreScreen();
            TestGame.RunUntil(() => Popup_Reward.IsActive());
            Popup_Reward reward = UnityEngine.Object.FindObjectOfType<Popup_Reward>();
            var claimed = new System.Collections.Generic.List<string>();
            // Accepts each item panel in turn, recording its name, with 0.5 s between panels.
            for (; Shown(reward, "ItemPanel"); TestGame.Run(0.5f)) { claimed.Add(Text(reward, "ItemPanel/ItemName")); reward.ItemAccepted(); }
            claimed.RemoveAll(c => c == "" || c.EndsWith("sunstones")); // the objectives' sunstones aside
            // An ad or partner offer left open is dismissed through the skip-ad handler before the
            // map is checked.
            if (ClaimUntilOffer(reward) != null) reward.OnSkipAdButtonClicked();
            TestGame.Run(0.5f);
            map = (Map_Small)GUIScreen.FindScreen("Map01_01_GreenMeadow");
            // The second flight must drop and claim none of the three kinds, and break ends the
            // loop after those checks.
            if (flight == 1)
            {
                Assert.DoesNotContain(dropped, loot.Contains);
                Assert.Empty(claimed);
                break;
            }
            // Ordinal sort puts "DropItem" before the longer names it prefixes, giving a fixed
            // order for the five drops of the first flight.
            Assert.Equal(new[] { "DropItem", "DropItemUnlock", "DropSpellPart", "DropSpellPart", "DropSpellPart" }, dropped.OrderBy(d => d, StringComparer.Ordinal));
            // The claims arrive in a fixed order: the item, the three Tree of Life parts numbered
            // 1/3 to 3/3, then the unlock.
            Assert.Equal(new[] { "Moon Lantern", "TreeOfLife : 1/3", "TreeOfLife : 2/3", "TreeOfLife : 3/3", "Ember Ring" }, claimed);
            Assert.Equal(L("Reward.Item.Unlocked"), Text(reward, "ItemPanel/ItemCaption"));
            Assert.Contains("\"MoonLantern\"", SecuredStorage.GetString("Save_Inventory"));
            // The dropped item's ID is saved under AllreadyDroped as it is spelled, and this
            // record keeps it to one drop.
            Assert.Equal("[\"DropItem\"]", SecuredStorage.GetString("AllreadyDroped"));
            Assert.Contains("\"TreeOfLife\":{\"PartsFound\":3", SecuredStorage.GetString("Save_Spells"));
            Assert.Contains("\"ID\":\"EmberRing\"", SecuredStorage.GetString("Save_UnlockedItems"));
        }
        // After both flights exactly one Moon Lantern is owned.
        Assert.Equal(1, Owned("MoonLantern").Count);

        // The Clan Hall shows the Tree of Life unlocked; the Sun Ray, with no parts, stays locked.
        for (int i = 0; i < 2; i++) { UnityEngine.Object.FindObjectOfType<HUD>().OnBackButtonClicked(); TestGame.Run(0.6f); }
        // The two back clicks before this lead from the mission map to the meadow, from where the
        // Clan Hall is opened.
        Screen_ClanHall hall = TestGame.Open<Screen_ClanHall>("ClanHall");
        // Spell2 is the Tree of Life with all three parts found and shows unlocked; Spell3 has no
        // parts and stays locked.
        Assert.False(Shown(hall, "Spell2/Locked"));
        Assert.True(Shown(hall, "Spell3/Locked"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J32_ShortOfEnergyARefillForSunstonesAndAClosedStoryCostsLight()
    {
        TestGame.BootToMenu("BS_Story01", "BS_Story01_Tut");
        Game.User.Equip.EquipItem(Game.Items.Find("Stellisia"));
        foreach (Item elixir in Game.User.Inventory.Elixirs) elixir.Count = 2;
        Popup_MissionStart.Screen.gameObject.SetActive(true); // with no mission chosen yet the button still reads Fly
        // The start popup is shown with no mission chosen, and its button must still read Fly.
        Assert.Equal(L("Menu.Fly"), Text(Popup_MissionStart.Screen, "FlyButton/Label"));
        Popup_MissionStart.Screen.OnBackButtonReleased();
        Map_Small map = OpenMap("Map01_BerylShire", "Map01_01_GreenMeadow");
        Click(map, "Missions/BS_Story02", map.OnMissionClicked);
        Popup_MissionStart start = Popup_MissionStart.Screen;
        // The owned elixirs are chosen, two at most.
        Assert.True(Find<GUIItem>(start, "Elixirs/HealthElixir").Selected && Find<GUIItem>(start, "Elixirs/ManaElixir").Selected);

        // No energy: asked, and refilled for a flat 3 sunstones; no flight yet.
        Game.User.Energy = 0;
        int sunstones = Game.User.SunStones;
        // With 0 energy, Fly asks for a refill instead of flying.
        start.OnFlyButtonReleased();
        Popup_Confirm confirm = UnityEngine.Object.FindObjectOfType<Popup_Confirm>();
        // The refill costs a flat 3 sunstones.
        Assert.Equal(string.Format(L("Menu.NoFlightEnergy"), 3), Text(confirm, "Text"));
        // J7: one Cancel closes the confirm alone.
        Engine.SetAxis("Cancel", 1f);
        // Holding Cancel for 0.1 s must close only the confirm and leave the start popup open.
        TestGame.Run(0.1f);
        Engine.SetAxis("Cancel", 0f);
        Assert.True(Popup_MissionStart.IsActive() && !Popup_Confirm.IsActive());
        // The confirm is asked again, and OK is called on the reference found earlier.
        start.OnFlyButtonReleased();
        confirm.OK();
        TestGame.Run(0.1f);
        Assert.Equal(Game.User.MaxEnergy, Game.User.Energy);
        Assert.Equal(sunstones - 3, Game.User.SunStones);
        // The refill leaves the game in the menu scene; refilling does not start the flight.
        Assert.Equal("MainMenu Scene", Application.loadedLevelName);
        start.OnBackButtonReleased();
        Game.CurrentMission.Wave = null; // a mission that leaves its waves to the flight scene opens too, with no drops
        // The row path uses the current mission's asset name, which names its map row.
        Click(map, "Missions/" + Game.CurrentMission.name, map.OnMissionClicked);
        start.OnBackButtonReleased();

        // A closed Book mission is replayed for light: refused when short, paid otherwise.
        Click(map, "Missions/BS_Story01_Tut", map.OnMissionClicked);
        // A closed Book mission's button offers a replay for 50 light.
        Assert.Equal(string.Format(L("Menu.FlyForLight"), 50), Text(start, "FlyButton/Label"));
        // 40 is short of 50, so Fly shows a refusal popup and stays in the menu.
        Game.User.SetLight(40);
        start.OnFlyButtonReleased();
        Assert.True(Popup_OK.IsActive());
        Assert.Equal("MainMenu Scene", Application.loadedLevelName);
        UnityEngine.Object.FindObjectOfType<Popup_OK>().Close();
        // With energy at 0 and a cost of 1, Fly first asks for the refill, and the light must
        // still be 60 at that point.
        Game.User.SetLight(60);
        Game.CurrentMission.EnergyCost = 1; // a replay that costs energy, the energy spent: no light taken until it flies
        Game.User.Energy = 0;
        start.OnFlyButtonReleased();
        Assert.Equal(60, Game.User.Light);
        UnityEngine.Object.FindObjectOfType<Popup_Confirm>().OK();
        TestGame.Run(0.1f);
        UIToggle.current = Find<UIToggle>(start, "Elixirs/HealthElixir"); // unticked by the player
        UIToggle.current.value = false;
        // The handler reads the toggle from UIToggle.current, the same way the buttons read
        // UIButton.current.
        start.OnElixirClicked();
        start.OnFlyButtonReleased();
        // Worked numbers: 60 minus the replay price of 50 leaves 10, taken only when the mission
        // flies.
        Assert.Equal(10, Game.User.Light);
        Assert.Equal("Map01_01_GreenMeadow", Game.CurrentMission.MapScreenName);
        // Only the elixir still ticked is carried into the flight.
        Assert.Equal(new[] { "ManaElixir" }, Game.CurrentMission.SelectedElixirs.Select(e => e.UniqueIdentifier));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J31_UnlockRequirementsAndLightToUnlock()
    {
        TestGame.BootToMenu("BS_Story01", "BS_Story03", "01-02-BerylCave.BerylCave01", "BS_Story07");
        var s18 = Resources.Load<MissionConfig>("Missions/BS_Story18");
        var s23 = Resources.Load<MissionConfig>("Missions/BS_Story23");
        Game.User.Equip.EquipItem(Game.Items.Find("Stellisia"));
        // BS_Story18 is available, while BS_Story23 stays locked until BS_Story18 is closed and
        // then needs light.
        Assert.Equal(State.Available, s18.GetCurrentState());
        Assert.Equal(State.Locked, s23.GetCurrentState());
        Game.Missions.SetSavedMissionState("BS_Story18", State.Closed);
        Assert.Equal(State.LightRequired, s23.GetCurrentState());
        // A saved state wins over the requirements.
        Game.Missions.SetSavedMissionState("BS_Story07", State.Locked);
        // A saved Locked state overrides requirements that would otherwise make BS_Story07
        // available.
        Assert.Equal(State.Locked, Resources.Load<MissionConfig>("Missions/BS_Story07").GetCurrentState());
        // The saved Closed state is what GetCurrentState reports here.
        Assert.Equal(State.Closed, s18.GetCurrentState());

        // On the map a mission that needs light asks for it: refused when short, then paid and Available.
        Map_Small map = OpenMap("Map01_BerylShire", "Map01_02_BerylCave");
        Assert.Equal("LightRequired", MissionState(map, "BS_Story23"));
        // 499 is one short of the 500 asked, so the OK leads to a refusal popup.
        Game.User.SetLight(499);
        Click(map, "Missions/BS_Story23", map.OnMissionClicked);
        Popup_Confirm confirm = UnityEngine.Object.FindObjectOfType<Popup_Confirm>();
        Assert.Equal(string.Format(L("Menu.UnlockForLight"), 500), Text(confirm, "Text"));
        confirm.OK();
        TestGame.Run(0.1f);
        Assert.True(Popup_OK.IsActive());
        UnityEngine.Object.FindObjectOfType<Popup_OK>().Close();
        // Worked numbers: 600 minus 500 leaves 100, and the mission becomes Available.
        Game.User.SetLight(600);
        Click(map, "Missions/BS_Story23", map.OnMissionClicked);
        UnityEngine.Object.FindObjectOfType<Popup_Confirm>().OK();
        TestGame.Run(0.1f);
        Assert.Equal(100, Game.User.Light);
        Assert.Equal("Available", MissionState(map, "BS_Story23"));
        Click(map, "Missions/BS_Story23", map.OnMissionClicked);
        // Once Available, clicking the mission opens the start popup instead of the light
        // question.
        Assert.True(Popup_MissionStart.IsActive());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J33_J34_J35_J36_TheStoryRunsANarratorThenTheBookThenUnlocksAClan()
    {
        TestGame.BootToMenu("BS_Story01");
        UnityEngine.Object.FindObjectOfType<Screen_Intro>().OnIntroTapped(); // the story starts once the intro is dismissed
        TestGame.Run(0.1f);

        // J34: Miamy speaks; the close button comes after the voice's 1 s delay.
        var narrator = UnityEngine.Object.FindObjectOfType<Popup_Narrator>();
        // Dismissing the intro starts the first story event, which opens the narrator.
        Assert.NotNull(narrator);
        Assert.Equal(L("Story.Tutorial.1"), Text(narrator, "Text"));
        Assert.True(Shown(narrator, "Miamy"));
        Assert.False(Shown(narrator, "Narrator"));
        // The close button stays hidden for the voice's delay; after 1.1 s it is shown.
        Assert.False(Shown(narrator, "CloseButton"));
        TestGame.Run(1.1f);
        Assert.True(Shown(narrator, "CloseButton"));
        narrator.Close();

        // J35: the event closes and the next one plays the book, page by page with its audio.
        TestGame.RunUntil(() => GUIScreen.ActiveScreenName == "Screen_BookSpread");
        // Closing the narrator closes Tutorial.1 and plays the next event, the book, as the spread
        // screen.
        Assert.Equal(State.Closed, Game.Missions.GetSavedMissionState("Tutorial.1"));
        TestGame.Run(1.5f);
        var spread = GUIScreen.FindScreen("Screen_BookSpread");
        Assert.Equal(L("Book.Prologue.Page1"), Text(spread, "Text"));
        Assert.True(Book.IsAudioPlaying());
        TestGame.Run(3f);
        Assert.Equal(L("Book.Prologue.Page2"), Text(spread, "Text"));
        // Tutorial.Prologue is Available while its book plays and becomes Closed once the chapter
        // select shows.
        Assert.Equal(State.Available, Game.Missions.GetSavedMissionState("Tutorial.Prologue"));
        TestGame.RunUntil(() => GUIScreen.ActiveScreenName == "Screen_BookChapterSelect", 10f);
        Assert.Equal(State.Closed, Game.Missions.GetSavedMissionState("Tutorial.Prologue"));
        // The book's entry is saved as read and unlocked in Save_Book's JSON.
        Assert.Contains("{\"Name\":\"Book.Prologue\",\"Read\":true,\"Unlocked\":true}", SecuredStorage.GetString("Save_Book"));

        // J36: the clan unlock that waited for the book; it closes at once.
        Assert.Equal("True", SecuredStorage.GetString("Save_ClanUnlocked_Green"));
        // The clan flag is saved as the string "True", and its unlock event is already closed.
        Assert.Equal(State.Closed, Game.Missions.GetSavedMissionState("Tutorial.UnlockGreen"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J33_EventCascadeAndTheSceneChangeEvent()
    {
        TestGame.BootToMenu("BS_Story01", "Tutorial.1", "Tutorial.Prologue", "BS_Story23");
        // A chapter waits for its requirement; its events open in turn.
        Assert.Equal(State.Available, Game.Missions.GetSavedMissionState("02-IndigoShire"));
        // 02-IndigoShire is Available while 01-02-BerylCave has no saved state yet.
        Assert.Equal(State.Unknown, Game.Missions.GetSavedMissionState("01-02-BerylCave"));
        // CheckEvents starts the waiting events, which run until ToIndigo closes and the Indigo
        // Shire map is active.
        Game.Missions.CheckEvents();
        TestGame.RunUntil(() => Game.Missions.GetSavedMissionState("02-IndigoShire.ToIndigo") == State.Closed);
        Assert.Equal("Map02_IndigoShire", GUIScreen.ActiveScreenName);

        // A finished mission is closed when its map opens: the next chapter opens, and its book event plays.
        Game.Missions.SetSavedMissionState("BS_Story03", State.Finished);
        UnityEngine.Object.FindObjectOfType<HUD>().OnBackButtonClicked(); // the tutorial leads back to the first map
        TestGame.Run(0.6f);
        // Opening the map closes the finished BS_Story03, which makes BerylCave01 available and
        // plays its book at once.
        Assert.Equal("Screen_BookSpread", GUIScreen.ActiveScreenName);
        Assert.Equal(State.Available, Game.Missions.GetSavedMissionState("01-02-BerylCave.BerylCave01"));
        TestGame.Run(1.5f);
        Assert.Equal(L("Book.BerylCave01.Page1"), Text(GUIScreen.FindScreen("Screen_BookSpread"), "Text"));
        // Waits up to 15 s for the book to end on the chapter select with its event closed.
        TestGame.RunUntil(() => GUIScreen.ActiveScreenName == "Screen_BookChapterSelect" && Game.Missions.GetSavedMissionState("01-02-BerylCave.BerylCave01") == State.Closed, 15f);
        Assert.Equal(State.Available, Game.Missions.GetSavedMissionState("01-02-BerylCave.SageArrives"));
        // Once SageArrives is available, BS_Story07 reports Available.
        Assert.Equal("Available", Resources.Load<MissionConfig>("Missions/BS_Story07").GetCurrentState().ToString());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J33_J34_ANarratorShownWithABookClosesItsOwnEvent()
    {
        TestGame.BootToMenu("BS_Story01", "BS_Story03");
        UnityEngine.Object.FindObjectOfType<Screen_Intro>().OnIntroTapped();
        TestGame.RunUntil(() => GUIScreen.ActiveScreenName == "Screen_BookSpread"); // the cave's book, the narrator still open
        var narrator = UnityEngine.Object.FindObjectOfType<Popup_Narrator>();
        Assert.Equal(L("Story.Tutorial.1"), Text(narrator, "Text"));
        // Closing the narrator while the cave's book is open still closes its own event,
        // Tutorial.1.
        narrator.Close();
        TestGame.Run(0.1f);
        Assert.Equal(State.Closed, Game.Missions.GetSavedMissionState("Tutorial.1"));
        Assert.Equal(State.Available, Game.Missions.GetSavedMissionState("01-02-BerylCave.BerylCave01"));

        // J34: a centred line shown within the voiced line's 1 s delay stays shown when that delay ends.
        Popup_Narrator.Show(Popup_Narrator.Character.Miamy, "voiced", Resources.Load<AudioClip>("Voice/Story.Tutorial.1"));
        // Half a second into the voiced line's 1 s delay, a centred line with no voice replaces
        // it.
        TestGame.Run(0.5f);
        Popup_Narrator.Show(Popup_Narrator.Character.None, "centred", null);
        TestGame.Run(1f);
        // The centred line must still show when the first line's delay ends, instead of the voiced
        // text coming back.
        Assert.True(Shown(narrator, "TextCenter"));
        Assert.False(Shown(narrator, "Text"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J35_TheBookFromTheHudListsChaptersAndPlaysAnUnlockedEvent()
    {
        TestGame.BootToMenu("BS_Story01", "Tutorial.1", "Tutorial.Prologue");
        // Only Book.Prologue is unlocked, so its line is enabled and Book.BerylCave01's is not.
        Book.UnlockEvent("Book.Prologue");
        UnityEngine.Object.FindObjectOfType<HUD>().OnBookClicked();
        TestGame.Run(0.6f);
        var select = (Screen_BookChapterSelect)GUIScreen.FindScreen("Screen_BookChapterSelect");
        // Chapter headings are named "Chapter - " plus the chapter key.
        Assert.Equal(L("Book.Chapter.BerylShire"), Text(select, "DragScroll/ScrollView/Chapter - Book.Chapter.BerylShire"));
        Assert.True(Find<UIButton>(select, "DragScroll/ScrollView/Book.Prologue").isEnabled);
        Assert.False(Find<UIButton>(select, "DragScroll/ScrollView/Book.BerylCave01").isEnabled);

        Click(select, "DragScroll/ScrollView/Book.Prologue", select.OnEventLineClicked);
        var spread = (Screen_BookSpread)GUIScreen.FindScreen("Screen_BookSpread");
        Assert.True(spread.Active);
        Assert.True(Book.IsAudioPlaying());
        // Tapping the story area shows the back button and hides the skip button.
        spread.OnStoryAreaClicked();
        Assert.True(Shown(spread, "BackButton"));
        Assert.False(Shown(spread, "SkipButton"));
        spread.OnBackButtonClicked();
        TestGame.Run(0.6f);
        // Going back stops the book audio and saves the event as read.
        Assert.False(Book.IsAudioPlaying());
        Assert.Equal("Screen_BookChapterSelect", GUIScreen.ActiveScreenName);
        Assert.Contains("\"Read\":true", SecuredStorage.GetString("Save_Book"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J37_TheTutorialStepsFollowMissionsBuildingsAndTheWeapon()
    {
        TestGame.BootToMenu("BS_Story01");
        Assert.Equal(Tutorial.State.EquipStellisia_Map, Tutorial.CurrentState);
        // Mission buttons stay disabled until Stellisia is equipped.
        Assert.False(Map_Small.MissionsEnabled);
        Game.User.Equip.EquipItem(Game.Items.Find("Stellisia"));
        Assert.Equal(Tutorial.State.PlayMission02, Tutorial.CurrentState);
        // Equipping also closes BS_Story01_Tut and moves the tutorial to PlayMission02.
        Assert.Equal(State.Closed, Game.Missions.GetSavedMissionState("BS_Story01_Tut"));
        Assert.True(Map_Small.MissionsEnabled);
        // The pairs are applied in order, and closing each mission must advance the tutorial to
        // its paired step.
        var steps = new[] { ("Tutorial.3", Tutorial.State.BuildLightweaver), ("TutOpenLightweaver", Tutorial.State.PlayMission03),
                            ("BS_Story03", Tutorial.State.WaitForSage), ("01-02-BerylCave.BerylCave01", Tutorial.State.BuildSage) };
        foreach (var (mission, step) in steps)
        {
            Game.Missions.SetSavedMissionState(mission, State.Closed);
            Assert.Equal(step, Tutorial.CurrentState);
        }
        // At the BuildSage step the mission buttons are disabled again.
        Assert.False(Map_Small.MissionsEnabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheMeadowButtonsScaleToTheNearerOfTheMapButtonAndTheHud()
    {
        TestGame.BootToMenu("BS_Story01", "BS_Story03");
        Screen_StarMeadow meadow = UnityEngine.Object.FindObjectOfType<Screen_StarMeadow>();
        meadow.transform.Find("ToMapButton").localPosition = new Vector3(-160, -300, 0); // its right edge 100 left of centre, the HUD's 300 right
        // Clicking a worker lays out the buttons grid, which is scaled against the map button and
        // the HUD.
        meadow.transform.Find("Herbalist").GetComponent<GUIWorker>().OnWorkerClicked();
        // The expected scale is 200/300, about 0.667, compared to three decimal places.
        Assert.Equal(200f / 300f, meadow.transform.Find("ButtonsGrid").localScale.x, 3);
    }

    [Fact]
    public void J38_ObjectiveRewardsOnlyTheFirstTimeAndDoubleLight()
    {
        TestGame.BootToMenu("BS_Story01", "BS_Story01_Tut");
        // With double light, the 30 collected light is shown doubled as a total of 60.
        Game.User.DoubleLight = true;
        int light = Game.User.Light;
        Popup_Reward reward = ShowReward("BS_Story02", true, 0, 30);
        Assert.Equal("Lumina", Text(reward, "ItemPanel/ItemName"));
        reward.ItemAccepted();
        TestGame.Run(0.2f);
        // The light accept button is still disabled 0.2 s after the item is accepted.
        Assert.False(Find<UIButton>(reward, "RewardPanel/LightAcceptButton").isEnabled);
        TestGame.Run(1f);
        Assert.Equal("30", Text(reward, "RewardPanel/DoubleLight"));
        Assert.Equal("60", Text(reward, "RewardPanel/Total"));
        reward.OnCloseLightClicked();
        TestGame.Run(0.2f);
        reward.CloseNvidiaPanel();
        TestGame.Run(0.2f);
        Assert.Equal(light + 60, Game.User.Light);
        // The reward leaves BS_Story02 Finished, not Closed; the map closes it later (see J31).
        Assert.Equal(State.Finished, Game.Missions.GetSavedMissionState("BS_Story02"));
        int lumina = Owned("Lumina").Count;

        // Played again with the primary objective failed: no item, no sunstones for a secondary met, the stars kept, no new state.
        Game.User.DoubleLight = false;
        int sunstones = Game.User.SunStones;
        Game.CurrentMission.SecondaryObjective1.Objective.ForceSucceed = true;
        reward = ShowReward("BS_Story02", false);
        // With the primary objective failed there is no item, no sunstones and no offer, and the
        // popup closes.
        Assert.Null(ClaimUntilOffer(reward));
        Assert.Equal(lumina, Owned("Lumina").Count);
        Assert.Equal(sunstones, Game.User.SunStones);
        bool o1, o2, o3;
        Game.Missions.GetSavedMissionObjectives("BS_Story02", out o1, out o2, out o3);
        // The saved primary objective stays met from the earlier success.
        Assert.True(o1);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J40_TheRewardedAdGivesLightThenWaitsSomeMissions()
    {
        // BS_Story02 is already closed, so replaying it with the primary objective failed gives no
        // item.
        TestGame.BootToMenu("BS_Story01", "BS_Story01_Tut", "BS_Story02");
        int light = Game.User.Light;
        Popup_Reward reward = ShowReward("BS_Story02", false, 0, 30);
        // After the 30 collected light is claimed, the ad panel offers 20 light more.
        Assert.Equal("AdvertisementPanel", ClaimUntilOffer(reward));
        Assert.Equal("20 $L", Text(reward, "AdvertisementPanel/Light"));
        reward.OnPlayAdButtonClicked();
        TestGame.Run(0.2f);
        Assert.False(Popup_Reward.IsActive());
        // Worked numbers: 30 collected plus 20 from the ad.
        Assert.Equal(light + 30 + 20, Game.User.Light);

        // The next mission shows no ad: at least two missions pass between ads.
        Assert.Null(ClaimUntilOffer(ShowReward("BS_Story02", false)));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J41_AchievementsForAMissionAndForCounters()
    {
        TestGame.BootToMenu("BS_Story01", "BS_Story03", "01-02-BerylCave.BerylCave01");
        // 60 kills on a mission whose primary objective succeeds.
        Popup_Reward reward = ShowReward("BS_Story07", true, 60);
        ClaimUntilOffer(reward);
        if (Popup_Reward.IsActive()) reward.OnSkipAdButtonClicked();
        // The kill counter is saved as 60. The mission's own achievement is unlocked, but the
        // counter's is not yet.
        Assert.Equal(60, SecuredStorage.GetInt("ACHIEVEMENT_ID_SPARK", 0));
        Assert.True(Unlocked("ACHIEVEMENT_ID_ANNELORE"));
        Assert.False(Unlocked("ACHIEVEMENT_ID_SPARK"));

        // 45 more kills bring the counter to 105, which unlocks the counter's achievement; so its
        // threshold lies above 60 and at most 105.
        ClaimUntilOffer(reward = ShowReward("BS_Story07", false, 45));
        if (Popup_Reward.IsActive()) reward.OnSkipAdButtonClicked();
        Assert.True(Unlocked("ACHIEVEMENT_ID_SPARK"));
        Assert.Equal(105, SecuredStorage.GetInt("ACHIEVEMENT_ID_SPARK", 0));
        Assert.Empty(Engine.Exceptions);
    }
}
