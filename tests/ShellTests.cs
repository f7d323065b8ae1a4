/*
 * Exercises the game's shell in the test host. Each test boots through TestGame, then either calls
 * handlers directly or feeds input axes through Engine. It runs frames and checks scene objects,
 * SecuredStorage keys, files in the cloud folder, and Engine's recorded OpenedUrl and
 * QuitRequested. The version-check tests start a loopback HttpListener and wait in real time,
 * because its reply arrives outside the frame loop; the other tests advance only simulated frames.
 * The helpers find children by path, read localization JSON straight from disk to compare with
 * LanguageManager, and reach private members by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using SmartLocalization;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The shell (issue 8): version check, language, services, settings, cloud, back/exit, routing, diagnostics.</summary>
public class ShellTests
{
    /// <summary>
    /// Resources path of the version popup prefab; CheckVersion both edits the loaded prefab and
    /// spawns from this path.
    /// </summary>
    private const string CHECK_VERSION = "Scenes/StartGame Scene/Popup_CheckVersion";

    /// <summary>
    /// activeSelf reads only the object's own flag, so a child counts as shown even when a parent
    /// is inactive.
    /// </summary>
    private static bool Shown(Component view, string path) { return view.transform.Find(path).gameObject.activeSelf; }

    private static string Label(Component view, string path) { return Child<UILabel>(view, path).text; }

    /// <summary>
    /// Lookup by child path; a missing path makes Find return null and the call throws.
    /// </summary>
    private static T Child<T>(Component view, string path) where T : Component { return view.transform.Find(path).GetComponent<T>(); }

    private static string Text(string language, string key)
    {
        // Expected strings come from the shipped Localization/<language>.json under
        // Engine.DataPath rather than from LanguageManager, so a wrong language in the manager
        // shows up; a missing key throws KeyNotFoundException.
        return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(Engine.DataPath, "Localization", language + ".json")))[key];
    }

    /// <summary>
    /// Both must hold: the menu scene is the loaded level and a HUD object exists.
    /// </summary>
    private static bool InMenu() { return Application.loadedLevelName == "MainMenu Scene" && Object.FindObjectOfType<HUD>() != null; }

    /// <summary>
    /// Returns only once a Screen_Settings exists, so callers can use the result at once.
    /// </summary>
    private static Screen_Settings OpenSettings()
    {
        Object.FindObjectOfType<HUD>().OnSettingsButtonClicked();
        TestGame.RunUntil(() => Object.FindObjectOfType<Screen_Settings>() != null);
        return Object.FindObjectOfType<Screen_Settings>();
    }

    private static void LeaveSettings()
    {
        Object.FindObjectOfType<HUD>().OnBackButtonClicked();
        TestGame.RunUntil(() => Object.FindObjectOfType<Screen_StarMeadow>() != null);
        // The extra 0.2 s of frames gives time for what leaving the settings sets off; the tests
        // then check the stored settings and the Loading text in the OK popup.
        TestGame.Run(0.2f);
    }

    /// <summary>
    /// Sets UIProgressBar.current to the slider before changing its value, as NGUI does during a
    /// callback, so a handler reading UIProgressBar.current sees this slider; the handler is then
    /// called directly.
    /// </summary>
    private static void Slide(Screen_Settings settings, string slider, float value, Action handler)
    {
        (UIProgressBar.current = Child<UISlider>(settings, slider)).value = value;
        handler();
    }

    private static void Press(string axis)
    {
        // One press is the axis held at 1 for 0.1 s of frames, then 0 for another 0.1 s, so each
        // call gives a full down and up.
        Engine.SetAxis(axis, 1f);
        TestGame.Run(0.1f);
        Engine.SetAxis(axis, 0f);
        TestGame.Run(0.1f);
    }

    /// <summary>
    /// The host creates the StartGame Scene inside Boot, where the popup wakes with the shipped empty version
    /// (no check). The Game gets its version (the serialized field) and the popup's prefab the local url, and the
    /// popup is created again from that data before the boot's first frame.
    /// </summary>
    private static Popup_CheckVersion CheckVersion(string version, string url)
    {
        // Writes Game's private serialized m_GameVersion by reflection; if the field is renamed,
        // GetField returns null and the test throws.
        typeof(Game).GetField("m_GameVersion", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Game.Instance, version);
        // Removes the popup made during Boot so that only the respawned one runs a check.
        Object.Destroy(Object.FindObjectOfType<Popup_CheckVersion>().gameObject);
        // The url goes onto the prefab loaded from Resources, not onto an instance, so the popup
        // spawned next starts with it.
        Resources.Load<GameObject>(CHECK_VERSION).GetComponent<Popup_CheckVersion>().url = url;
        return Engine.Spawn(CHECK_VERSION).GetComponent<Popup_CheckVersion>();
    }

    /// <summary>Runs frames until the condition holds, waiting in real time for the HTTP answer (at most 10 s).</summary>
    private static void RunUntilAnswered(Func<bool> condition)
    {
        // Real time bounds the loop at 10 s because the HTTP reply comes from another thread; each
        // pass runs one frame and sleeps 5 ms so the listener can answer.
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition() && clock.Elapsed.TotalSeconds < 10)
        {
            Engine.Frame(Host.Program.FRAME);
            System.Threading.Thread.Sleep(5);
        }
        // Checking the condition again fails the test when the 10 s ran out.
        Assert.True(condition());
    }

    private static int FreePort()
    {
        // Port 0 lets the OS pick a free loopback port. The probe is stopped at once, so the
        // number can be given to a VersionServer or used as a port with nothing listening.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>Serves one body on 127.0.0.1 until disposed.</summary>
    private sealed class VersionServer : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();
        /// <summary>
        /// Field initializers run before the constructor body, so Url is already set when it is
        /// added as the listener prefix.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";

        public VersionServer(string body)
        {
            m_Listener.Prefixes.Add(Url);
            m_Listener.Start();
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            // Requests are answered one at a time on a pool thread, every path with the same UTF-8
            // bytes. The loop ends when Dispose closes the listener and GetContextAsync throws.
            Task.Run(async () =>
            {
                try { for (;;) { HttpListenerContext c = await m_Listener.GetContextAsync(); c.Response.OutputStream.Write(bytes); c.Response.Close(); } }
                catch (Exception) { } // stopped
            });
        }

        public void Dispose() { m_Listener.Close(); }
    }

    [Fact]
    public void VersionCheckLetsAListedVersionBootAndStopsAnUnlistedOne()
    {
        // The listed versions are 1.0 and 1.2: 1.2 passes and 0.9 does not.
        using var server = new VersionServer("{\"versions\":[\"1.0\",\"1.2\"]}");

        TestGame.Boot();
        Popup_CheckVersion popup = CheckVersion("1.2", server.Url);
        RunUntilAnswered(() => Popup_CheckVersion.CheckProgress != Popup_CheckVersion.State.Fetching);
        Assert.Equal(Popup_CheckVersion.State.OK, Popup_CheckVersion.CheckProgress);
        Assert.True(Shown(popup, "Loading"));
        // After OK the boot goes on until Game.Missions is set.
        TestGame.RunUntil(() => Game.Missions != null);

        TestGame.Boot();
        popup = CheckVersion("0.9", server.Url);
        RunUntilAnswered(() => Popup_CheckVersion.CheckProgress != Popup_CheckVersion.State.Fetching);
        Assert.Equal(Popup_CheckVersion.State.WrongVersion, Popup_CheckVersion.CheckProgress);
        Assert.True(Shown(popup, "UpdateGame"));
        Assert.False(Shown(popup, "Loading"));
        // A second of frames after WrongVersion still leaves Game.Missions null: the boot does not
        // go past the popup.
        TestGame.Run(1f);
        Assert.Null(Game.Missions);
        popup.OnUpdateGameClicked();
        Assert.StartsWith("market://", Engine.OpenedUrl);
        Assert.True(Engine.QuitRequested);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void VersionCheckWaitsOnAConnectionErrorUntilARetrySucceeds()
    {
        TestGame.Boot();
        // A fresh free port with no listener makes the request fail, giving ConnectionError.
        Popup_CheckVersion popup = CheckVersion("1.0", "http://127.0.0.1:" + FreePort() + "/versions.json");
        RunUntilAnswered(() => Popup_CheckVersion.CheckProgress != Popup_CheckVersion.State.Fetching);
        Assert.Equal(Popup_CheckVersion.State.ConnectionError, Popup_CheckVersion.CheckProgress);
        Assert.True(Shown(popup, "ConnectionError"));
        TestGame.Run(1f);
        Assert.Null(Game.Missions);

        // A page that is not the list, such as a network's sign-in page, is a connection error too.
        using (var page = new VersionServer("<html>Sign in</html>"))
        {
            // The retry fetches from popup.url as it is at the click, so changing it on the
            // instance redirects the next request.
            popup.url = page.Url;
            popup.OnConnectionClicked();
            // Waits on the panel rather than on CheckProgress, which is already ConnectionError
            // from the first attempt and would end the wait at once.
            RunUntilAnswered(() => Shown(popup, "ConnectionError"));
            Assert.Equal(Popup_CheckVersion.State.ConnectionError, Popup_CheckVersion.CheckProgress);
        }

        // `using var` keeps this server alive until the test method returns.
        using var server = new VersionServer("{\"versions\":[\"1.0\"]}");
        popup.url = server.Url;
        popup.OnConnectionClicked();
        RunUntilAnswered(() => Game.Missions != null);
        Assert.Equal(Popup_CheckVersion.State.OK, Popup_CheckVersion.CheckProgress);
        Assert.False(Shown(popup, "ConnectionError"));
    }

    [Fact]
    public void LanguagePopupHidesItselfSoTheBootGoesOnAndItsChoiceSwitchesToCzech()
    {
        TestGame.Boot();
        // After Boot the language check already reports OK and no active popup object is found.
        Assert.Equal(Popup_LanguageSelect.State.OK, Popup_LanguageSelect.CheckProgress);
        Assert.Null(Object.FindObjectOfType<Popup_LanguageSelect>());
        TestGame.RunUntil(() => Game.Missions != null);

        // Nothing shows the popup; a copy of its prefab is shown to play its choice.
        var popup = Object.Instantiate(Resources.Load<GameObject>("Scenes/StartGame Scene/Popup_LanguageSelect")).GetComponent<Popup_LanguageSelect>();
        popup.gameObject.SetActive(true);
        // The toggle is set and the change handler is called by hand; the confirm button must then
        // show.
        Child<UIToggle>(popup, "CzechToggle").value = true;
        popup.OnToggleChanged();
        Assert.True(Shown(popup, "ConfirmButton"));
        popup.OnLanguageConfirmed();
        TestGame.Run(0.2f);
        Assert.False(popup.gameObject.activeSelf);
        // The choice is stored by name in Settings_Language, and LanguageManager then serves the
        // cs-CZ texts.
        Assert.Equal("Czech", SecuredStorage.GetString("Settings_Language"));
        Assert.Equal(Text("cs-CZ", "Menu.ExitGame"), LanguageManager.Instance.GetTextValue("Menu.ExitGame"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BootSkipsTheObbCheckOffAndroidAndSignsInToGooglePlay()
    {
        TestGame.BootToMenu("BS_Story01");
        // After boot the service platform is connected and has not failed.
        Assert.True(ServicePlatform.IsConnected);
        Assert.False(ServicePlatform.HasFailed);
        Screen_Settings settings = OpenSettings();
        // The cloud button's label and the achievements button follow the connection. Connected
        // shows the restore text and the button; disconnected shows the connect text and hides it,
        // updating the open settings without reopening them.
        Assert.Equal(Text("en", "Options.RestoreProgress"), Label(settings, "CloudLoadButton/Label"));
        Assert.True(Shown(settings, "AchievementsButton"));

        ServicePlatform.Disconnect();
        Assert.Equal(Text("en", "Options.ConnectToGP"), Label(settings, "CloudLoadButton/Label"));
        Assert.False(Shown(settings, "AchievementsButton"));
        // With the platform disconnected, the cloud button connects it, and the achievements
        // button shows again.
        settings.OnCloudLoadButtonClicked();
        Assert.True(ServicePlatform.IsConnected && Shown(settings, "AchievementsButton"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void IntroShowsOnTheFirstMenuOfAStartAndHidesWhenTapped()
    {
        TestGame.BootToMenu("BS_Story01");
        Screen_Intro intro = Object.FindObjectOfType<Screen_Intro>();
        intro.OnIntroTapped();
        Assert.False(intro.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CancelClosesPopupsAndOnTheMeadowAsksToQuit()
    {
        TestGame.BootToMenu("BS_Story01");
        // Pressing the Cancel axis closes an OK popup.
        Popup_OK.Show("x");
        Press("Cancel");
        Assert.False(Popup_OK.IsActive());

        // A close callback that shows the popup again keeps the callback it gives.
        bool closed = false;
        // The outer close callback shows popup "y" with its own callback. Closing must not clear
        // that new callback afterwards, or the second Cancel would never set closed.
        Popup_OK.Show("x", () => Popup_OK.Show("y", () => closed = true));
        Press("Cancel");
        Assert.Equal("y", Label(Popup(), "Text"));
        Press("Cancel");
        Assert.True(closed);

        // With no popup left, Cancel on the meadow opens the exit confirm; Cancel again closes it
        // without quitting.
        Press("Cancel");
        Popup_Confirm confirm = Object.FindObjectOfType<Popup_Confirm>();
        Assert.Equal(Text("en", "Menu.ExitGame"), Label(confirm, "Text"));
        Press("Cancel");
        Assert.False(Popup_Confirm.IsActive());
        Assert.False(Engine.QuitRequested);

        // The HUD's pause button asks the same question.
        Object.FindObjectOfType<HUD>().OnPaseButtonClicked();
        Assert.Equal(Text("en", "Menu.ExitGame"), Label(confirm, "Text"));
        confirm.OK();
        Assert.True(Engine.QuitRequested);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AMissionFromTheMenuCostsEnergyAndLoadsTheFlightThenTheMenuAgainWithoutTheIntro()
    {
        TestGame.BootToMenu("BS_Story01");
        Game.User.Equip.EquipItem(Game.Items.Find("Stellisia")); // the tutorial opens the maps' missions once the weapon is worn
        // FindScreen returns a GUIScreen, and the cast throws if this screen is not a Map_Small.
        var map = (Map_Small)GUIScreen.FindScreen("Map01_01_GreenMeadow");
        // UIButton.current is set to the mission's button, as during a click, so the handler knows
        // BS_Story02 was picked.
        UIButton.current = Child<UIButton>(map, "Missions/BS_Story02");
        map.OnMissionClicked();
        UILabel lightLabel = Child<UILabel>(Object.FindObjectOfType<HUD>(), "LightLabel");
        int energy = Game.User.Energy;
        // Popup_MissionStart.Screen is the open start popup. Flying stores the energy less the
        // mission's EnergyCost under Save_EnergyCount before the scene changes, and the -1 default
        // would show a missing key.
        Popup_MissionStart.Screen.OnFlyButtonReleased();
        Assert.Equal(energy - Game.CurrentMission.EnergyCost, SecuredStorage.GetInt("Save_EnergyCount", -1));
        TestGame.RunUntil(() => Application.loadedLevelName == "Loading Scene");
        // The flight passes through Loading Scene and counts as loaded only when LoadingOperation
        // is done.
        TestGame.RunUntil(() => Application.loadedLevelName == "Flight Scene" && Game.Instance.LoadingOperation.isDone);
        // The menu's HUD went with its scene and no longer follows the light.
        string shown = lightLabel.text;
        // The label kept from the menu must not change after GiveLight(5).
        Game.User.GiveLight(5);
        TestGame.Run(0.1f);
        Assert.Equal(shown, lightLabel.text);

        // The flight's controller is told to return and then to close its score screen; the game
        // then passes through Loading Scene back to the menu.
        GuiGamePlayController.Instance.ReturnToMainMenu();
        GuiGamePlayController.Instance.CloseScoreScreen();
        TestGame.RunUntil(() => Application.loadedLevelName == "Loading Scene");
        TestGame.RunUntil(() => Application.loadedLevelName == "MainMenu Scene" && Game.Instance.LoadingOperation != null && Game.Instance.LoadingOperation.isDone);
        // The second menu of the same start shows no intro.
        Assert.Null(Object.FindObjectOfType<Screen_Intro>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ProgressIsKeptAcrossRestarts()
    {
        TestGame.BootToMenu("BS_Story01");
        Game.User.SetLight(1234);
        Game.User.SetSunStones(56);

        // Booting again on the same save and cloud folders plays a restart; light, sunstones and
        // the closed first mission must come back.
        TestGame.Boot(TestGame.Save, TestGame.Cloud);
        TestGame.RunUntil(InMenu);
        Assert.Equal(1234, Game.User.Light);
        Assert.Equal(56, Game.User.SunStones);
        Assert.Equal(MissionManager.MissionState.Closed, Game.Missions.GetSavedMissionState("BS_Story01"));
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>From the settings, the cloud button opens the saved-games picker, where the player asks for a new save.</summary>
    private static string[] SaveToCloud()
    {
        OpenSettings().OnCloudLoadButtonClicked();
        GooglePlaySavedGamesManager.ActionNewGameSaveRequest();
        TestGame.Run(0.2f);
        // LoF.sav in the cloud folder is decoded with StringByteConversion and split on '$' into
        // its parts.
        return StringByteConversion.GetString(File.ReadAllBytes(Path.Combine(TestGame.Cloud, "LoF.sav"))).Split('$');
    }

    [Fact]
    public void CloudSaveWritesTheProgressInItsThirtyEightPartsAndNeedsAConnection()
    {
        TestGame.BootToMenu("BS_Story01");
        Game.User.SetLight(4321);
        Game.User.SetSunStones(55);
        string[] parts = SaveToCloud();

        // Parts traced from the asserts: index 0 is "1", 2 the equipped weapon, 25 the mission
        // progress, 29 the first-run flag. The last four, 34 to 37, are light, sunstones and two
        // False flags, here 4321 and 55.
        Assert.Equal(38, parts.Length);
        Assert.Equal("1", parts[0]);
        Assert.Equal(SecuredStorage.GetString("Save_EquipWeapon"), parts[2]);
        Assert.Equal(SecuredStorage.GetString("Save_MissionProgress"), parts[25]);
        Assert.Equal(SecuredStorage.GetString("Save_FirstRun"), parts[29]);
        Assert.Equal(new[] { "4321", "55", "False", "False" }, parts[34..]);

        // With the file deleted and the platform disconnected, ServiceCloud.Save writes nothing.
        File.Delete(Path.Combine(TestGame.Cloud, "LoF.sav"));
        ServicePlatform.Disconnect();
        ServiceCloud.Save();
        TestGame.Run(0.2f);
        Assert.False(File.Exists(Path.Combine(TestGame.Cloud, "LoF.sav")));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ACloudSaveIsRestoredByAnotherGameOnItsFirstRunAndFromTheSettings()
    {
        TestGame.BootToMenu("BS_Story01");
        Game.User.SetLight(4321);
        string progress = SecuredStorage.GetString("Save_MissionProgress");
        SaveToCloud();

        // A boot with no local save but the same cloud folder finds the cloud save and asks
        // whether to load it.
        TestGame.Boot(null, TestGame.Cloud);
        TestGame.RunUntil(() => Popup_Confirm.IsActive());
        Popup_Confirm confirm = Object.FindObjectOfType<Popup_Confirm>();
        Assert.Equal(Text("en", "Info.LoadFromCloud"), Label(confirm, "Text"));
        confirm.OK();
        TestGame.RunUntil(InMenu);
        Assert.Equal(4321, Game.User.Light);
        Assert.Equal(progress, SecuredStorage.GetString("Save_MissionProgress"));
        Assert.Equal(MissionManager.MissionState.Closed, Game.Missions.GetSavedMissionState("BS_Story01"));

        Game.User.SetLight(1);
        OpenSettings().OnCloudLoadButtonClicked();
        GooglePlaySavedGamesManager.Instance.LoadSpanshotByName("LoF"); // the player picks the save in the picker
        Assert.Equal(4321, Game.User.Light);
        // Loading a snapshot applies the light at once and reports success on the status bar, then
        // reloads the menu through Loading Scene.
        Assert.Equal("Games Loaded: Success", SA_StatusBar.text);
        TestGame.RunUntil(() => Application.loadedLevelName == "Loading Scene");
        TestGame.RunUntil(InMenu);

        // A save from an older version, without the last four parts, restores the parts it has.
        string save = Path.Combine(TestGame.Cloud, "LoF.sav");
        // Rewrites LoF.sav with parts 0 to 33 only, since [..34] excludes 34, dropping light,
        // sunstones and the two flags.
        File.WriteAllBytes(save, StringByteConversion.GetBytes(string.Join("$", StringByteConversion.GetString(File.ReadAllBytes(save)).Split('$')[..34])));
        GooglePlaySavedGamesManager.Instance.LoadSpanshotByName("LoF");
        Assert.Equal(progress, SecuredStorage.GetString("Save_MissionProgress"));
        TestGame.RunUntil(() => Application.loadedLevelName == "Loading Scene");
        TestGame.RunUntil(InMenu);
        // The parts that were kept, such as the mission progress and the closed first mission, are
        // still restored.
        Assert.Equal(MissionManager.MissionState.Closed, Game.Missions.GetSavedMissionState("BS_Story01"));
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData(1L, 2L, "server")]
    [InlineData(5L, 5L, "local")]
    public void ACloudConflictKeepsTheNewerSaveAndTheLocalOneOnATie(long local, long server, string kept)
    {
        TestGame.Boot();
        // Snapshot bytes are just the text "local" or "server", so the file written shows which
        // side won.
        Func<string, long, GP_Snapshot> snapshot = (data, time) => new GP_Snapshot { meta = new GP_SnapshotMeta { Title = "LoF", LastModifiedTimestamp = time }, bytes = Encoding.UTF8.GetBytes(data) };
        // The conflict's constructor is not public; it is invoked by reflection with the local
        // snapshot first and the server one second.
        var conflict = (GP_SnapshotConflict)Activator.CreateInstance(typeof(GP_SnapshotConflict), BindingFlags.NonPublic | BindingFlags.Instance, null,
            new object[] { snapshot("local", local), snapshot("server", server) }, null);
        GooglePlaySavedGamesManager.ActionConflict(conflict);
        // The newer timestamp wins, and a tie keeps the local save: 1 against 2 keeps server, 5
        // against 5 keeps local.
        Assert.Equal(kept, File.ReadAllText(Path.Combine(TestGame.Cloud, "LoF.sav")));
    }

    [Fact]
    public void AudioVolumesApplyLiveAndAreKeptAfterLeavingTheSettings()
    {
        TestGame.BootToMenu("BS_Story01");
        AudioManager audio = AudioManager.Instance;
        // Defaults are 0.25 for music and 0.75 for effects, and the manager's second AudioSource
        // plays the menu music.
        Assert.Equal(0.25f, audio.MusicVolume);
        Assert.Equal(0.75f, audio.EffectsVolume);
        Assert.Contains("MainMenu", audio.GetComponents<AudioSource>()[1].clip.name);

        Screen_Settings settings = OpenSettings();
        Slide(settings, "MusicVolumeSlider", 0.6f, settings.OnMusicVolumeChanged);
        Slide(settings, "EffectsVolumeSlider", 0.3f, settings.OnEffectsVolumeChanged);
        // Volumes apply while sliding, and the music volume is stored under Settings_MusicVolume
        // once the settings are left.
        Assert.Equal(0.6f, audio.MusicVolume);
        LeaveSettings();
        Assert.Equal(0.6f, SecuredStorage.GetFloat("Settings_MusicVolume", 0f));

        TestGame.Boot(TestGame.Save, TestGame.Cloud);
        TestGame.RunUntil(InMenu);
        // After a restart on the same folders, both volumes come back.
        Assert.Equal(0.6f, AudioManager.Instance.MusicVolume);
        Assert.Equal(0.3f, AudioManager.Instance.EffectsVolume);
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData(0.1f, 0f, 0, false, false)]
    [InlineData(0.6f, 0.5f, 1, false, true)]
    [InlineData(1f, 1f, 2, true, true)]
    public void GraphicsSnapToThreeLevelsAChangeIsSavedAndAppliedAndSetsTheCameraEffects(float slid, float snapped, int quality, bool bloom, bool shockWave)
    {
        TestGame.BootToMenu("BS_Story01");
        Screen_Settings settings = OpenSettings();
        // The slider snaps to 0, 0.5 or 1: 0.1 gives 0 and quality 0, 0.6 gives 0.5 and quality 1,
        // and 1 gives 1 and quality 2.
        Slide(settings, "GraphicsSlider", slid, settings.OnGraphicsChanged);
        // UIProgressBar.current is still the graphics slider from Slide, so its value shows the
        // snap.
        Assert.Equal(snapped, UIProgressBar.current.value);
        LeaveSettings();
        Assert.Equal(snapped, SecuredStorage.GetFloat("Settings_Graphics", -1f));
        // The OK popup's view holds the Loading text, although Popup_OK.IsActive reports false.
        Assert.Equal(Text("en", "Info.Loading"), Label(Popup(), "Text"));
        Assert.False(Popup_OK.IsActive());
        // The applied level is read from QualitySettings' private static s_Level by reflection.
        Assert.Equal(quality, typeof(QualitySettings).GetField("s_Level", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));

        // The next scene's camera takes the saved level.
        GameObject camera = Object.Instantiate(Resources.Load<GameObject>("Scenes/MainMenu Scene/Camera"));
        Assert.Equal(bloom, camera.GetComponent<BloomEffect>().enabled && camera.GetComponent<Vignette>().enabled);
        Assert.Equal(shockWave, camera.GetComponent<ShockWave>().enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CzechInTheSettingsSwitchesTheTextsAndIsKept()
    {
        TestGame.BootToMenu("BS_Story01");
        Screen_Settings settings = OpenSettings();
        settings.transform.Find("LanguageSelection").gameObject.SetActive(true); // the language button's binding
        UIToggle.current = Child<UIToggle>(settings, "LanguageSelection/CzechToggle");
        UIToggle.current.value = true;
        settings.OnEnglishLanguageSelected(); // the English handler ignores the Czech toggle
        // After the English handler, the text is still English.
        Assert.Equal(Text("en", "Info.Loading"), LanguageManager.Instance.GetTextValue("Info.Loading"));
        settings.OnCzechLanguageSelected();
        // The two files must differ, or the Czech checks below could not tell the languages apart.
        Assert.NotEqual(Text("en", "Info.Loading"), Text("cs-CZ", "Info.Loading"));
        LeaveSettings();
        // Leaving the settings shows Loading in Czech and stores the language by name.
        Assert.Equal(Text("cs-CZ", "Info.Loading"), Label(Popup(), "Text"));
        Assert.Equal("Czech", SecuredStorage.GetString("Settings_Language"));

        // Labels are filled from code when their view opens: the settings show Czech when opened again.
        settings = OpenSettings();
        Assert.Equal(Text("cs-CZ", "Options.RestoreProgress"), Label(settings, "CloudLoadButton/Label"));

        TestGame.Boot(TestGame.Save, TestGame.Cloud);
        TestGame.RunUntil(InMenu);
        // After a restart the Czech text is loaded again.
        Assert.Equal(Text("cs-CZ", "Menu.ExitGame"), LanguageManager.Instance.GetTextValue("Menu.ExitGame"));
        // Changing only a volume after the restart keeps Czech.
        TestGame.RunUntil(TestGame.MenuShown);
        settings = OpenSettings();
        Slide(settings, "MusicVolumeSlider", 0.6f, settings.OnMusicVolumeChanged);
        LeaveSettings();
        Assert.Equal("Czech", SecuredStorage.GetString("Settings_Language"));
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>The OK popup, shown or hidden.</summary>
    private static Component Popup() { return (Component)typeof(Popup_OK).GetField("Screen", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }

    [Fact]
    public void GamepadMovesAndHidesTheCursorSelectsByDpadAndConfirmsWithA()
    {
        TestGame.BootToMenu("BS_Story01");
        // The cursor starts hidden.
        GameObject cursor = Object.FindObjectOfType<MouseGamepadController>().transform.Find("Cursor").gameObject;
        Assert.False(cursor.activeSelf);
        Engine.SetAxis("Horizontal", 1f);
        TestGame.Run(2f);
        Engine.SetAxis("Horizontal", 0f);
        Assert.True(cursor.activeSelf);
        // After 2 s of right stick the cursor shows and is pinned at the view's right edge,
        // orthographicSize × width / height, checked to 3 decimals.
        Assert.Equal(Camera.main.orthographicSize * Screen.width / Screen.height, cursor.transform.position.x, 3); // clamped to the view
        // 3.5 s without stick input hides the cursor again.
        TestGame.Run(3.5f);
        Assert.False(cursor.activeSelf);

        // A confirms on the open view: the intro hides.
        Press("Abutton");
        Assert.Null(Object.FindObjectOfType<Screen_Intro>());

        Screen_Settings settings = OpenSettings();
        // One d-pad step selects the cloud button first.
        Press("DpadY");
        GameObject cloudButton = settings.transform.Find("CloudLoadButton").gameObject;
        Assert.Same(cloudButton, UICamera.selectedObject);

        // The cursor over a widget's collider selects it, the stick moving on the frame after a d-pad step too.
        Engine.SetAxis("DpadY", 1f);
        // Each Engine.Frame advances one Host.Program.FRAME step, so each axis value here lasts
        // exactly one frame.
        Engine.Frame(Host.Program.FRAME);
        Engine.SetAxis("DpadY", 0f);
        UICamera.selectedObject = null;
        Engine.SetAxis("Horizontal", 1f);
        Engine.Frame(Host.Program.FRAME);
        Engine.SetAxis("Horizontal", 0f);
        cursor.transform.position = cloudButton.transform.position;
        Engine.Frame(Host.Program.FRAME);
        Assert.Same(cloudButton, UICamera.selectedObject);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FpsCounterShowsTheFrameRate()
    {
        TestGame.BootToMenu("BS_Story01");
        TestGame.Run(1f);
        string[] text = Object.FindObjectOfType<FPSCounter>().GetComponent<UILabel>().text.Split(' ');
        Assert.Equal("fps", text[1]);
        // After 1 s the label reads "<n> fps", and n must fall between 25 and 30 under the host's
        // frame step.
        Assert.InRange(int.Parse(text[0]), 25, 30);
    }

    [Fact]
    public void OnScreenLogPrintsColouredLinesKeepsWhatFitsAndEchoesToTheConsole()
    {
        TestGame.Boot();
        var console = new StringWriter();
        TextWriter stdout = Console.Out;
        // Console output is redirected into a StringWriter and restored in finally, so a failing
        // log call cannot leave it redirected.
        Console.SetOut(console);
        try
        {
            LG.Info("hello");
            LG.Warning("careful", printToConsole: false);
            // A hundred coloured lines overflow the overlay, pushing the earlier lines out.
            for (int i = 0; i < 100; i++) LG.Message("line " + i, "#00ff00ff");
        }
        finally { Console.SetOut(stdout); }

        // Info echoes to the console with a "[Log] ## " prefix, and the warning sent with
        // printToConsole false does not appear.
        Assert.Contains("[Log] ## hello", console.ToString());
        Assert.DoesNotContain("careful", console.ToString());
        GameObject overlay = GameObject.Find("_LG");
        Assert.NotNull(overlay.GetComponent<Canvas>());
        UnityEngine.UI.Text text = overlay.transform.Find("Text").GetComponent<UnityEngine.UI.Text>();
        Assert.EndsWith("<color=#00ff00ff>line 99</color>", text.text);
        Assert.DoesNotContain("hello", text.text);
        Assert.True(text.preferredHeight <= text.rectTransform.rect.height);
    }

    [Fact]
    public void LogToFileIsCompiledAwayWithoutItsDefineAndWritesTheFieldsWithIt()
    {
        TestGame.Boot();
        string logs = Path.Combine(Application.dataPath, "Logs");
        var power = new List<float> { 1.5f, 2f };
        LogToFile.LogTribeSpellPower("tribes", power);
        // Called directly in this build, the method writes no tribes.txt.
        Assert.False(File.Exists(Path.Combine(logs, "tribes.txt")));

        // A LOG_TO_FILE build keeps the call; invoked as such a build would.
        string data = Engine.DataPath;
        // Engine.DataPath is pointed at a new folder so the Logs file is fresh; it is restored in
        // finally.
        Engine.DataPath = TestGame.NewFolder();
        try
        {
            typeof(LogToFile).GetMethod("LogTribeSpellPower").Invoke(null, new object[] { "tribes", power });
            // Writes one entry per power, each preceded by a newline: the clan enum name for the
            // index, ": ", the value and "|". So 1.5 at index 0 gives "\n" + clan 0 + ": 1.5|";
            // "\r" is removed so line endings do not matter.
            Assert.Equal("\n" + (E_FireFlyClan)0 + ": 1.5|\n" + (E_FireFlyClan)1 + ": 2|", File.ReadAllText(Path.Combine(Application.dataPath, "Logs", "tribes.txt")).Replace("\r", ""));
        }
        finally { Engine.DataPath = data; }
    }

    [Fact]
    public void FlightDebugSwitchesMakeThePlayerInvincibleAndOverrideTheWeapon()
    {
        TestGame.Boot();
        GameObject weapon = Resources.Load<GameObject>("Prefabs/Weapons/EnemyWeapon");
        // The override is set before the wait, so the player spawned afterwards takes this prefab
        // as its weapon.
        FlightDebugController.LuciaWeaponOverride = weapon;
        TestGame.RunUntil(() => Object.FindObjectOfType<Player>() != null);
        Player player = Object.FindObjectOfType<Player>();
        Assert.Same(weapon, player.m_WeaponSettings.WeaponPrefab);

        float health = player.Health;
        FlightDebugController.PlayerInvencible = true;
        // While PlayerInvencible is set, damage leaves health unchanged; once it is cleared, 1
        // damage takes exactly 1 health.
        player.TakeDamage(1f);
        Assert.Equal(health, player.Health);
        FlightDebugController.PlayerInvencible = false;
        player.TakeDamage(1f);
        Assert.Equal(health - 1f, player.Health);
    }
}
