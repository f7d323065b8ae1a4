/*
 * Serializable data for a story asset. A StoryData asset lists chapters, and each chapter lists
 * BaseEvent entries. Each event stores an ID, an unlock requirement string, a Type value and one
 * payload object for every event kind.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Story
{
    [Serializable]
    public class BaseEvent
    {
        public string ID;
        public string UnlockRequirement;

        public Event Type;
        /// <summary>
        /// Every payload is created up front by its field initializer, so each one is non-null on a
        /// BaseEvent built in code, whichever Type it carries.
        /// </summary>
        public BookEvent BookEvent = new BookEvent();
        public NarratorEvent NarratorEvent = new NarratorEvent();
        public ChangeSceneEvent ChangeSceneEvent = new ChangeSceneEvent();
        public UnlockClanEvent UnlockClanEvent = new UnlockClanEvent();
    }

    [Serializable]
    public class BookEvent
    {

        [SerializeField]
        public string EventName;
    }

    [Serializable]
    public class NarratorEvent
    {
        [SerializeField]
        public Popup_Narrator.Character Character;

        [SerializeField]
        public string LocalizationID;

        [SerializeField]
        public AudioClip Audio;
    }

    [Serializable]
    public class ChangeSceneEvent
    {
        [SerializeField]
        public string SceneName;
    }

    [Serializable]
    public class UnlockClanEvent
    {
        [SerializeField]
        public E_FireFlyClan Clan;
    }

    [Serializable]
    public class Chapter
    {
        [SerializeField]
        public string ID;

        [SerializeField]
        public string UnlockRequirement;

        /// <summary>
        /// Initialized so that a chapter created in code starts with an empty, non-null event list.
        /// </summary>
        [SerializeField]
        public List<BaseEvent> Events = new List<BaseEvent>();
    }

    [Serializable]
    public class StoryData : ScriptableObject
    {
        [SerializeField]
        public List<Chapter> Chapters = new List<Chapter>();
    }
}
