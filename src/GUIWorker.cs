/*
 * Shows one building on the Star Meadow screen for the game worker chosen in the inspector. Awake
 * binds the worker and finds the child widgets by name. OnEnable syncs the artwork and subscribes
 * to the worker's rank and upgrade-progress events, and OnDisable removes them again. The building
 * and selection sprites follow construction progress or rank, while Update refreshes the sign,
 * progress bar, timer label, craft icon and caption ten times a second.
 */
using System;
using SmartLocalization;
using UnityEngine;

public class GUIWorker : GUISelectable
{
    private const String BUILDING_IMAGE = "BuildingImage";
    private const String PROGRESS_BAR = "ProgressBar";
    private const String SIGN_LABEL = "SignLabel";
    private const String PROGRESS_BAR_LABEL = "ProgressBarLabel";
    private const String CRAFT_ICON = "CraftIcon";
    private const String CAPTION = "Caption";
    private const String TUTORIAL = "Tutorial";
    
    public WorkerType ActiveWorker;
    public string WorkerScreen;

    [HideInInspector]
    public RankedWorker Worker;

    private UI2DSprite       m_ProgressBar;
    private UILabel         m_SignLabel;
    private UILabel         m_ProgressBarLabel;
    private UI2DSprite       m_CraftIcon;
    private UILabel         m_Caption;
    private UI2DSprite       m_Tutorial;
    private UI2DSprite       m_BuildingImage;
    private UI2DSprite       m_SelectedImage;
    private Screen_StarMeadow m_StarMeadowScreen;
    private float           NextUpdate;

    protected override void Awake()
    {
        base.Awake();
        // With no worker assigned, Awake stops here and leaves Worker and every child widget
        // unset.
        if ( ActiveWorker == WorkerType.NOT_WORKER )
        {
            Debug.LogError( name + " does not have worker assigned." );
            return;
        }
        
        switch ( ActiveWorker )
        {
            case WorkerType.Herbalist: Worker = Game.Herbalist; break;
            case WorkerType.Lightweaver: Worker = Game.Lightweaver; break;
            case WorkerType.ClanHall: Worker = Game.ClanHall; break;
            case WorkerType.CrystalVault: Worker = Game.CrystalVault; break;
            case WorkerType.Sage: Worker = Game.Sage; break;
            case WorkerType.Fenrenex: Worker = Game.FenreNex; break;
        }
        
        // Only direct children are searched, and names must match exactly. A widget that isn't
        // found stays null.
        foreach ( Transform child in transform )
        {
            switch ( child.name )
            {
                case BUILDING_IMAGE :
                {
                    m_BuildingImage = child.GetComponent<UI2DSprite>();
                    break;
                }
                case PROGRESS_BAR  :
                {
                    m_ProgressBar = child.GetComponent<UI2DSprite>();
                    break;
                }
                case SIGN_LABEL    :
                {
                    m_SignLabel = child.GetComponent<UILabel>();
                    break;
                }
                case CRAFT_ICON    :
                {
                    m_CraftIcon = child.GetComponent<UI2DSprite>();
                    break;
                }
                case CAPTION:
                {
                    m_Caption = child.GetComponent<UILabel>();
                    break;
                }
				case TUTORIAL:
                {
                    m_Tutorial = child.GetComponent<UI2DSprite>();
                    break;
                }
            }
        }

        // The timer label sits under the progress bar, not directly under this object.
        m_ProgressBarLabel = m_ProgressBar.transform.FindChild( PROGRESS_BAR_LABEL ).GetComponent<UILabel>();
        m_SelectedImage    = m_BgrSelected.GetComponent<UI2DSprite>();
        m_StarMeadowScreen = GUIScreen.GetScreenFotChild( transform ).GetComponent<Screen_StarMeadow>();

        // The worker's name is a localization key, and the translated text is shown in upper case.
        m_SignLabel.text = LanguageManager.Instance.GetTextValue( Worker.WorkerData.Name ).ToUpper();
    }

