using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using System.Text;
using System.Linq;
using Soomla.Store;
using UnityEngine.SceneManagement;

/// <summary>
/// Main game class implementing Singleton pattern.
/// </summary>
public class Game : Singleton<Game>
{
    #region Constats and Enums

    /// <summary>
    /// Scene name for flight. This scene prepares up game scene.
    /// </summary>
    private const string FLIGHT_SCENE = "Flight Scene";
    /// <summary>
    /// Scene name for menus.
    /// </summary>
    private const string MENU_SCENE = "MainMenu Scene";
    /// <summary>
    /// Scene name for loading.
    /// </summary>
    private const string START_GAME_SCENE = "StartGame Scene";
    /// <summary>
    /// Scene name for loading screen.
    /// </summary>
    private const string LOADING_SCENE = "Loading Scene";

    /// <summary>
    /// Used as the maximum capacity of the cloud save builder, counted in characters, not bytes.
    /// </summary>
    private const int MAX_CLOUD_SAVE = 128000; //128 KiB 
    /// <summary>
    /// Must be the same character as SPLIT_SEPARATOR, because saves are joined with one and split
    /// with the other.
    /// </summary>
    private const string CLOUD_SEPARATOR = "$";
    private const char SPLIT_SEPARATOR = '$';

    #endregion
    #region Static fields

    /// <summary>
    /// Already loaded data for user.
    /// </summary>
    private User m_User = new User();

    /// <summary>
    /// Already loaded data for items.
    /// </summary>
    private Items m_Items = new Items();

    /// <summary>
    /// Already loaded data for herbalist worker.
    /// </summary>
    private Herbalist m_Herbalist = new Herbalist();

    /// <summary>
    /// Already loaded data for lightweaver worker.
    /// </summary>
    private Lightweaver m_Lightweaver = new Lightweaver();

    /// <summary>
    /// Already loaded data for clan hall worker.
    /// </summary>
    private ClanHall m_ClanHall = new ClanHall();
    
    /// <summary>
    /// Already loaded data for crystal vault worker.
    /// </summary>
    private CrystalVault m_CrystalVault = new CrystalVault();

    /// <summary>
    /// Already loaded data for the sage.
    /// </summary>
    private Sage m_Sage = new Sage();

    /// <summary>
    /// Already loaded data for the fenrenex.
    /// </summary>
    private FenreNex m_FenreNex = new FenreNex();

    /// <summary>
    /// Already loaded spell data.
    /// </summary>
    private SpellData m_Spells;

    /// <summary>
    /// Already loaded workers data.
    /// </summary>
    private WorkersData m_WorkerData;

    /// <summary>
    /// Already loaded game data.
    /// </summary>
    private ItemData m_ItemData;

     /// <summary>
    /// Already loaded shop data.
    /// </summary>
    private ShopData m_ShopData;

    /// <summary>
    /// Already loaded message data.
    /// </summary>
    private MessageData m_MessageData;

    /// <summary>
    /// Already loaded elixir craft data.
    /// </summary>
    private ElixirData m_ElixirData;

    /// <summary>
    /// Mission this game is meant for.
    /// </summary>
    private MissionConfig m_CurrentMission;

    /// <summary>
    /// Results of accomplished mission.
    /// </summary>
    private MissionResult m_MissionResult = new MissionResult();

    /// <summary>
    /// Tutoial data singleton.
    /// </summary>
    private Tutorial m_Tutorial;

    /// <summary>
    /// Data about played missions.
    /// </summary>
    private MissionManager m_Missions;

    /// <summary>
    /// Game achievements.
    /// </summary>
    private Achievements m_Achievements;

    /// <summary>
    /// Represents initial load into game, set to false on first mission load,
    /// since that is truly initial.
    /// </summary>
    private bool m_IsInitLoad = true;

    #endregion

    #region Editor fields

    /// <summary>
    /// First mission to be player after launch.
    /// </summary>
    [Header("GAME configuration:")]
    [SerializeField]
    private MissionConfig m_FirstMission;

    /// <summary>
    /// The game version. Can be changed during game build.
    /// </summary>
    [SerializeField]
    [Space(20)]
    private string m_GameVersion = string.Empty;

    /// <summary>
    /// Reference for intro object.
    /// </summary>
    [SerializeField]
    private UIPanel m_CompanyLogo;

    /// <summary>
    /// How long should the logo be displayed on the screen.
    /// </summary>
    [SerializeField]
    private float m_CompanyLogoDisplayTime;

    /// <summary>
    /// References to resources required in main APK on android.
    /// </summary>
    [SerializeField]
    [Space(10)]
    [Tooltip("References to resources required in main APK on android.")]
    public UnityEngine.Object[] RequiredResources;

    #endregion

    #region Static properties

    /// <summary>
    /// Gets user data.
    /// </summary>
    public static User User
    {
        get
        {
            return Singleton<Game>.Instance.m_User;
        }
    }

    /// <summary>
    /// Gets herblist data.
    /// </summary>
    public static Herbalist Herbalist
    {
        get
        {
            return Singleton<Game>.Instance.m_Herbalist;
        }
    }

    /// <summary>
    /// Gets lightweavers data.
    /// </summary>
    public static Lightweaver Lightweaver
    {
        get
        {
            return Singleton<Game>.Instance.m_Lightweaver;
        }
    }

    /// <summary>
    /// Gets clanhall data.
    /// </summary>
    public static ClanHall ClanHall
    {
        get
        {
            return Singleton<Game>.Instance.m_ClanHall;
        }
    }

    /// <summary>
    /// Gets crystalvault data.
    /// </summary>
    public static CrystalVault CrystalVault
    {
        get
        {
            return Singleton<Game>.Instance.m_CrystalVault;
        }
    }

