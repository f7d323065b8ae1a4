/*
 * Keeps the book's chapters and events, which are set up in the Unity inspector, and stores each
 * event's read and unlocked progress under the "Save_Book" key. Awake registers the single
 * instance, grabs its AudioSource and loads the saved progress. The static methods reach that
 * instance, so they work only after Awake has run. UnlockEvent and Save write the progress back,
 * and the audio helpers play an event's clip while the background music is paused.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class Book : MonoBehaviour
{
	[System.Serializable]
	public class SavedPage
	{
		public string Name;
		public bool Read;
		public bool Unlocked;
	}

	[System.Serializable]
	public class Page
	{
		public Sprite Image;
		public string Text;
		public float ImageStartTime;
		public float ImageEndTime;
		public float TextStartTime;
		public float TextEndTime;
		public float PageFadeOutTime;
		public float PageEndTime;
	}

	[System.Serializable]
	public class Event
	{
		/// <summary>
		/// These flags stay out of Unity serialization, so their values come only from Load and are
		/// written back by Save, matched by event name.
		/// </summary>
		[System.NonSerialized]
		public bool Unlocked;
		[System.NonSerialized]
		public bool Read;

		public string Name = string.Empty;
		public List<Page> Pages = new List<Page>();
		public AudioClip Audio;
	}

	[System.Serializable]
	public class Chapter
	{
		public string Name = string.Empty;
		public List<Event> Events = new List<Event>();
	}

	/// <summary>
	/// Awake sets this, and every static method goes through it, so any call made before a Book
	/// wakes hits a null reference.
	/// </summary>
	private static Book _Instance;
	protected AudioSource _AudioSource;

	public List<Chapter> Chapters = new List<Chapter>();

	public static Book Get()
	{
		return _Instance;
	}

	public static void UnlockEvent(string name)
	{
		Book book = Get();

		foreach(var chapter in book.Chapters)
		{
			foreach(var @event in chapter.Events)
			{
				// Every event with this name is unlocked, in any chapter. Save runs once for each
				// event that changes and does not run if the event is already unlocked.
				if(@event.Name != name)
					continue;

				if(!@event.Unlocked)
				{
					@event.Unlocked = true;
					book.Save();
				}
			}
		}
	}

	public static void PlayAudio(AudioClip clip)
	{
		_Instance._AudioSource.clip = clip;
		_Instance._AudioSource.Play();
		// The music stays paused while the clip plays, and StopAudio resumes it.
		Singleton<AudioManager>.Instance.PauseMusic();
	}

	public static void StopAudio()
	{
		_Instance._AudioSource.Stop();
		Singleton<AudioManager>.Instance.ContinueMusic();
	}

	public static bool IsAudioPlaying()
	{
		return _Instance._AudioSource.isPlaying;
	}

	public static float GetAudioPlayTime()
	{
		return _Instance._AudioSource.time;
	}

	private void Awake()
	{
		_Instance = this;
		_AudioSource = GetComponent<AudioSource>();

		Load();
	}

	public void Load()
	{
		string json = SecuredStorage.GetString("Save_Book", string.Empty);

		if(string.IsNullOrEmpty(json))
			return;

		// Saved entries are matched to events by name. Events with no entry keep their current
		// flags, and entries with no matching event are ignored.
		List<SavedPage> savedPages = JsonMapper.ToObject<List<SavedPage>>(json);

		if(savedPages == null)
			return;

		foreach(var savedPage in savedPages)
		{
			foreach(var chapter in Chapters)
			{
				foreach(var e in chapter.Events)
				{
					if(e.Name != savedPage.Name)
						continue;

					e.Read = savedPage.Read;
					e.Unlocked = savedPage.Unlocked;
				}
			}
		}
	}

	public void Save()
	{
		List<SavedPage> savedPages = new List<SavedPage>();

		foreach(var chapter in Chapters)
		{
			foreach(var e in chapter.Events)
			{
				// Events that are neither read nor unlocked are skipped, so only progress is
				// stored, and the whole list replaces the previous save.
				if(!e.Read && !e.Unlocked)
					continue;

				SavedPage page = new SavedPage
				{
					Name = e.Name,
					Read = e.Read,
					Unlocked = e.Unlocked
				};

				savedPages.Add(page);
			}
		}

		SecuredStorage.SetString("Save_Book", JsonMapper.ToJson(savedPages));
	}
}
