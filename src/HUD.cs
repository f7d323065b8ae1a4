/*
 * Keeps the persistent menu bar in step with the player and the current screen. The light,
 * sunstone and energy labels update from the user's change events and are refreshed on enable, and
 * a once-per-second Update shows the time to the next energy refill. ShowButtons runs at each
 * fade-in and picks which buttons appear for the active screen, while tutorial state changes
 * decide which buttons are enabled. The live instance is kept in a static field, and every static
 * member except ShowButtons and HideButtons needs a HUD to exist.
 */
using System;
using SmartLocalization;
using UnityEngine;

public class HUD : MonoBehaviour
{
    private const string ENERGY_REFILL_LABEL = "EnergyRefillLabel";

    [SerializeField] private string    m_SunstoneButtonScreen;
    [SerializeField] private UIButton  m_SettingsButton;
    [SerializeField] private UIButton  m_EquipButton;
    [SerializeField] private UIButton  m_BookButton;
    [SerializeField] private UILabel   m_LightLabel;
    [SerializeField] private UILabel   m_SunstoneLabel;
    [SerializeField] private UILabel   m_EnergyLabel;
    [SerializeField] private UILabel   m_EnergyRefillLabel;
    [SerializeField] private UI2DSprite m_EnergyLabelBar;
    [SerializeField] private UIButton  m_BackButton;
    [SerializeField] private UIButton  m_SunstoneButton;
    [SerializeField] private GameObject[] m_TutorialHighlight;
    [SerializeField] private GameObject m_InputDisableOverlay;

    [SerializeField]
    private UIWidget m_BottomRight;

    private float m_NextUpdate;

    private static HUD m_Instance;

    /// <summary>
    /// Write-only switch for m_InputDisableOverlay; it requires a live HUD.
    /// </summary>
    public static bool DisableInput
    {
        set{ m_Instance.m_InputDisableOverlay.SetActive( value );  }
    }

    #region Unity

    public void Awake()
    {
        m_Instance = this;
        Game.User.LightChanged      += OnLightChanged;
        Game.User.SunStonesChanged  += OnSunstonesChanged;
        Game.User.EnergyChanged     += OnEneryChanged;
        Tutorial.StateChanged       += OnTutorialStateChanged;
        FadingScreen.FadeDelegate.OnFadeInStart += OnFadeInStart;
    }

    public void Start()
    {
        // Runs the fade-in handler once, so the buttons match the first screen without waiting for
        // a fade.
        OnFadeInStart();
    }

    public void OnEnable()
    {
        // Pushes the current values into the labels each time the HUD is enabled, without waiting
        // for a change event.
        OnLightChanged( Game.User.Light );
        OnSunstonesChanged( Game.User.SunStones );
        OnEneryChanged( Game.User.Energy );
    }

    public void OnDestroy()
    {
        // The user outlives the scene; the game is gone only when the application quits.
        if( Singleton<Game>.Instance != null )
        {
            Game.User.LightChanged      -= OnLightChanged;
            Game.User.SunStonesChanged  -= OnSunstonesChanged;
            Game.User.EnergyChanged     -= OnEneryChanged;
        }
        Tutorial.StateChanged -= OnTutorialStateChanged;
        m_Instance = null;
        FadingScreen.FadeDelegate.OnFadeInStart -= OnFadeInStart;
    }

    public void Update()
    {
        if( m_NextUpdate < Time.realtimeSinceStartup )
        {
            // The counter starts at 0 and rises by one second per refresh, so at first it trails
            // the clock. If realtimeSinceStartup is 30.5 when the HUD appears, this block runs on
            // each of roughly the next 31 frames before settling to once per second.
            m_NextUpdate++;
            // The refill countdown is shown only while energy is below the maximum.
            m_EnergyRefillLabel.gameObject.SetActive( Game.User.Energy < Game.User.MaxEnergy );
            if( Game.User.Energy < Game.User.MaxEnergy )
            {
                m_EnergyRefillLabel.text = ( Game.User.NextEnergyRefill - DateTime.UtcNow ).ToString( false );
            }
        }
    }

    #endregion Unity

