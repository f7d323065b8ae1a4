/*
 * A scene-level controller that shares its sibling managers and four container transforms through
 * static members, and merges time modifiers into Time.timeScale and audio pausing. Awake creates
 * the containers and caches the managers. The static members are therefore valid only after Awake
 * runs, and they are replaced when another instance wakes. Every add or remove of a time modifier
 * recomputes the product of all modifiers and combines their mute flags with OR. OnMissionFinished
 * tells each actor under the containers to leave and destroys it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public sealed class FlightController : MonoBehaviour
{
    /// <summary>
    /// Callers keep the returned instance, because RemoveTimeModifier finds it by reference.
    /// </summary>
    public class TimeModifier
    {
        public float Modifier;
        public bool MuteSound;
        public bool MuteMusic;
        public TimeModifier(float modifier, bool muteSound, bool muteMusic)
        {
            Modifier = modifier;
            MuteSound = muteSound;
            MuteMusic = muteMusic;
        }
        /// <summary>
        /// The private parameterless constructor leaves the three-argument constructor as the only
        /// public way to build one.
        /// </summary>
        TimeModifier() { }
    }

    #region Static Properties
        
        public static ActorManager ActorManager;
        public static InputManager InputManager;
        public static LootController LootController;
        public static App App;
        public static ScoreManager ScoreManager;
        public static ObjectiveManager ObjectiveManager;
        public static PickupManager PickupManager;

        static Transform _BulletContainer;
        public static Transform BulletContainer
        { get { return _BulletContainer; } }

        static Transform _ActorContainer;
        public static Transform ActorContainer
        { get { return _ActorContainer; } }

        static Transform _PathsContainer;
        public static Transform PathsContainer
        { get { return _PathsContainer; } }

        static Transform _DropContainer;
        public static Transform DropContainer
        { get { return _DropContainer; } }

    #endregion
        

    #region PrivateFunctions

        void Awake()
        {
            m_TimeModifiers = new List<TimeModifier>();
            // With the list still empty, this sets the time scale to 1 and resumes effects and
            // music.
            UpdateTime();

            _PathsContainer     = new GameObject("Paths").transform;
            _ActorContainer     = new GameObject("Actors").transform;
            _BulletContainer   = new GameObject("Bullets").transform;
            _DropContainer      = new GameObject("Drops").transform;

            ActorManager        = GetComponent<ActorManager>();
            InputManager        = GetComponent<InputManager>();
            LootController      = GetComponent<LootController>();
            ScoreManager        = GetComponent<ScoreManager>();
            ObjectiveManager    = GetComponent<ObjectiveManager>();
            PickupManager       = GetComponent<PickupManager>();
            App                 = GetComponent<App>();
        }

        void Start()
        {
        }

        void OnDestroy()
        {
            m_TimeModifiers = null;
            // Puts the time scale back to 1, so a modifier still in the list does not carry its
            // slowdown past this scene.
            Time.timeScale = 1;
        }

    #endregion


    #region Shared Static Functions
    
        static List<TimeModifier> m_TimeModifiers;
        /// <summary>
        /// Needs Awake to have created the list first.
        /// </summary>
        public static TimeModifier AddTimeModifier(TimeModifier modifier)
        {
            m_TimeModifiers.Add(modifier);
            UpdateTime();
            return modifier;
        }
        public static TimeModifier AddTimeModifier(float timeScale, bool muteSound, bool muteMusic)
        {
            return AddTimeModifier(new TimeModifier(timeScale, muteSound, muteMusic));

        }
        /// <summary>
        /// Removes any number of modifiers at once; a modifier not in the list is ignored. After
        /// OnDestroy the list is null and the call does nothing.
        /// </summary>
        public static void RemoveTimeModifier(params TimeModifier[] modifiers)
        {
            if (m_TimeModifiers == null)
                return;

            foreach (var m in modifiers)
            {
                m_TimeModifiers.Remove(m);
            }
            UpdateTime();
        }

        /// <summary>
        /// Modifiers of 0.5 and 0.5 give a time scale of 0.25, and adding a modifier of 0 pauses
        /// time. A single modifier asking for mute is enough to pause that audio.
        /// </summary>
        public static void UpdateTime()
        {
            float timeModifier = 1;
            bool muteSound = false, muteMusic = false;
            for (int index = m_TimeModifiers.Count - 1; index >= 0; index--)
            {
                timeModifier *= m_TimeModifiers[index].Modifier;
                muteSound |= m_TimeModifiers[index].MuteSound;
                muteMusic |= m_TimeModifiers[index].MuteMusic;
            }
            // Audio is touched only when an AudioManager exists, but the time scale is set either
            // way.
            if (AudioManager.Instance != null)
            {
                if (muteSound)
                {
                    AudioManager.Instance.PauseEffects();
                }
                else
                {
                    AudioManager.Instance.ContinueEffects();
                }
                
                if (muteMusic)
                {
                    AudioManager.Instance.PauseMusic();
                }
                else
                {
                    AudioManager.Instance.ContinueMusic();
                }

            }
            Time.timeScale = timeModifier;
        }

        void OnMissionFinished()
        {
            DoCleanup(_PathsContainer);
            DoCleanup(_BulletContainer);
            DoCleanup(_ActorContainer);
            DoCleanup(_DropContainer);
        }

        /// <summary>
        /// Goes through children from last to first, so a child detached during OnLeave does not
        /// shift those still to be visited. Children without an Actor are left in place.
        /// </summary>
        void DoCleanup(Transform holder)
        {
            if (holder != null)
            {
                int count = holder.childCount;
                for (int i = count - 1; i >= 0; --i)
                {
                    var actor = holder.GetChild(i).GetComponent<Actor>();
                    if (actor != null)
                    {
                        actor.OnLeave();
                        Destroy(actor.gameObject);
                    }
                }
            }
        }

    #endregion
}
