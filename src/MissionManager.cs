/*
 * Tracks saved progress for missions and story events in one list stored as JSON, and drives the
 * story by unlocking chapters and events as their requirements close. Setting a state saves it and
 * raises StateChanged if the state changed. It then re-runs CheckEvents, so one closed entry can
 * cascade into further unlocks. Narrator, book and scene-change events are handed to static
 * delegates together with a callback that closes the event when its presentation ends; clan
 * unlocks are applied and closed at once.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Story;

public class MissionManager
{
	/// <summary>
	/// The short field names are the keys LitJson writes to the save data, so renaming them stops
	/// existing saves from mapping onto these fields.
	/// </summary>
	public class SavedMission
	{
		public string Nm; // Mission unique id
		public MissionState St; // State of the mission
        public bool O1; // Objective 1 state (completed)
        public bool O2; // Objective 2 state (completed)
        public bool O3; // Objective 3 state (completed)
	}

	public enum MissionState
	{
		Unknown,
		Locked,
		Available,
		Finished,
		Closed,
        LightRequired
	}

	/// <summary>
	/// Receives the entry name and its new state, and is raised only when a state actually changes.
	/// </summary>
	public Action<string, MissionState> StateChanged;

	/// <summary>
	/// Set by the presentation code. Each delegate receives the event data and a callback to invoke
	/// when done, which closes the event. While a delegate is null, its events are not shown and
	/// stay Available.
	/// </summary>
	public static Action<NarratorEvent, Action> DoNarator;
	public static Action<BookEvent, Action> DoBook;
	public static Action<ChangeSceneEvent, GUIScreen.OnFadeDelegate> DoChangeScene;

	private Story.StoryData m_StoryData;
	private List<SavedMission> m_SavedMissions;
	/// <summary>
	/// Holds the composed chapter.event key of the event being started; the Check*Event methods
	/// read it when they build their callbacks.
	/// </summary>
	private string m_ActiveEventID;

	public MissionManager()
	{
		// Loads the story asset named StoryData from a Resources folder.
		m_StoryData = UnityEngine.Resources.Load<Story.StoryData>("StoryData");
		if (StateChanged != null)
		{
			StateChanged(null, MissionState.Unknown);
		}
	}

	public SavedMission GetSavedMission(string missionName)
	{
		foreach (SavedMission m in GetMissions())
		{
			if (m.Nm == missionName)
			{
				return m;
			}
		}
		return null;
	}

	public void CheckEvents()
	{
		foreach (Chapter chapter in m_StoryData.Chapters)
		{
			CheckChapter(chapter);
		}
	}

	public MissionState GetSavedMissionState(string missionName)
	{
		foreach (SavedMission m in GetMissions())
		{
			if (m.Nm == missionName)
			{
				return m.St;
			}
		}
		// A name that was never saved reports Unknown, which is never Closed, so it never
		// satisfies a requirement.
		return MissionState.Unknown;
	}

    public bool GetSavedMissionObjectives(string missionName, out bool firstObjective, out bool secondObjective, out bool thirdObjective)
    {
        foreach (SavedMission m in GetMissions())
        {
            if (m.Nm == missionName)
            {
                firstObjective = m.O1;
                secondObjective = m.O2;
                thirdObjective = m.O3;

                return true;
            }
        }
        // An unsaved mission reports false for all three objectives and returns false.
        firstObjective = false;
        secondObjective = false;
        thirdObjective = false;

        return false;
    }

    public void SetSavedMissionObjectives(string missionName, bool firstObjective, bool secondObjective, bool thirdObjective)
    {
        List<SavedMission> missions = GetMissions();

        bool found = false;
        foreach (SavedMission m in missions)
        {
            if (m.Nm == missionName)
            {
                found = true;
                m.O1 = firstObjective;
                m.O2 = secondObjective;
                m.O3 = thirdObjective;
            }
        }
        // Objectives can be stored only for a mission already saved through SetSavedMissionState;
        // otherwise nothing is written.
        if (found)
        {
            SaveMissions(missions);
        }
        else
        {
            UnityEngine.Debug.LogError("Attempt to set state for mission " + missionName +
                      ", which is not yet saved.");
        }
    }

    public void SetSavedMissionState(string missionName, MissionState state)
    {
        List<SavedMission> missions = GetMissions();

        bool found = false;
        bool change = false;
        // Every entry with this name is updated; the loop does not stop at the first match.
        foreach (SavedMission m in missions)
        {
            if (m.Nm == missionName)
            {
                if (m.St != state)
                {
                    change = true;
                    m.St = state;
                }
                found = true;
            }
        }
        // An unsaved name is added with the given state, which counts as a change.
        if (!found)
        {
            change = true;
            missions.Add(new SavedMission {Nm = missionName, St = state});
        }
        if (change)
        {
            SaveMissions(missions);
            if (StateChanged != null)
            {
                StateChanged(missionName, state);
            }
        }
		// This runs even when nothing changed and may call back into this method, so one close can
		// unlock a chapter, then its events, and so on until nothing new changes.
		CheckEvents();
    }

	private List<SavedMission> GetMissions()
	{
		// Storage is read and parsed on every call, so the returned list reflects the saved data;
		// edits to it persist only through SaveMissions.
		var serializedData = SecuredStorage.GetString("Save_MissionProgress", string.Empty);
        if (!string.IsNullOrEmpty(serializedData))
		{
		    m_SavedMissions = JsonMapper.ToObject<List<SavedMission>>(serializedData);
		}
		if (m_SavedMissions == null)
		{
			m_SavedMissions = new List<SavedMission>();
		}
		return m_SavedMissions;
	}

	private void SaveMissions(List<SavedMission> missions)
	{
		m_SavedMissions = missions;
        SecuredStorage.SetString("Save_MissionProgress", JsonMapper.ToJson(missions));
	}

	private void CheckChapter(Chapter chapter)
	{
		// Chapters share the saved list with missions and events, and each chapter is keyed by its
		// ID.
		SavedMission m = GetSavedMission(chapter.ID);
		if (m == null)
		{
			// An unsaved chapter becomes Available once its requirement is Closed; its events are
			// then checked in the CheckEvents run that this state change triggers, not here.
			MissionState requirementState = GetSavedMissionState(chapter.UnlockRequirement);
			if(requirementState == MissionState.Closed)
			{
				SetSavedMissionState(chapter.ID, MissionState.Available);
			}
			return;
		}
		else
		{
			// Finished, Closed and Locked chapters do not run their events.
			if(m.St != MissionState.Available)
				return;
		}

		foreach (var storyEvent in chapter.Events)
		{
			CheckEvent(chapter, storyEvent);
		}
	}

	private void CheckEvent(Chapter chapter, BaseEvent storyEvent)
	{
		// Events are keyed as the chapter ID, a dot and the event ID, so a requirement on another
		// event must name that composed key. Example: event E2 in chapter C1 is saved as C1.E2.
		SavedMission m = GetSavedMission(chapter.ID + "." + storyEvent.ID);
		if (m == null)
		{
			MissionState requirementState = GetSavedMissionState(storyEvent.UnlockRequirement);
			if(requirementState == MissionState.Closed)
			{
				SetSavedMissionState(chapter.ID + "." + storyEvent.ID, MissionState.Available);
			}			
			return;
		}
		else
		{
			// Only Available events run; a shown event stays Available until its callback closes
			// it.
			if(m.St != MissionState.Available)
				return;
		}

		// The active ID is the event being started; each callback keeps the ID it was given, so an
		// event shown while another is still open closes its own entry. A clan unlock has no
		// callback and closes at once.
		if (storyEvent.Type != Event.UnlockClan)
			m_ActiveEventID = chapter.ID + "." + storyEvent.ID;
		switch (storyEvent.Type)
		{
			case Event.Book:
				CheckBookEvent(storyEvent.BookEvent);
				break;
			case Event.Narrator:
				CheckNarratorEvent(storyEvent.NarratorEvent);
				break;
			case Event.ChangeScene:
				CheckChangeSceneEvent(storyEvent.ChangeSceneEvent);
				break;
            case Event.UnlockClan:
                CheckUnlockClanEvent(storyEvent.UnlockClanEvent);
                // A clan unlock has no presentation, so the event is closed right after the unlock
                // is applied.
                SetSavedMissionState(chapter.ID + "." + storyEvent.ID, MissionState.Closed);
                break;
		}
	}

	private void CheckNarratorEvent(NarratorEvent narratorEvent)
	{
		if (DoNarator == null)
		{
			return;
		}
		string eventID = m_ActiveEventID;
		DoNarator(narratorEvent, () => OnEventFinished(eventID));
	}

	private void CheckBookEvent(BookEvent bookEvent)
	{
		if (DoBook == null)
		{
			return;
		}
		string eventID = m_ActiveEventID;
		DoBook(bookEvent, () => OnEventFinished(eventID));
	}

	private void CheckChangeSceneEvent(ChangeSceneEvent changeSceneEvent)
	{
		if (DoChangeScene == null)
		{
			return;
		}
		string eventID = m_ActiveEventID;
		DoChangeScene(changeSceneEvent, () => OnEventFinished(eventID));
	}

    private void CheckUnlockClanEvent(UnlockClanEvent unlockClanEvent)
    {
        // Spell data is saved at once so the unlocked clan persists.
        Game.Spells.UnlockClan(unlockClanEvent.Clan);
	    Game.Spells.Save();
    }

	private void OnEventFinished(string eventID)
	{
		// Closing the event re-runs CheckEvents, which can make events that require this key
		// Available.
		SetSavedMissionState(eventID, MissionState.Closed);
	}
}