    public static UIWidget BottomRight()
    {
        // Requires a live HUD; with none, m_Instance is null and this call throws.
        return m_Instance.m_BottomRight;
    }

    #region Events
    public void OnBackButtonClicked()
    {
        // Each location screen returns to its region's map, the pack details screen returns to the
        // Sage screen, and Settings or Equip return to whatever screen was open before. The region
        // maps themselves and every other screen fall through to the default.
        switch( GUIScreen.ActiveScreenName )
        {
            case "Screen_StarMeadow"         :
            case "Map01_01_GreenMeadow"      :
            case "Map01_02_BerylCave"        :
            case "Map01_03_EvergreenForest"  :
            case "Map01_04_WhisperingMoors"  :
            case "Map01_05_HowlingMeadow"    : GUIScreen.StartTransition( "Map01_BerylShire" ); break;

            case "Map02_01_BlueTundra"       :
            case "Map02_02_AquamarineTower"  :
            case "Map02_03_IceSpiritPlanes"  :
            case "Map02_04_RainbowCave"      :
            case "Map02_05_SeaOfSnow"        : GUIScreen.StartTransition( "Map02_IndigoShire" ); break;

            case "Map03_01_LushMeadow"       :
            case "Map03_02_AshPlains"        :
            case "Map03_03_BurnedForest"     :
            case "Map03_04_RazorHills"       :
            case "Map03_05_AdamantiteFenrenex":
            case "Map03_06_CrystalMeadow"    : GUIScreen.StartTransition( "Map03_GreatWasteland" ); break;

            case "Screen_ShopPackDetails" : GUIScreen.StartTransition( "Screen_Sage" ); break;
            
            case "Screen_Settings"       :
            case "Screen_Equip"          : GUIScreen.StartTransition( GUIScreen.PreviousScreenName ); break;
                
            default:
                // During these tutorial steps, back leads to Map01_01_GreenMeadow instead of the
                // Star Meadow.
                if( Tutorial.CurrentState == Tutorial.State.EquipStellisia_Equip
                 || Tutorial.CurrentState == Tutorial.State.EquipStellisia_Map
                 || Tutorial.CurrentState == Tutorial.State.PlayMission02 )
                {
                    GUIScreen.StartTransition( "Map01_01_GreenMeadow" );
                }
                else
                {
                    GUIScreen.StartTransition( "Screen_StarMeadow" );
                }
                break;
        }
    }

    public void OnSettingsButtonClicked()
    {
        GUIScreen.StartTransition( "Screen_Settings" );
    }

    public void OnEquipButtonClicked()
    {
        GUIScreen.StartTransition( "Screen_Equip" );
    }

    public void OnBookClicked()
    {
        GUIScreen.StartTransition( "Screen_BookChapterSelect" );
    }
    #endregion Events

    public static void ShowButtons()
    {
        if( m_Instance == null )
        {
            return;
        }
        
        // The book button appears only on the Star Meadow. Settings and equip also appear on any
        // screen whose name starts with "Map".
        var showTopRightButtons = GUIScreen.ActiveScreenName == "Screen_StarMeadow";
        m_Instance.m_BookButton.SetActiveSafe      ( showTopRightButtons );
        showTopRightButtons = showTopRightButtons || GUIScreen.ActiveScreenName.StartsWith("Map");
        m_Instance.m_SettingsButton.SetActiveSafe  ( showTopRightButtons );
        m_Instance.m_EquipButton   .SetActiveSafe  ( showTopRightButtons );
        var showBackButton = GUIScreen.ActiveScreenName != "Screen_StarMeadow"
                          && GUIScreen.ActiveScreenName != "Map01_BerylShire"
                          && GUIScreen.ActiveScreenName != "Map02_IndigoShire"
                          && GUIScreen.ActiveScreenName != "Map03_GreatWasteland";
        // On screens other than Equip and Settings, two tutorial steps also hide the back button.
        if( GUIScreen.ActiveScreenName != "Screen_Equip" && GUIScreen.ActiveScreenName != "Screen_Settings" )
        {
            if( Tutorial.CurrentState == Tutorial.State.EquipStellisia_Map
             || Tutorial.CurrentState == Tutorial.State.PlayMission02 )
            {
                 showBackButton = false;
            }
        }
        m_Instance.m_BackButton    .gameObject.SetActive( showBackButton );
        // The sunstone button needs the game to exist and the Sage to be at rank 1 or higher. It
        // is hidden on the screen it leads to.
        m_Instance.m_SunstoneButton.SetActiveSafe( Singleton<Game>.Instance != null && Game.Sage.Rank > 0 && GUIScreen.ActiveScreenName != m_Instance.m_SunstoneButtonScreen );
    }