    /// <summary>
    /// Gets the sage data.
    /// </summary>
    public static Sage Sage
    {
        get
        {
            return Singleton<Game>.Instance.m_Sage;
        }
    }

    /// <summary>
    /// Gets the fenrenex data.
    /// </summary>
    public static FenreNex FenreNex
    {
        get
        {
            return Singleton<Game>.Instance.m_FenreNex;
        }
    }

    /// <summary>
    /// Gets spell data.
    /// </summary>
    public static SpellData Spells
    {
        get
        {
            return GetSpells();
        }
    }

    /// <summary>
    /// Gets all available items in game.
    /// </summary>
    public static ItemData ItemData
    {
        get
        {
            return Singleton<Game>.Instance.m_ItemData;
        }
    }

    /// <summary>
    /// Gets crafting data.
    /// </summary>
    public static Items Items
    {
        get
        {
            return Singleton<Game>.Instance.m_Items;
        }
    }

    /// <summary>
    /// Gets data about played missions.
    /// </summary>
    public static MissionManager Missions
    {
        get
        {
            return Singleton<Game>.Instance.m_Missions;
        }
    }

    /// <summary>
    /// Gets worker level data.
    /// </summary>
    public static WorkersData WorkerLevels
    {
        get
        {
            return GetWorkerLevels();
        }
    }

    /// <summary>
    /// Gets shop data.
    /// </summary>
    public static ShopData ShopData
    {
        get
        {
            return GetShopData();
        }
    }

    /// <summary>
    /// Gets message data.
    /// </summary>
    public static MessageData Messages
    {
        get
        {
            return GetMessageData();
        }
    }

    /// <summary>
    /// Gets elixir craft data.
    /// </summary>
    public static ElixirData ElixirCraftData
    {
        get
        {
            return GetElixirData();
        }
    }

    /// <summary>
    /// Gets current mission objecjet. This is mission that should be loaded and played,
    /// and can be set only from outside game (e.g. from map - data in Herbalist application).
    /// </summary>
    public static MissionConfig CurrentMission
    {
        get
        {
            return Singleton<Game>.Instance.m_CurrentMission;
        }
        set
        {
            // LoadMission and LoadMissionCoroutine read this value, so it must be set before
            // LoadMission is called.
            Singleton<Game>.Instance.m_CurrentMission = value;
        }
    }

    /// <summary>
    /// Gets the data about accomplished mission.
    /// </summary>
    public static MissionResult MissionResult
    {
        get
        {
            return Singleton<Game>.Instance.m_MissionResult;
        }
    }

    /// <summary>
    /// Gets the tutorial data.
    /// </summary>
    public static Tutorial Tutorial
    {
        get
        {
            return Singleton<Game>.Instance.m_Tutorial;
        }
    }

    /// <summary>
    /// Gets the game version.
    /// </summary>
    public static string Version
    {
        get
        {
            return Singleton<Game>.Instance.m_GameVersion;
        }
    }

    /// <summary>
    /// Gets the game achievements.
    /// </summary>
    public static Achievements Achievements
    {
        get
        {
            return Singleton<Game>.Instance.m_Achievements;
        }
    }

    #endregion

    #region Instance properties

    /// <summary>
    /// Gets the date when game was played first time.
    /// </summary>
    public DateTime FirstRunDate  { get; private set; }

	/// <summary>
	/// Gets a value indicating whether this game instance is initial load,
    /// which means the first game with either no mission, or first mission
	/// in the game.
	/// </summary>
	public bool IsInitLoad
	{
	    get
	    {
	        return m_IsInitLoad;
	    }
	}

    /// <summary>
    /// Gets a value indicating whether this player played first ever game
    /// </summary>
    public bool IsFirstRun
    {
        get
        {
			// Needs m_FirstMission to be assigned and the mission manager to be created. The value
			// is true while the first mission's saved state is anything other than Closed.
			return Missions.GetSavedMissionState(m_FirstMission.name) != global::MissionManager.MissionState.Closed;
        }
    }

	/// <summary>
	/// Gets the asynch operation for main thread being suspended to load things.
	/// If this is not null, it should be loaded.
	/// </summary>
	public AsyncOperation LoadingOperation { get; private set; }
    #endregion

    /// <summary>
    /// State of the cancel input in the last update.
    /// </summary>
    private bool m_LastCancelState;

    /// <summary>
    /// Time for the next game update.
    /// </summary>
    private float m_NextUpdate;

    /// <summary>
    /// Flag whether the game data are initialized.
    /// </summary>
    private bool m_IsInitialized;

    /// <summary>
    /// Called once per press of Cancel, even before the game is initialized.
    /// </summary>
    public System.Action ExitGame;

    /// <summary>
    /// True from LoadMission until LoadMissionCoroutine finishes or stops.
    /// </summary>
    private bool m_MissionIsLoading;

    #region Overrides

    /// <summary>
    /// Called for repeated updating.
    /// </summary>
    public void Update()
    {
        bool cancel = Input.GetAxisRaw("Cancel") != 0.0f;
        // Fires only on the frame where Cancel changes from released to pressed, so holding the
        // key calls ExitGame once.
        if (cancel && !m_LastCancelState)
        {
            if (ExitGame != null)
            {
                ExitGame();
            }
        }
        m_LastCancelState = cancel;
        // The cancel edge is tracked before this check, so ExitGame works while data are still
        // loading. User and worker updates must not run before LoadGame has called their Init.
        if(!m_IsInitialized)
        {
            return;
        }
        User.Update();
        if (m_NextUpdate < Time.realtimeSinceStartup)
        {
            // Adding the interval instead of resetting it to now + 0.5 lets the slow updates catch
            // up. For example, if the first initialized frame is at 3.2 s, the frames that follow
            // each run a slow update (for 0, 0.5 … 3.0) until the next update time passes 3.2.
            m_NextUpdate += 0.5f;
            // Force slow updated (~once per 0.5 s).
            Herbalist.SlowUpdate();
            Lightweaver.SlowUpdate();
            ClanHall.SlowUpdate();
            CrystalVault.SlowUpdate();
            Sage.SlowUpdate();
            FenreNex.SlowUpdate();
        }          
    }