    public void OnEnable()
    {
        // Syncs the images before subscribing, so they are current even if no event arrives.
        OnRankChanged();

        Worker.RankChanged += OnRankChanged;
        Worker.UpgradeProgressChanged += OnRankChanged;

        // Setting the next update to now makes the first Update refresh the progress widgets
        // straight away.
        NextUpdate = Time.realtimeSinceStartup;

        // The tutorial marker appears only at rank 0, when this worker's tutorial hasn't been
        // shown, missions are loaded and an upgrade is possible.
        if ( Worker.Rank == 0 && Worker.TutorialShown == false && Game.Missions != null && Worker.CanUpgrade(false))
        {
            m_Tutorial.SetActiveSafe(true);
            Worker.SetTutorial( true );
        }
    }

    public void OnDisable()
    {
        m_Tutorial.SetActiveSafe(false);
        Worker.RankChanged -= OnRankChanged;
        Worker.UpgradeProgressChanged -= OnRankChanged;
    }

    private void OnRankChanged()
    {
        if( Worker == null )
        {
            return;
        }
        
        if( Worker.IsBuilding )
        {
            // Progress is mapped onto the construction sprites. With 4 sprites, progress 0.6 gives
            // 2.4, which truncates to index 2, and progress 1.0 gives 4, which is clamped to 3.
            // The selection list is indexed the same way, so it needs at least as many entries.
            int level = (int)( Worker.BuildingProgress * Game.WorkerLevels.ConstructionLevels.Length );
            level = Mathf.Clamp( level, 0, Game.WorkerLevels.ConstructionLevels.Length - 1 );
            m_BuildingImage.sprite2D = Game.WorkerLevels.ConstructionLevels[ level ];
            m_SelectedImage.sprite2D = Game.WorkerLevels.ConstructionSelectionLevels[ level ];
        }
        else
        {
            // A rank past the last defined level leaves the previous sprites in place.
            if( Worker.Rank >= Worker.WorkerData.Levels.Count )
            {
                return;
            }
            m_BuildingImage.sprite2D = Worker.WorkerData.Levels[ Worker.Rank ].BuildingImage;
            m_SelectedImage.sprite2D = Worker.WorkerData.Levels[ Worker.Rank ].SelectionImage;
        }
    }

    public void OnWorkerClicked()
    {
        m_StarMeadowScreen.OpenButtons( this, m_BuildingImage.transform.parent, m_BuildingImage.depth - 1, WorkerScreen );
        m_Tutorial.SetActiveSafe( false );
    }

    public void Update()
    {
        if( NextUpdate < Time.realtimeSinceStartup )
        {
            // The schedule advances by a fixed 0.1 s instead of restarting from the current time.
            // After a stall, Update therefore refreshes on consecutive frames until the schedule
            // catches up with the clock.
            NextUpdate += 0.1f;
            UpdateProgress();
        }
    }

    private void UpdateProgress()
    {
        // The sign is visible only from rank 1 upward.
        m_SignLabel.gameObject.SetActive( Worker.Rank > 0 );

        if( Worker.IsBuilding )
        {
            m_ProgressBar.gameObject.SetActive( true );
            m_ProgressBar.fillAmount = Worker.BuildingProgress;
            m_ProgressBarLabel.text = ( Worker.BuildingEnd - DateTime.UtcNow ).ToString( false );

            m_CraftIcon.gameObject.SetActive( false );
            m_Caption.gameObject.SetActive( true );
            // While building, the caption shows the level under construction, one above the
            // current rank.
            m_Caption.text = string.Format( LanguageManager.Instance.GetTextValue( "Menu.Item.Level" ), Worker.Rank + 1 );
        }
        else if( Worker.IsWorking )
        {
            m_ProgressBar.gameObject.SetActive( true );
            // While working, the fill comes from the work's start and completion times, and the
            // craft icon shows the worker's current work image.
            m_ProgressBar.fillAmount = Worker.WorkCompleteTime.Progress( Worker.WorkStartTime );
            m_ProgressBarLabel.text = ( Worker.WorkCompleteTime - DateTime.UtcNow ).ToString( false );
            
            m_CraftIcon.gameObject.SetActive( true );
            m_CraftIcon.sprite2D = Worker.WorkImage;

            m_Caption.gameObject.SetActive( false );
        }
        else
        {
            // When neither building nor working, the bar, icon and caption are all hidden, which
            // leaves at most the sign.
            m_ProgressBar.gameObject .SetActive( false );
            m_CraftIcon  .gameObject.SetActive( false );
            m_Caption    .gameObject.SetActive( false );
        }
    }
}