    public static void HideButtons()
    {
        if( m_Instance == null )
        {
            return;
        }

        // The sunstone button is not hidden here.
        m_Instance.m_BookButton.SetActiveSafe    ( false );
        m_Instance.m_SettingsButton.SetActiveSafe( false );
        m_Instance.m_EquipButton.SetActiveSafe   ( false );
        m_Instance.m_BackButton.SetActiveSafe    ( false );
    }

    public static bool OnControllerBack()
    {
        // Returns true when the back button was visible and its click handler ran. Returns false
        // when it was hidden, so the press is left to the caller.
        if( m_Instance.m_BackButton.gameObject.activeSelf )
        {
            m_Instance.OnBackButtonClicked();
            return true;
        }
        return false;
    }

    #region Events

    private void OnFadeInStart()
    {
        ShowButtons();
    }

    private void OnTutorialStateChanged()
    {
        DoTutorial();
    }

    private void DoTutorial()
    {
        // Menu buttons are fully usable only when the tutorial is unavailable or waiting for the
        // Sage. Equip, back and the map's missions open up in certain later steps, and back is
        // also enabled if the state changes while the settings screen is active. These flags
        // change only when the tutorial state does, and nothing in this class sets them at
        // startup.
        bool enabled = Tutorial.CurrentState == Tutorial.State.NotAvailable || Tutorial.CurrentState == Tutorial.State.WaitForSage;
        m_EquipButton.isEnabled = enabled || Tutorial.CurrentState == Tutorial.State.EquipStellisia_Map || Tutorial.CurrentState == Tutorial.State.PlayMission02 || Tutorial.CurrentState == Tutorial.State.PlayMission03;
        m_BookButton.isEnabled = enabled;
        m_SunstoneButton.isEnabled = enabled;
        m_BackButton.isEnabled = enabled || Tutorial.CurrentState == Tutorial.State.PlayMission02 || Tutorial.CurrentState == Tutorial.State.PlayMission03 || GUIScreen.ActiveScreenName == "Screen_Settings";
        Map_Small.MissionsEnabled = Tutorial.CurrentState == Tutorial.State.PlayMission02 || Tutorial.CurrentState == Tutorial.State.PlayMission03 || enabled;

        foreach ( var tutorialHighlight in m_TutorialHighlight )
        {
            // Highlights are shown only during the EquipStellisia_Map step.
            tutorialHighlight.SetActiveSafe( Tutorial.CurrentState == Tutorial.State.EquipStellisia_Map );
        }
    }

    private void OnLightChanged( Int32 newLightCount )
    {
        m_LightLabel.text = newLightCount.ToString();
    }

    private void OnSunstonesChanged( Int32 newSunStonesCount )
    {
        m_SunstoneLabel.text = newSunStonesCount.ToString();
    }

    private void OnEneryChanged( Int32 newEnergyCount )
    {
        // NoEnergy blanks the text. The float cast keeps the fill fractional: 3 of 5 energy gives
        // 0.6, where integer division would give 0.
        m_EnergyLabel.text  = Game.User.NoEnergy ? String.Empty : ( newEnergyCount + "/" + Game.User.MaxEnergy );
        m_EnergyLabelBar.fillAmount = (float)newEnergyCount / Game.User.MaxEnergy;
    }

    public void OnSunstoneButtonClicked()
    {
        GUIScreen.StartTransition( m_SunstoneButtonScreen );
    }

    public void OnPaseButtonClicked()
    {
        // The game quits only when the player confirms; declining leaves it running.
        Popup_Confirm.Show( LanguageManager.Instance.GetTextValue( "Menu.ExitGame" ), (confirmed) =>
        {
            if( confirmed )
            {
                Application.Quit();
            }
        } );
    }

    #endregion
}