    /// <summary>
    /// Called during object creation.
    /// </summary>
    protected void Awake()
    {
        // A duplicate instance destroys itself before it subscribes to the cloud events or starts
        // services. OnDestroy checks the same condition, so a duplicate never tears down the
        // shared services.
        if (this != Instance)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this);
        LanguageManager.SetDontDestroyOnLoad();
        ServicePlatform.Initialize();
        ServiceCloud.Initialize();
        ServiceCloud.OnCloudLoadData += OnCloudLoadData;
        ServiceCloud.OnCloudSaveData += OnCloudSaveData;
        ServiceCloud.OnCloudConflict += OnCloudConflict;
        MouseGamepadController.Enabled = false;

        // Achievements are available only in main game
        m_Achievements = new Achievements();
    }

    /// <summary>
    /// Called in the first frame of game existence.
    /// </summary>
    protected void Start()
    {
        UnityEngine.Advertisements.Advertisement.Initialize("YOUR_ADS_GAME_ID");
        StartCoroutine(LoadGame());
    }

    #endregion

    /// <summary>
    /// Called after existence of the game.
    /// </summary>
    protected override void OnDestroy()
    {
        // Only the live instance owns the cloud subscriptions and the platform connection.
        if (this == Instance)
        {
            ServiceCloud.OnCloudLoadData -= OnCloudLoadData;
            ServiceCloud.OnCloudSaveData -= OnCloudSaveData;
            ServiceCloud.OnCloudConflict -= OnCloudConflict;
            ServicePlatform.Disconnect();
            ServiceCloud.Deinitialize();
            ServicePlatform.Deinitialize();
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Loads downloadable content
    /// </summary>
    private IEnumerator WaitForObb()
    {
        if (GooglePlayDownloader.RunningOnAndroid())
        {
            GooglePlayDownloader.DeleteOldObb();

            string expPath = GooglePlayDownloader.GetExpansionFilePath();
            if (expPath == null)
            {
                Debug.LogError("Unable to access storage to download additional game data!");
                Popup_OK.Show("Unable to access storage to download additional game data.", () => Application.Quit(), true, true);
                yield break;
            }
            else
            {
                int obbVersion = GooglePlayDownloader.GetObbVersion();
                string mainObbPath = GooglePlayDownloader.GetMainOBBPath(expPath, obbVersion);
                // Requests the download again every 0.5 s and keeps polling until the main OBB
                // path exists.
                while (mainObbPath == null)
                {
                    GooglePlayDownloader.FetchOBB();
                    yield return new WaitForSeconds(0.5f);
                    mainObbPath = GooglePlayDownloader.GetMainOBBPath(expPath, obbVersion);
                }
            }
        }

        // continue further initialization
        yield return 0;
    }

    /// <summary>
    /// Loads the game.
    /// </summary>
    /// <returns>IEnumerator waiting for loading initialization.</returns>
    private IEnumerator LoadGame()
    {
        // Have to call before checking inventory
        SoomlaStore.Initialize(new InAppIStoreAssets());

        // If starting directly in game via scene in editor, start music directly and skip game intro.
        if (Application.loadedLevelName == START_GAME_SCENE && m_CompanyLogo != null)
        {
            const float FADE_OUT_TIME = 0.3f;
            // The fade is placed at the end of the display time. For example, with a display time
            // of 2 s the logo stays fully visible for 1.7 s and then fades for 0.3 s.
            float hideTime = Time.realtimeSinceStartup - FADE_OUT_TIME + m_CompanyLogoDisplayTime;
            while(hideTime > Time.realtimeSinceStartup)
            {
                yield return null;
            }
            float hideProgress = 0;
            while(hideProgress < FADE_OUT_TIME)
            {
                hideProgress += Time.deltaTime;
                m_CompanyLogo.alpha = 1 - hideProgress / FADE_OUT_TIME;
                yield return null;
            }
            m_CompanyLogo.SetActiveSafe(false);
        }

        // Start here, allows version checking.
        MouseGamepadController.Enabled = true;
        // Waits while the version check is fetching or retrying after a connection error. Any
        // other state continues.
        while (Popup_CheckVersion.CheckProgress != Popup_CheckVersion.State.Disabled
            && (Popup_CheckVersion.CheckProgress == Popup_CheckVersion.State.Fetching
            || Popup_CheckVersion.CheckProgress == Popup_CheckVersion.State.ConnectionError))
        {
            yield return null;
        }
        // A wrong version stops initialization here. Nothing after this point runs.
        if (Popup_CheckVersion.CheckProgress == Popup_CheckVersion.State.WrongVersion)
        {
            yield break;
        }

        // Wait for language selection.
        while(Popup_LanguageSelect.CheckProgress == Popup_LanguageSelect.State.WaitingForUser)
        {
            yield return null;
        }

        // Android cannot handle everything in 1 pack, check if we have all assets ready.
        yield return StartCoroutine(WaitForObb());

        ServicePlatform.Connect();
        // Continues on failure as well, so the game still starts offline. Later cloud steps check
        // IsConnected.
        while(!ServicePlatform.IsConnected && !ServicePlatform.HasFailed)
        {
            yield return null;
        }

        ServiceAchievements.Load();
        LoadSettings();
        PlayDefaultMusic();

        // Load data
        m_ItemData = Resources.Load("ItemData") as ItemData;
        // Items and User are built from this data, so loading cannot go on without it.
        if (m_ItemData == null)
        {
            Debug.LogError("Unable to load game data.");
            Popup_OK.Show("Unable to load game data.", () => Application.Quit(), true, true);
            yield break;
        }

        string firstRun = SecuredStorage.GetString("Save_FirstRun", string.Empty);
        // Written with DateTime.ToString and read back with DateTime.TryParse, both in the current
        // culture. An unparsable value leaves FirstRunDate at DateTime.MinValue.
        if (!string.IsNullOrEmpty(firstRun))
        {
            DateTime firstRunDate;
            DateTime.TryParse(firstRun, out firstRunDate);
            FirstRunDate = firstRunDate;
        }
        else
        {
            // If not existing, this is the first run, otherwise should have the intro played.
            FirstRunDate = DateTime.UtcNow;
            SecuredStorage.SetString("Save_FirstRun", FirstRunDate.ToString());
            SecuredStorage.SetString("Settings_Language", Constants.Language.English.ToString());
        }

        // Must exist before IsFirstRun is read, because that property reads the mission manager.
        m_Missions = new MissionManager();

        m_Tutorial = new Tutorial();
        CrystalVault.Init();
        Items.Init(m_ItemData);
        // User is initialized after Items, with the same item data.
        User.Init(m_ItemData, false);
        Herbalist.Init();
        Lightweaver.Init();
        ClanHall.Init();
        Sage.Init();
        FenreNex.Init();

        Messages.Load();

        // Set only after every Init above, because Update starts calling User.Update and the slow
        // updates from this point on.
        m_IsInitialized = true;

        // Cloud is checked at the end of init in new profile
        bool cloadLoaded = false;
        // Cloud saves are offered only to a profile where IsFirstRun is true and the platform is
        // connected.
        if (IsFirstRun && ServicePlatform.IsConnected)
        {
            yield return StartCoroutine(TryToLoadFirstSaveFromCloud(result => cloadLoaded = result));

            // If the player accepted the cloud save, the scene selection below is skipped.
            if (cloadLoaded) yield break;
        }

        if (Application.loadedLevelName == FLIGHT_SCENE)
        {
            Debug.Log("Starting from flight scene -> trying to laod mission assigned to game.");
            LoadMission();
        }
        else if (Application.loadedLevelName == START_GAME_SCENE)
        {
                // In the first run the intro plays, and then the first mission loads straight
                // away, without the menu.
                if (IsFirstRun)
                {
                    // Setup for first game immediatelly.
                    CurrentMission = m_FirstMission;
                    PlayIntro(false);
                    LoadMission();
                }
                else
                {
                    // Exposed through LoadingOperation so the loading screen can track progress.
                    LoadingOperation = Application.LoadLevelAsync(MENU_SCENE);
                }
        }
    }

    /// <summary>
    /// Reports true only after the player accepts loading the first listed save. When no saves
    /// exist, done is never called and the caller keeps false.
    /// </summary>
    private IEnumerator TryToLoadFirstSaveFromCloud(Action<bool> done)
    {
        // start fethcing available games in cloud
        ServiceCloud.FetchAvailableSavedGames();
        while(!ServiceCloud.AvailableSavedGamesFetched)
        {
            yield return null;
        }

        if(ServiceCloud.AvailableSavedGames().Count > 0)
        {
            bool waitForPopupClosed = true;
            bool dialogResult = false;
            Popup_Confirm.Show(LanguageManager.Instance.GetTextValue("Info.LoadFromCloud"), result => { dialogResult = result; waitForPopupClosed = false; });

            while (waitForPopupClosed)
            {
                yield return null;
            }

            if (dialogResult)
            {
                // Always loads the first save returned by the service.
                ServiceCloud.LoadSavedGameByName(ServiceCloud.AvailableSavedGames()[0].Title);
                done(true);
            }
            else
            {
                done(false);
            }
        }
    }

    /// <summary>
    /// Loads the settings.
    /// </summary>
    private static void LoadSettings()
    {
        Singleton<AudioManager>.Instance.MusicVolume = SecuredStorage.GetFloat("Settings_MusicVolume",
            AudioManager.DEFAULT_MUSIC_VOLUME);
        Singleton<AudioManager>.Instance.EffectsVolume = SecuredStorage.GetFloat("Settings_EffectsVolume",
            AudioManager.DEFAULT_EFFECTS_VOLUME);


        // Enum.Parse throws ArgumentException if the stored name is not a Constants.Language
        // member.
        Constants.Language laguage = (Constants.Language)Enum.Parse(typeof(Constants.Language),
            SecuredStorage.GetString("Settings_Language", Constants.Language.English.ToString()));
        // Languages without a case here leave the current language unchanged.
        switch (laguage)
        {
            case Constants.Language.English:
                LanguageManager.Instance.ChangeLanguage("en");
                break;

            case Constants.Language.Czech:
                LanguageManager.Instance.ChangeLanguage("cs-CZ");
                break;
        }

        Screen_Settings.ApplyGraphicsSettings(SecuredStorage.GetFloat("Settings_Graphics", Constants.Settings.DEFAULT_LEVEL));
    }

    /// <summary>
    /// Starts movie, plays intro.
    /// </summary>
    /// <param name="enableCancelInput">How is player allowed to interrupt intro playing.</param>
    /// <returns>True, if player interupted intro by cancel.</returns>
    public static bool PlayIntro(bool enableCancelInput)
    {
        return Handheld.PlayFullScreenMovie("intro.mp4", Color.black,
                enableCancelInput ? FullScreenMovieControlMode.CancelOnInput : FullScreenMovieControlMode.Hidden,
                FullScreenMovieScalingMode.AspectFit);
    }

    /// <summary>
    /// Loads default music for main theme (menus or flight).
    /// </summary>
    private void PlayDefaultMusic()
    {
        // Any other scene keeps the music that is already playing.
        switch (Application.loadedLevelName)
        {
            case MENU_SCENE:
            case START_GAME_SCENE:
                Singleton<AudioManager>.Instance.PlayMusicTheme(Music.MusicTheme.MainMenu);
                break;
            case FLIGHT_SCENE:
                Singleton<AudioManager>.Instance.PlayMusicTheme(Music.MusicTheme.GreenShire);
                break;
        }
    }

    /// <summary>
    /// Loads mission and game to play that mission.
    /// </summary>
    internal void LoadMission()
    {
        // A second call during a load is ignored. The flag is cleared on every exit path of
        // LoadMissionCoroutine.
        if (m_MissionIsLoading)
        {
            return;
        }

        // Energy is charged only when a mission is set, the user has no unlimited energy and
        // IsFirstRun is false.
        if (CurrentMission != null && !User.NoEnergy && !IsFirstRun)
        {
            User.Energy -= CurrentMission.EnergyCost;
        }
        // Saved before the scene change, so the energy deduction is kept even if loading stops.
        User.Save();
        m_MissionIsLoading = true;
        StartCoroutine(LoadMissionCoroutine());
    }

    /// <summary>
    /// Coroutine loading mission and game to play that mission.
    /// </summary>
    /// <returns>Waiting for loading resources.</returns>
    private IEnumerator LoadMissionCoroutine()
    {
        // Start loadign screen
        LoadingOperation = null;
        // The loading scene replaces all current scenes first, and the two end-of-frame waits let
        // its objects appear and the old ones be destroyed before assets are unloaded.
        SceneManager.LoadScene(LOADING_SCENE, LoadSceneMode.Single);
        yield return new WaitForEndOfFrame();

        // Empty recalcing here forcefully, so dependencies between objects
        // belonng to different scenes are shredded.
        yield return new WaitForEndOfFrame();
        LoadingOperation = Resources.UnloadUnusedAssets();
        yield return LoadingOperation;

        // Then continue with Flight scene
        LoadingOperation = SceneManager.LoadSceneAsync(FLIGHT_SCENE, LoadSceneMode.Single);
        // The flight scene load has already started at this point, so the flight scene still loads
        // even when the mission is null.
        if (CurrentMission == null)
        {
            m_MissionIsLoading = false;
            // Cannot continue with null mission, probably log this error? Shouldn't happen.
            yield break;
        }
        yield return LoadingOperation;

        // Mute
        Singleton<AudioManager>.Instance.PlayMusicTheme(Music.MusicTheme.None);

        // Load background
        if (!string.IsNullOrEmpty(CurrentMission.Background))
        {
            // Backgrounds are looked up by name under a Resources "Backgrounds" folder. A missing
            // prefab logs an error and stops without one.
            GameObject background = Resources.Load<GameObject>("Backgrounds/" + CurrentMission.Background);
            if (background == null)
            {
                Debug.LogError("Mission " + CurrentMission.name + " has invalid background");
                m_MissionIsLoading = false;
                yield break;
            }

            Instantiate(background);
        }
        m_MissionIsLoading = false;
    }

    /// <summary>
    /// Returns from game to starting scene.
    /// </summary>
    internal void EndMission()
    {
        // Start loadign screen
        m_IsInitLoad = false;

        // Reload music
        Singleton<AudioManager>.Instance.PlayMusicTheme(Music.MusicTheme.MainMenu);

        // Cleared so the loading scene does not report the previous operation. LoadMenuCoroutine
        // assigns the menu load after a few frames.
        LoadingOperation = null;
        Application.LoadLevel(LOADING_SCENE);

        // Then continue with main menu
        StartCoroutine(LoadMenuCoroutine());
    }

    /// <summary>
    /// Coroutine loading main menu.
    /// </summary>
    /// <returns>Waiting for loading resources.</returns>
    private IEnumerator LoadMenuCoroutine()
    {
        yield return new WaitForEndOfFrame();

        // Empty recalcing here forcefully, so dependencies between objects
        // belonng to different scenes are shredded.
        yield return new WaitForEndOfFrame();
        // Runs between frame waits while only the loading scene is alive, so the old scene's
        // objects are no longer referenced.
        System.GC.Collect();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        LoadingOperation = Application.LoadLevelAsync(MENU_SCENE);
    }


    /// <summary>
    /// Gets the spells.
    /// </summary>
    /// <returns>The spells.</returns>
    private static SpellData GetSpells()
    {
        // Loaded on first access and cached. If the asset is missing, null is returned and the
        // load is tried again on the next access.
        if (Singleton<Game>.Instance.m_Spells == null)
        {
            Singleton<Game>.Instance.m_Spells = Resources.Load<SpellData>("SpellData");
            if (Singleton<Game>.Instance.m_Spells == null)
            {
                Debug.LogError("Cannot load spell data. Check that they exist.");
            }
            else
            {
                // Reading Spells here runs GetSpells again, which now finds the cached field. Load
                // therefore runs once for each successful load of the asset.
                Spells.Load();
            }
        }
        return Singleton<Game>.Instance.m_Spells;
    }

    /// <summary>
    /// Gets the worker levels.
    /// </summary>
    /// <returns>The worker levels.</returns>
    private static WorkersData GetWorkerLevels()
    {
        // Same lazy pattern as GetSpells: a missing asset logs, returns null and is retried on the
        // next access.
        if (Singleton<Game>.Instance.m_WorkerData == null)
        {
            Singleton<Game>.Instance.m_WorkerData = Resources.Load<WorkersData>("WorkerData");
            if (Singleton<Game>.Instance.m_WorkerData == null)
            {
                Debug.LogError("Cannot load worker data. Check that they exist.");
            }
        }
        return Singleton<Game>.Instance.m_WorkerData;
    }

    /// <summary>
    /// Gets the shop data.
    /// </summary>
    /// <returns>The shop data.</returns>
    private static ShopData GetShopData()
    {
        if (Singleton<Game>.Instance.m_ShopData == null)
        {
            Singleton<Game>.Instance.m_ShopData = Resources.Load<ShopData>("ShopData");
            if (Singleton<Game>.Instance.m_ShopData == null)
            {
                Debug.LogError("Cannot load shop data. Check that they exist.");
            }
        }
        return Singleton<Game>.Instance.m_ShopData;
    }

    /// <summary>
    /// Gets the message data.
    /// </summary>
    /// <returns>The message data.</returns>
    private static MessageData GetMessageData()
    {
        if (Singleton<Game>.Instance.m_MessageData == null)
        {
            Singleton<Game>.Instance.m_MessageData = Resources.Load<MessageData>("MessageData");
            if (Singleton<Game>.Instance.m_MessageData == null)
            {
                Debug.LogError("Cannot load message data. Check that they exist.");
            }
        }
        return Singleton<Game>.Instance.m_MessageData;
    }

    /// <summary>
    /// Gets the elixir data.
    /// </summary>
    /// <returns>The elixir data.</returns>
    private static ElixirData GetElixirData()
    {
        if (Singleton<Game>.Instance.m_ElixirData == null)
        {
            Singleton<Game>.Instance.m_ElixirData = Resources.Load<ElixirData>("ElixirData");
            if (Singleton<Game>.Instance.m_ElixirData == null)
            {
                Debug.LogError("Cannot load elixir drop data. Check that they exist.");
            }
        }
        return Singleton<Game>.Instance.m_ElixirData;
    }

    #region Cloud

    private void OnCloudLoadData(byte[] data)
    {
        string dataStr = StringByteConversion.GetString(data);
        // An empty save is rejected before anything is deleted, so the local data stay as they
        // were.
        if(string.IsNullOrEmpty(dataStr))
        {
            Debug.LogError("Can't load empty save");
            return;
        }
        // A stored value that contains the separator splits into extra fields and moves every
        // later field one place along.
        string[] loadedData = dataStr.Split(SPLIT_SEPARATOR);

        if(loadedData == null)
        {
            return;
        }

        // The cloud save holds exactly 38 fields, in the order OnCloudSaveData writes them: 2
        // counters, 6 equip slots, inventory, 9 worker values, 6 clan flags, 10 stored strings and
        // 4 user values. Adding a field means raising this count and keeping both methods in the
        // same order.
        if(loadedData.Length < 38) // just in case we forgot to add new value to the count as it incremented
        {
            Debug.LogWarning("## Save contains " + loadedData.Length + "values, which is less than expected! Probably from older version of game?");
            // The fields that a save from an older version lacks are read as empty ones.
            loadedData = (dataStr + new string(SPLIT_SEPARATOR, 38 - loadedData.Length)).Split(SPLIT_SEPARATOR);
        }

        // Every key is removed before the cloud values are written. A field that fails to parse or
        // is empty then leaves its key unset instead of keeping the local value.
        SecuredStorage.DeleteValue("Save_HasSave");
        SecuredStorage.DeleteValue("Save_EnergyCount");
        SecuredStorage.DeleteValue("Save_EquipWeapon");
        SecuredStorage.DeleteValue("Save_EquipCape");
        SecuredStorage.DeleteValue("Save_EquipRobe");
        SecuredStorage.DeleteValue("Save_EquipLantern");
        SecuredStorage.DeleteValue("Save_EquipAmulet");
        SecuredStorage.DeleteValue("Save_EquipRing");
        SecuredStorage.DeleteValue("Save_Inventory");
        SecuredStorage.DeleteValue("Save_HerbalistRank");
        SecuredStorage.DeleteValue("Save_HerbalistWork");
        SecuredStorage.DeleteValue("Save_ClanHallWork");
        SecuredStorage.DeleteValue("Save_ClanHallRank");
        SecuredStorage.DeleteValue("Save_ClanUnlocked_");
        SecuredStorage.DeleteValue("Save_LightweaverRank");
        SecuredStorage.DeleteValue("Save_LightweaverWork");
        SecuredStorage.DeleteValue("Save_UnlockedItems");
        SecuredStorage.DeleteValue("Save_MissionProgress");
        SecuredStorage.DeleteValue("Save_Messages");
        SecuredStorage.DeleteValue("Save_Spells");
        SecuredStorage.DeleteValue("Save_CrystalVaultRank");
        SecuredStorage.DeleteValue("Save_FenreNexRank");
        SecuredStorage.DeleteValue("Save_SageRank");
        SecuredStorage.DeleteValue("Save_PurchasedPacks");
        SecuredStorage.DeleteValue("Save_FirstRun");
        SecuredStorage.DeleteValue("Save_EnergyRefill");
        SecuredStorage.DeleteValue("Save_Book");
        SecuredStorage.DeleteValue("Save_ElixirDrop");
        SecuredStorage.DeleteValue("AllreadyDroped");

        // Fields are read by position, so each read below must sit at the same index as the
        // matching Append in OnCloudSaveData. Inserting or reordering one line shifts every later
        // field.
        int iterator = 0;
        int parsedInt = 0;

        // On a failed parse the key stays deleted. TryParse also leaves parsedInt at 0 in that
        // case.
        if (Int32.TryParse(loadedData[iterator++], out parsedInt))
        {
            SecuredStorage.SetInt("Save_HasSave", parsedInt);
        }

        parsedInt = 0;
        if (Int32.TryParse(loadedData[iterator++], out parsedInt))
        {
            SecuredStorage.SetInt("Save_EnergyCount", parsedInt);
        }

        SecuredStorage.SetString("Save_EquipWeapon", loadedData[iterator++]);
        SecuredStorage.SetString("Save_EquipCape", loadedData[iterator++]);
        SecuredStorage.SetString("Save_EquipRobe", loadedData[iterator++]);
        SecuredStorage.SetString("Save_EquipLantern", loadedData[iterator++]);
        SecuredStorage.SetString("Save_EquipAmulet", loadedData[iterator++]);
        SecuredStorage.SetString("Save_EquipRing", loadedData[iterator++]);
        SecuredStorage.SetString("Save_Inventory", loadedData[iterator++]);
        SecuredStorage.SetString("Save_HerbalistRank", loadedData[iterator++]);
        SecuredStorage.SetString("Save_HerbalistWork", loadedData[iterator++]);
        SecuredStorage.SetString("Save_ClanHallRank", loadedData[iterator++]);
        SecuredStorage.SetString("Save_ClanHallWork", loadedData[iterator++]);
        SecuredStorage.SetString("Save_LightweaverRank", loadedData[iterator++]);
        SecuredStorage.SetString("Save_LightweaverWork", loadedData[iterator++]);
        SecuredStorage.SetString("Save_CrystalVaultRank", loadedData[iterator++]);
        SecuredStorage.SetString("Save_FenreNexRank", loadedData[iterator++]);
        SecuredStorage.SetString("Save_SageRank", loadedData[iterator++]);

        bool parsedBool = false;
        // bool.TryParse ignores case, so the "True" and "False" text that StringBuilder.Append
        // writes for a bool reads back correctly. An empty padded field leaves the clan key unset.
        if (bool.TryParse(loadedData[iterator++], out parsedBool))
        {
            SecuredStorage.SetBool("Save_ClanUnlocked_" + E_FireFlyClan.Blue.ToString(), parsedBool);
        }

        parsedBool = false;
        if (bool.TryParse(loadedData[iterator++], out parsedBool))
        {
            SecuredStorage.SetBool("Save_ClanUnlocked_" + E_FireFlyClan.Cyan.ToString(), parsedBool);
        }

        parsedBool = false;
        if (bool.TryParse(loadedData[iterator++], out parsedBool))
        {
            SecuredStorage.SetBool("Save_ClanUnlocked_" + E_FireFlyClan.Green.ToString(), parsedBool);
        }

        parsedBool = false;
        if (bool.TryParse(loadedData[iterator++], out parsedBool))
        {
            SecuredStorage.SetBool("Save_ClanUnlocked_" + E_FireFlyClan.Purple.ToString(), parsedBool);
        }

        parsedBool = false;
        if (bool.TryParse(loadedData[iterator++], out parsedBool))
        {
            SecuredStorage.SetBool("Save_ClanUnlocked_" + E_FireFlyClan.Red.ToString(), parsedBool);
        }

        parsedBool = false;
        if (bool.TryParse(loadedData[iterator++], out parsedBool))
        {
            SecuredStorage.SetBool("Save_ClanUnlocked_" + E_FireFlyClan.Yellow.ToString(), parsedBool);
        }

        SecuredStorage.SetString("Save_UnlockedItems", loadedData[iterator++]);
        SecuredStorage.SetString("Save_MissionProgress", loadedData[iterator++]);
        SecuredStorage.SetString("Save_Messages", loadedData[iterator++]);
        SecuredStorage.SetString("Save_Spells", loadedData[iterator++]);
        SecuredStorage.SetString("Save_PurchasedPacks", loadedData[iterator++]);
        SecuredStorage.SetString("Save_FirstRun", loadedData[iterator++]);
        SecuredStorage.SetString("Save_EnergyRefill", loadedData[iterator++]);
        SecuredStorage.SetString("Save_Book", loadedData[iterator++]);
        SecuredStorage.SetString("Save_ElixirDrop", loadedData[iterator++]);
        SecuredStorage.SetString("AllreadyDroped", loadedData[iterator++]);

        // parsedInt is reset because TryParse overwrites it even on failure.
        parsedInt = 0;
        // The parse result is ignored here. An empty or invalid field sets the value to 0.
        Int32.TryParse(loadedData[iterator++], out parsedInt);
        User.SetLight(parsedInt);

        parsedInt = 0;
        Int32.TryParse(loadedData[iterator++], out parsedInt);
        User.SetSunStones(parsedInt);

        parsedBool = false;
        Boolean.TryParse(loadedData[iterator++], out parsedBool);
        if(parsedBool)
        {
            // The item is granted only when the balance is 0, so loading the same save again never
            // adds a second unit. A false flag never takes back an item the player already owns.
            if (StoreInventory.GetItemBalance("double_light") == 0)
            {
                StoreInventory.GiveItem("double_light", 1);
            }
        }

        parsedBool = false;
        Boolean.TryParse(loadedData[iterator++], out parsedBool);
        if(parsedBool)
        {
            if (StoreInventory.GetItemBalance("unlimited_energy") == 0)
            {
                StoreInventory.GiveItem("unlimited_energy", 1);
            }
        }

        // Apply changes
        User.Deinit();
        CrystalVault.Init();
        Items.Init(m_ItemData);
        User.Init(m_ItemData, false);
        Herbalist.Init();
        Lightweaver.Init();
        ClanHall.Init();
        Sage.Init();
        FenreNex.Init();

        Messages.Load();

        // A null mission with state Unknown tells every listener to refresh its whole view, not a
        // single mission.
        if (Missions.StateChanged != null)
        {
            Missions.StateChanged(null, MissionManager.MissionState.Unknown);
        }

        // Reload stage
        Application.LoadLevel(LOADING_SCENE);
        StartCoroutine(LoadMenuCoroutine());
    }

    private byte[] OnCloudSaveData()
    {
        int hasSave = SecuredStorage.GetInt("Save_HasSave", 0);
        int energyCount = SecuredStorage.GetInt("Save_EnergyCount", 0);
        string equipWeapon = SecuredStorage.GetString("Save_EquipWeapon", string.Empty);
        string equipCape = SecuredStorage.GetString("Save_EquipCape", string.Empty);
        string equipRobe = SecuredStorage.GetString("Save_EquipRobe", string.Empty);
        string equipLantern = SecuredStorage.GetString("Save_EquipLantern", string.Empty);
        string equipAmulet = SecuredStorage.GetString("Save_EquipAmulet", string.Empty);
        string equipRing = SecuredStorage.GetString("Save_EquipRing", string.Empty);
        string inventory = SecuredStorage.GetString("Save_Inventory", string.Empty);
        string herbalistRank = SecuredStorage.GetString("Save_HerbalistRank", string.Empty);
        string herbalistWork = SecuredStorage.GetString("Save_HerbalistWork", string.Empty);
        string clanHallRank = SecuredStorage.GetString("Save_ClanHallRank", string.Empty);
        string clanHallWork = SecuredStorage.GetString("Save_ClanHallWork", string.Empty);
        string lightweaverRank = SecuredStorage.GetString("Save_LightweaverRank", string.Empty);
        string lightweaverWork = SecuredStorage.GetString("Save_LightweaverWork", string.Empty);
        string crystalVaultRank = SecuredStorage.GetString("Save_CrystalVaultRank", string.Empty);
        string fenreNexRank = SecuredStorage.GetString("Save_FenreNexRank", string.Empty);
        string sageRank = SecuredStorage.GetString("Save_SageRank", string.Empty);
        bool blueUnlocked = SecuredStorage.GetBool("Save_ClanUnlocked_" + E_FireFlyClan.Blue.ToString(), false);
        bool cyanUnlocked = SecuredStorage.GetBool("Save_ClanUnlocked_" + E_FireFlyClan.Cyan.ToString(), false);
        bool greenUnlocked = SecuredStorage.GetBool("Save_ClanUnlocked_" + E_FireFlyClan.Green.ToString(), false);
        bool purpleUnlocked = SecuredStorage.GetBool("Save_ClanUnlocked_" + E_FireFlyClan.Purple.ToString(), false);
        bool redUnlocked = SecuredStorage.GetBool("Save_ClanUnlocked_" + E_FireFlyClan.Red.ToString(), false);
        bool yellowUnlocked = SecuredStorage.GetBool("Save_ClanUnlocked_" + E_FireFlyClan.Yellow.ToString(), false);
        string unlocked = SecuredStorage.GetString("Save_UnlockedItems", string.Empty);
        string missionProgress = SecuredStorage.GetString("Save_MissionProgress", string.Empty);
        string messages = SecuredStorage.GetString("Save_Messages", string.Empty);
        string spells = SecuredStorage.GetString("Save_Spells", string.Empty);
        string packs = SecuredStorage.GetString("Save_PurchasedPacks", string.Empty);
        string firstRun = SecuredStorage.GetString("Save_FirstRun", string.Empty);
        string energyRefill = SecuredStorage.GetString("Save_EnergyRefill", string.Empty);
        string book = SecuredStorage.GetString("Save_Book", string.Empty);
        string elixirDrop = SecuredStorage.GetString("Save_ElixirDrop", string.Empty);
        string alreadyDroped = SecuredStorage.GetString("AllreadyDroped", string.Empty);
        // These four values come from the live User object, not from storage, so unsaved changes
        // to them are included.
        int light = User.Light;
        int sunStones = User.SunStones;
        bool purchasedLightProduction = User.DoubleLight;
        bool purchasedUnlimitedEnergy = User.NoEnergy;


        // The builder starts at 1280 characters and may grow to MAX_CLOUD_SAVE characters. An
        // Append past that limit throws ArgumentOutOfRangeException.
        StringBuilder builder = new StringBuilder(1280, MAX_CLOUD_SAVE);
        // The order of the appends below defines the save format read by OnCloudLoadData. Every
        // value except the last is followed by one separator, which gives 38 fields.
        builder.Append(hasSave);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(energyCount);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(equipWeapon);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(equipCape);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(equipRobe);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(equipLantern);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(equipAmulet);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(equipRing);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(inventory);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(herbalistRank);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(herbalistWork);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(clanHallRank);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(clanHallWork);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(lightweaverRank);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(lightweaverWork);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(crystalVaultRank);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(fenreNexRank);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(sageRank);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(blueUnlocked);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(cyanUnlocked);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(greenUnlocked);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(purpleUnlocked);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(redUnlocked);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(yellowUnlocked);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(unlocked);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(missionProgress);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(messages);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(spells);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(packs);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(firstRun);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(energyRefill);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(book);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(elixirDrop);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(alreadyDroped);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(light);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(sunStones);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(purchasedLightProduction);
        builder.Append(CLOUD_SEPARATOR);
        builder.Append(purchasedUnlimitedEnergy);

        return StringByteConversion.GetBytes(builder.ToString());
    }

    private void OnCloudConflict(byte[] localData, byte[] cloudData)
    {
    }
    #endregion
}
