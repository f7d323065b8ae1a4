/*
 * Runs the in-mission interface. It exposes itself through the static Instance, routes HUD button
 * presses to the player, toggles the pause screen, and swaps the HUD for the score screen when the
 * mission succeeds or fails. Closing the score screen copies the run's score and pickups into
 * Game.MissionResult and ends the mission through the game. Handlers added in Awake and Start are
 * removed in OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class GuiGamePlayController : MonoBehaviour
{
    private const string SCREEN_REWARD = "Screen_Reward";
    private const string SCREEN_SCORE = "Screen_Score";
    private const string SCREEN_PAUSE = "Screen_Pause";
    private const string SPELL_INFO = "SpellInfo";

    [SerializeField] private UIPanel m_HUD;
    [SerializeField] private UIWidget m_PausedScreen;
    [SerializeField] private UIWidget m_ScoreScreen;

    public static GuiGamePlayController Instance;
    private bool m_WaitForFlyout;
    private FlightController.TimeModifier m_Pause;

    #region Unity

    private void Awake()
    {
        Instance = this;
        // These are static events, so they must be unhooked in OnDestroy or they would keep
        // calling into a destroyed component. Failure gets a second handler that switches the
        // music.
        ObjectiveManager.MissionSucceed   += OnMissionFinished;
        ObjectiveManager.MissionFailed += OnMissionFinished;
        ObjectiveManager.MissionFailed += PlayFailedMusic;
        m_HUD.gameObject.SetActive( true );
        m_PausedScreen.gameObject.SetActive( false );
        m_ScoreScreen.gameObject.SetActive( false );
        // By default the score screen waits for ShowScoreScreen's delay. ReturnToMainMenu clears
        // this flag, so a finish that follows shows the score screen at once.
        m_WaitForFlyout = true;
    }

    private void Start()
    {
        Singleton<Game>.Instance.ExitGame += OnBackButtonPressed;
    }

    public void OnDestroy()
    {
        Instance = null;
        // The game singleton may already be gone when this object is destroyed, so that
        // unsubscribe is guarded.
        if( Singleton<Game>.Instance != null )
        {
            Singleton<Game>.Instance.ExitGame -= OnBackButtonPressed;
        }

        ObjectiveManager.MissionSucceed    -= OnMissionFinished;
        ObjectiveManager.MissionFailed -= OnMissionFinished;
        ObjectiveManager.MissionFailed -= PlayFailedMusic;
    }

    private void OnMissionFinished()
    {
        if( Game.CurrentMission != null )
        {
            // Chosen elixirs are cleared whether the mission was won or lost.
            Game.CurrentMission.SelectedElixirs.Clear();
        }
        m_HUD.gameObject.SetActive( false );
        if( m_WaitForFlyout )
        {
            StartCoroutine( ShowScoreScreen() );
        }
        else
        {
            m_ScoreScreen.gameObject.SetActive( true );
        }
    }

    private void PlayFailedMusic()
    {
        Singleton<AudioManager>.Instance.PlayMusicTheme( Music.MusicTheme.MissionFailed );
    }

    public void CloseScoreScreen()
    {
        m_ScoreScreen.gameObject.SetActive( false );
        EndMission();
    }

    public void ReturnToMainMenu()
    {
        m_WaitForFlyout = false;
        FlightController.ObjectiveManager.MissionQuit();
    }

    private void EndMission()
    {
        // Records the run's totals for the game to claim later. Items, item unlocks and spell
        // parts are copied only when the player survived; otherwise those fields keep whatever
        // they already held.
        Game.MissionResult.HasSomethingToClaim = true;
        Game.MissionResult.EnemiesKilled = FlightController.ScoreManager.GetKilledCount();
        Game.MissionResult.GreenSpellCasts = FlightController.ScoreManager.GetGreenSpellCasts();
        Game.MissionResult.BlueSpellCasts = FlightController.ScoreManager.GetBlueSpellCasts();
        Game.MissionResult.LightForScore = FlightController.ScoreManager.GetLightReward();
        Game.MissionResult.CollectedLight = FlightController.PickupManager.PickedUpLight;
        Game.MissionResult.PlayerDead = FlightController.ObjectiveManager.PlayerDead;
        if( FlightController.ObjectiveManager.PlayerDead == false )
        {
            Game.MissionResult.PickedItemUnlocks = FlightController.PickupManager.PickedItemUnlocks;
            Game.MissionResult.PickedItems = FlightController.PickupManager.PickedItems;
            Game.MissionResult.PickedSpellParts = FlightController.PickupManager.PickedSpellParts;
        }
        Singleton<Game>.Instance.EndMission();
    }

    #endregion Unity

    #region Events

    public void OnBackButtonPressed()
    {
        // Each press flips the pause screen. Opening it adds a time modifier with value 0 and
        // keeps its handle in m_Pause, and closing removes that same handle. Opens and closes must
        // therefore alternate for the modifier to be lifted.
        m_PausedScreen.SetActiveSafe( !m_PausedScreen.gameObject.activeSelf );
        if( m_PausedScreen.gameObject.activeSelf )
            m_Pause = FlightController.AddTimeModifier( 0f, true, true );
        else
            FlightController.RemoveTimeModifier( m_Pause );
    }

    #endregion Events

    public void OnFireButtonPressed()
    {
        if( FlightController.ActorManager.Player != null )
        {
            FlightController.ActorManager.Player.StartFiring( 0f );
        }
    }

    /// <summary>
    /// The four spell buttons map to slots 0 through 3 in order.
    /// </summary>
    public void OnFirstSpell()
    {
        if( FlightController.ActorManager.Player != null )
        {
            FlightController.ActorManager.Player.CastSpell( 0 );
        }
    }

    public void OnSecondSpell()
    {
        if( FlightController.ActorManager.Player != null )
        {
            FlightController.ActorManager.Player.CastSpell( 1 );
        }
    }

    public void OnThirdSpell()
    {
        if( FlightController.ActorManager.Player != null )
        {
            FlightController.ActorManager.Player.CastSpell( 2 );
        }
    }

    public void OnFourthSpell()
    {
        if( FlightController.ActorManager.Player != null )
        {
            FlightController.ActorManager.Player.CastSpell( 3 );
        }
    }

    public void OnConsumeFirstElixirPressed()
    {
        if( FlightController.ActorManager != null && FlightController.ActorManager.Player != null )
        {
            // The elixir buttons use slots 0 and 1, and unlike the spell buttons they also check
            // that the actor manager exists.
            FlightController.ActorManager.Player.ElixirManager.ConsumeElixir( 0 );
        }
    }

    public void OnCosumeSecondElixirPressed()
    {
        if( FlightController.ActorManager != null && FlightController.ActorManager.Player != null )
        {
            FlightController.ActorManager.Player.ElixirManager.ConsumeElixir( 1 );
        }
    }

    public void RestartMission()
    {
        // The time scale is set back to 1 before loading, so the reloaded mission does not inherit
        // a changed scale.
        Time.timeScale = 1.0f;
        Singleton<Game>.Instance.LoadMission();
    }

    #region Tools

    private IEnumerator ShowScoreScreen()
    {
        // Waits one frame before reading the player, then one second more. WaitForSeconds counts
        // scaled time, so this delay stalls while Time.timeScale is 0.
        yield return null;
        Player player = FlightController.ActorManager.Player;

        bool playerDead = player == null || player.IsDead;

        yield return new WaitForSeconds( 1.0f );

        // On a first run where the player died, the mission restarts directly and the score screen
        // is not shown.
        if( Singleton<Game>.Instance.IsFirstRun && playerDead )
        {
            Singleton<Game>.Instance.LoadMission();
        }
        else
        {
            m_ScoreScreen.gameObject.SetActive( true );
        }
    }

    #endregion
}
