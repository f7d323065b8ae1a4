/*
 * Lists the story book's chapters and their events as label rows cloned from two hidden templates.
 * The rows are built on the first enable; later enables only refresh which event buttons are
 * enabled, from each event's Unlocked flag. Choosing an event, pressing the play button or a
 * MissionManager.DoBook request each leads to Screen_BookSpread. A handler added to the fade's
 * OnFadeInEnd removes itself and then tells that screen which event to play. The selected event
 * name and the DoBook completion callbacks are kept in fields between the request and the fade.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;
using Story;

public class Screen_BookChapterSelect : GUIScreen
{
    private GameObject chapterLineTemplate;
    private GameObject eventLineTemplate;
    private System.Action _Finished;
    
    /// <summary>
    /// Keyed by event name and built once, on the first enable.
    /// </summary>
    private Dictionary<string, UIButton> _EventButtons;
    private string _SelectedEventName = string.Empty;
    private Screen_BookSpread m_BookSpreadScreen;
 
    /// <summary>
    /// Looked up by screen name on first use, then cached.
    /// </summary>
    private Screen_BookSpread BookSpreadScreen
    {
        get
        {
            if (m_BookSpreadScreen == null)
            {
                m_BookSpreadScreen = (Screen_BookSpread)FindScreen ("Screen_BookSpread");
            }
            return m_BookSpreadScreen;
        }
    }

    public override string GetScreenName()
    {
        return "Screen_BookChapterSelect";
    }

    protected override void Awake()
    {
		base.Awake();
        // Templates are found by fixed child names under DragScroll/ScrollView, so renaming them
        // in the hierarchy breaks Awake.
        chapterLineTemplate = transform.FindChild("DragScroll").FindChild("ScrollView").FindChild("ChapterLine").gameObject;
        eventLineTemplate = transform.FindChild("DragScroll").FindChild("ScrollView").FindChild("EventLine").gameObject;
        chapterLineTemplate.SetActive(false);
        eventLineTemplate.SetActive(false);
        MissionManager.DoBook += OnDoBook;
    }

    protected override void OnDestroy()
    {
        MissionManager.DoBook -= OnDoBook;
        base.OnDestroy();
    }

    private void OnEnable()
    {
        if (_EventButtons == null)
        {
            _EventButtons = new Dictionary<string, UIButton>();
            // y is a running offset down the list. With chapter labels 40 high and event labels
            // 30, the first chapter sits at 0 and y becomes -40. Its events, each placed at y plus
            // the chapter label's height, land at 0 and -30 relative to the event template, and
            // the next chapter lands at -100.
            float y = 0;
            foreach (Book.Chapter chapter in Book.Get().Chapters)
            {
                GameObject row = Instantiate(chapterLineTemplate);
                row.transform.parent = chapterLineTemplate.transform.parent;
                row.transform.localScale = chapterLineTemplate.transform.localScale;
                row.transform.localPosition = chapterLineTemplate.transform.localPosition + new Vector3 (0, y, 0);
                row.name = "Chapter - " + chapter.Name;
                row.SetActive(true); 
                
                UILabel text = row.GetComponent<UILabel>();
                text.text = LanguageManager.Instance.GetTextValue(chapter.Name);
                y -= text.height;

                foreach (Book.Event bookEvent in chapter.Events)
                {
                    GameObject eventRow = Instantiate(eventLineTemplate);
                    eventRow.transform.parent = eventLineTemplate.transform.parent;
                    eventRow.transform.localScale = eventLineTemplate.transform.localScale;
                    eventRow.transform.localPosition = eventLineTemplate.transform.localPosition + new Vector3 (0, y + text.height, 0);
                    eventRow.name = bookEvent.Name;                    
                    eventRow.SetActive(true);

                    UILabel eventLabel = eventRow.GetComponent<UILabel>();
                    eventLabel.text = LanguageManager.Instance.GetTextValue(bookEvent.Name);
                    UIButton eventButton = eventRow.GetComponent<UIButton>();
                    // Every event gets a row, enabled once it is unlocked, as later enables expect.
                    eventButton.isEnabled = bookEvent.Unlocked;
                    // Add throws on a duplicate event name, so names must be unique across the
                    // whole book.
                    _EventButtons.Add(bookEvent.Name, eventButton);
                    y -= eventLabel.height;
                }
            }
        }
        else
        {
            // Indexing assumes the book has the same events as at the first build; an event added
            // since then has no row and throws here.
            foreach (Book.Chapter chapter in Book.Get().Chapters)
            {
                foreach (Book.Event bookEvent in chapter.Events)
                {
                    _EventButtons[bookEvent.Name].isEnabled = bookEvent.Unlocked;
                }
            }
        }
    }
    
    public void OnEventLineClicked()
    {
        // The row's object name holds the event name, not its localized text.
        UILabel label = UIButton.current.gameObject.GetComponent<UILabel>();
        _SelectedEventName = label.name;
        // Subscribed before the transition so the handler is in place when the fade-in ends.
        FadingScreen.FadeDelegate.OnFadeInEnd += EventLineClickedOnFadeInDelegate;
        StartTransition ("Screen_BookSpread");
    }

    private void EventLineClickedOnFadeInDelegate ()
    {
        FadingScreen.FadeDelegate.OnFadeInEnd -= EventLineClickedOnFadeInDelegate;
        BookSpreadScreen.PlayEvent(_SelectedEventName, true);
    }

    public void OnPlayButtonClicked()
    {
        // PlayIntro is called even when the first event is still locked and no switch happens.
        Game.PlayIntro(true);
        // Throws if the book has no chapters, or the first chapter has no events.
        if (Book.Get().Chapters[0].Events[0].Unlocked)
        {
            FadingScreen.FadeDelegate.OnFadeInEnd += PlayButtonClickedOnFadeInDelegate;
            SwitchTo ("Screen_BookSpread");
        }
    }

    public void OnBackButtonClicked()
    {
        // During these tutorial steps, Back goes to Map01_01_GreenMeadow instead of
        // Screen_StarMeadow.
        if (Tutorial.CurrentState == Tutorial.State.EquipStellisia_Equip ||
            Tutorial.CurrentState == Tutorial.State.EquipStellisia_Map ||
            Tutorial.CurrentState == Tutorial.State.PlayMission02)
        {
            StartTransition("Map01_01_GreenMeadow");
        }
        else
        {
            StartTransition("Screen_StarMeadow");
        }
    }

    private void PlayButtonClickedOnFadeInDelegate ()
    {
        FadingScreen.FadeDelegate.OnFadeInEnd -= PlayButtonClickedOnFadeInDelegate;
        BookSpreadScreen.PlayEvent(0, 0, true);
    }


    private void OnDoBook (Story.BookEvent bookEvent, System.Action BookDone)
    {
        _SelectedEventName = bookEvent.EventName;
        // Callbacks accumulate with += until the fade handler hands them to the book spread and
        // clears them.
        _Finished += BookDone;
        FadingScreen.FadeDelegate.OnFadeInEnd += EventLineOnDoBookFadeInDelegate;
        Book.UnlockEvent (bookEvent.EventName);
        StartTransition ("Screen_BookSpread");
    }

    private void EventLineOnDoBookFadeInDelegate ()
    {
        FadingScreen.FadeDelegate.OnFadeInEnd -= EventLineOnDoBookFadeInDelegate;
        BookSpreadScreen.PlayEvent(_SelectedEventName, false, _Finished);
		// Cleared after the hand-off so a later DoBook does not run these callbacks again.
		_Finished = null;
    }
}
