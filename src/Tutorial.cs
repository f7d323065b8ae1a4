using System;

/// <summary>
/// Works out the tutorial step from saved mission states, building ranks and equipped gear, and is
/// re-run on every related change.
/// </summary>
public class Tutorial
{
    public enum State
    {
        Finished,
        EquipStellisia_Map, //Mission01.TutStart - not complete, Show message 'Equip stellisia
        EquipStellisia_Equip, //On Equip, Show message 'Go to Map'
        PlayMission02,//Mission01.TutStart completed; Show message 'PlayMission02'
        OpenFloatingIslands,//never set; Screen_StarMeadow keeps the map button enabled up to here
        BuildLightweaver,//Mission01.Story1 completed; Show message 'Build Lightweaver'
        SpeedUpLightweaver,//8 minutes pass - Message 'Speed up building'
        VisitLighrweaver,//Lightweaver built, Star show Message 'Visit Lightweaver'
        PlayMission03,//Lightweaver mission 02; that unlock mission 'Visit sage'
        WaitForSage,//Hide 'Visit sage' message, until Sage will be unlocked from Map
        FenrenexTutorialShown,//never set; Screen_StarMeadow keeps the Fenrenex closed before it and opens the Sage after it
        BuildSage,//Lightweaver mission 03; Show 'Build Sage'
        NotAvailable = Finished, None = Finished, Completed = Finished,//the screens' names for "no tutorial step"
    }

    public const string Story1 = "BS_Story01";
    public const string Story2 = "Tutorial.3";
    public const string VisitLightweaverMission = "TutOpenLightweaver";
    public const string Story3 = "BS_Story03";
    public const string VisitSageMission = "01-02-BerylCave.BerylCave01";

    public static Action StateChanged;

    /// <summary>
    /// Every assignment raises StateChanged, even when the value is unchanged.
    /// </summary>
    static State m_CurrentState = State.Finished;
    public static State CurrentState
    {
        get { return m_CurrentState; }
        private set
        {
            m_CurrentState = value;

            if (StateChanged != null)
            {
                StateChanged();
            }
        }
    }

    /// <summary>
    /// The state is computed immediately so listeners get the current step at construction.
    /// </summary>
    public Tutorial()
    {
        Game.Missions.StateChanged += OnMissionsChanged;
        Game.Lightweaver.RankChanged += OnWorkerChanged;
        Game.Sage.RankChanged += OnWorkerChanged;
        Game.User.Equip.EquipChanged += OnEquipChanged;
        FadingScreen.FadeDelegate.OnFadeInStart += OnScreenFade;
        UpdateState();
    }

    void UpdateState()
    {
        MissionManager.MissionState mission1State = Game.Missions.GetSavedMissionState(Story1);
        MissionManager.MissionState mission2State = Game.Missions.GetSavedMissionState(Story2);
        MissionManager.MissionState mission3State = Game.Missions.GetSavedMissionState(VisitLightweaverMission);
        MissionManager.MissionState mission4State = Game.Missions.GetSavedMissionState(Story3);
        MissionManager.MissionState mission5State = Game.Missions.GetSavedMissionState(VisitSageMission);

        // Story1 is finished or closed but Story2 is not yet closed or finished: the player must equip a
        // weapon and then play mission 02.
        if ((mission1State == MissionManager.MissionState.Closed || mission1State == MissionManager.MissionState.Finished) &&
            (mission2State != MissionManager.MissionState.Closed && mission2State != MissionManager.MissionState.Finished))
        {
            if (Game.User.Equip.Weapon == null)
            {
                //Wait until player equip stellisia
                //if ActiveScreen is equip screen ask to return
                if (GUIScreen.ActiveScreenName == "Screen_Equip")
                {
                    CurrentState = State.EquipStellisia_Equip;
                }
                else
                {
                    CurrentState = State.EquipStellisia_Map;
                }
            }
            else
            {
                //finish mission 02
                CurrentState = State.PlayMission02;

                // Once a weapon is equipped, BS_Story01_Tut is closed.
                Game.Missions.SetSavedMissionState("BS_Story01_Tut", MissionManager.MissionState.Closed);
            }
        }
        else if (mission2State == MissionManager.MissionState.Closed && mission3State != MissionManager.MissionState.Closed)
        {
            // Rank 0 means the Lightweaver is not built yet; IsBuilding separates waiting from not
            // started.
            if (Game.Lightweaver.Rank == 0)
            {
                if (Game.Lightweaver.IsBuilding)
                {
                    //Wait until Lightweaver complete
                    CurrentState = State.SpeedUpLightweaver;
                }
                else
                {
                    //call to build Lightweaver
                    CurrentState = State.BuildLightweaver;
                }
            }
            else
            {
                CurrentState = State.VisitLighrweaver;
            }
        }
        else if (mission3State == MissionManager.MissionState.Closed && mission4State != MissionManager.MissionState.Closed)
        {
            CurrentState = State.PlayMission03;
        }
        else if (mission4State == MissionManager.MissionState.Closed && mission5State != MissionManager.MissionState.Closed)
        {
            CurrentState = State.WaitForSage;
        }
        else if (mission5State == MissionManager.MissionState.Closed)
        {
            // After the sage mission closes, the tutorial ends once the Sage is building or has a
            // rank above 0.
            if (!Game.Sage.IsBuilding && Game.Sage.Rank == 0)
            {
                CurrentState = State.BuildSage;
            }
            else
            {
                CurrentState = State.Finished;

                //Unsuscribe
                Game.Missions.StateChanged -= OnMissionsChanged;
                Game.Lightweaver.RankChanged -= OnWorkerChanged;
                Game.Sage.RankChanged -= OnWorkerChanged;
                Game.User.Equip.EquipChanged -= OnEquipChanged;
                FadingScreen.FadeDelegate.OnFadeInStart -= OnScreenFade;
                //Tutorial finished.
            }
        }
    }

    void OnMissionsChanged(string missionName, MissionManager.MissionState missionState)
    {
        UpdateState();
    }

    void OnWorkerChanged()
    {
        UpdateState();
    }

    void OnEquipChanged(Item item, Item.Category category)
    {
        UpdateState();
    }

    void OnScreenFade()
    {
        UpdateState();
    }
}
