/*
 * Plays unlocked book events as timed pages in step with the event's audio, fading each page's
 * picture and caption in and out by the audio play time. PlayEvent turns an event into chapter and
 * event indices, marks it read, starts its audio and loads page 0 through StartPage. OnUpdate then
 * moves through the pages, goes on to the next event when reading to the end, and finally ends
 * playback. The three indices and _CurrentPage are -1 and null while idle, which the getters and
 * OnUpdate treat as nothing playing. Ending naturally or through the back button or a game exit
 * stops the audio, runs the collected _Finished callbacks once and returns to the chapter select
 * screen.
 */
using System;
using UnityEngine;
using SmartLocalization;

/// <summary>
/// This screen can play any number of events, which are defined in the book.
/// </summary>
public class Screen_BookSpread : GUIScreen
{
  // ------------------------------------------------------------------------
  // HELPERS

  public class Page
  {
    public UI2DSprite Image;
    public UILabel Text;

    /// <summary>
    /// Hides both widgets but keeps their sprite and text; OnEnable uses it so nothing from an
    /// earlier visit shows before the first page fades in.
    /// </summary>
    public void MakeInvisible()
    {
      this.Image.alpha = 0.0f;
      this.Text.alpha = 0.0f;
    }
  }

  protected Page _Page = new Page();

  // ------------------------------------------------------------------------
  // FIELDS

  protected GameObject _SkipButton;
  protected GameObject _BackButton;
  /// <summary>
  /// Null means idle and makes OnUpdate return at once; _NextPage decides during fade-out whether
  /// each widget fades.
  /// </summary>
  protected Book.Page _CurrentPage;
  protected Book.Page _NextPage;
  protected bool _ReadToEnd;
  protected System.Action _Finished;
  /// <summary>
  /// Each timer counts down from its appearance time to 0 once the audio reaches the start time;
  /// during fade-in, alpha is 1 - timer / appearance time.
  /// </summary>
  protected float _ImageTimer;
  protected float _TextTimer;
  /// <summary>
  /// The page's end time minus its start time, so start 2 s and end 3.5 s gives 1.5 s; zero makes
  /// the widget show at full alpha at once.
  /// </summary>
  protected float _ImageAppearanceTime;
  protected float _TextAppearanceTime;
  /// <summary>
  /// Set when the audio reaches the start time, not when alpha reaches 1.
  /// </summary>
  protected bool _ImageVisible;
  protected bool _TextVisible;
  /// <summary>
  /// All three are set together and reset together, so a chapter index of 0 or more means the
  /// getters can use the event and page indices.
  /// </summary>
  protected int _CurrentChapterIdx = -1;
  protected int _CurrentEventIdx = -1;
  protected int _CurrentPageIdx = -1;

  public override string GetScreenName() { return "Screen_BookSpread"; }

  // ------------------------------------------------------------------------
  // GAMEOBJECT

  protected override void Awake()
  {
    base.Awake();

    // A child named Picture, Text, SkipButton or BackButton that is missing makes these lookups
    // throw when the screen wakes.
    _Page.Image = transform.FindChild("Picture").GetComponent<UI2DSprite>();
    _Page.Text = transform.FindChild("Text").GetComponent<UILabel>();
    _SkipButton = transform.FindChild("SkipButton").gameObject;
    _BackButton = transform.FindChild("BackButton").gameObject;
  }

  /// <summary>
  /// Every activation starts idle and hidden, and only a PlayEvent call shows anything; ExitGame is
  /// removed again in OnDisable, so the handler is attached only while the screen is active.
  /// </summary>
  void OnEnable()
  {
    _CurrentChapterIdx = -1;
    _CurrentEventIdx = -1;
    _CurrentPageIdx = -1;
    _CurrentPage = null;
    _NextPage = null;
    _ReadToEnd = false;
    _ImageTimer = 0.0f;
    _TextTimer = 0.0f;
    _ImageVisible = false;
    _TextVisible = false;

    _SkipButton.SetActive(false);
    _BackButton.SetActive(false);

    _Page.MakeInvisible();

    Singleton<Game>.Instance.ExitGame += OnExitGame;
  }

  public void OnDisable()
  {
    Singleton<Game>.Instance.ExitGame -= OnExitGame;
  }

  //-------------------------------------------------------------------
  // GETTERS

  protected Book.Chapter CurrentChapter()
  {
    // Returns null while idle; CurrentEvent and CurrentPage build on it and then also return null,
    // but otherwise they index their lists without range checks.
    if (_CurrentChapterIdx >= 0)
      return Book.Get().Chapters[_CurrentChapterIdx];
    else
      return null;
  }

  protected Book.Event CurrentEvent()
  {
    Book.Chapter chapter = CurrentChapter();
    if (chapter != null)
      return chapter.Events[_CurrentEventIdx];
    else
      return null;
  }

  protected Book.Page CurrentPage()
  {
    Book.Event evt = CurrentEvent();
    if (evt != null)
      return evt.Pages[_CurrentPageIdx];
    else
      return null;
  }

  /// <summary>
  /// Null on the last page or while idle: with 3 pages and index 2, Count 3 is not greater than 3.
  /// </summary>
  protected Book.Page NextPage()
  {
    Book.Event evt = CurrentEvent();
    if (evt != null)
    {
      if (evt.Pages.Count > _CurrentPageIdx + 1)
        return evt.Pages[_CurrentPageIdx + 1];
      else
        return null;
    }
    else
    {
      return null;
    }
  }

  //-------------------------------------------------------------------
  // API

  /// <summary>
  /// This method plays a specific event.
  /// </summary>
  public bool PlayEvent(string name, bool readToEnd, System.Action Finished)
  {
    // Adds to the delegate instead of replacing it, so callbacks from several calls all run
    // together when playback ends, after which the field is cleared.
    _Finished += Finished;

    return PlayEvent(name, readToEnd);
  }

  /// <summary>
  /// This method plays a specific event.
  /// </summary>
  public bool PlayEvent(string name, bool readToEnd)
  {
    // Linear search over all chapters; the first event with a matching name wins even if it is
    // locked, and then the result is false; no match returns false and changes no state.
    for (int chapterIdx = 0; chapterIdx < Book.Get().Chapters.Count; ++chapterIdx)
    {
      Book.Chapter chapter = Book.Get().Chapters[chapterIdx];
      for (int eventIdx = 0; eventIdx < chapter.Events.Count; ++eventIdx)
      {
        Book.Event evt = chapter.Events[eventIdx];
        if (evt.Name == name)
          return PlayEvent(chapterIdx, eventIdx, readToEnd);
      }
    }

    return false;
  }

  /// <summary>
  /// This method plays a specific event.
  /// </summary>
  public bool PlayEvent(int chapterIdx, int eventIdx, bool readToEnd)
  {
    // A locked event changes nothing and returns false, so whatever was playing goes on.
    if (Book.Get().Chapters[chapterIdx].Events[eventIdx].Unlocked)
    {
      _CurrentChapterIdx = chapterIdx;
      _CurrentEventIdx = eventIdx;
      _CurrentPageIdx = 0;
      _ReadToEnd = readToEnd;

      _SkipButton.SetActive(false);
      _BackButton.SetActive(false);

      Book.Event evt = CurrentEvent();
      // Saving only when the flag changes means replaying an event does not write the book again.
      if (!evt.Read)
      {
        evt.Read = true;
        Book.Get().Save();
      }

      // Play sound
      Book.PlayAudio(CurrentEvent().Audio);

      StartPage();
    }
    else
    {
      return false;
    }

    return true;
  }

  /// <summary>
  /// This method starts a page
  /// </summary>
  protected void StartPage()
  {
    // A page with no image or no text leaves that widget's previous sprite or text and its alpha
    // in place; with the fade-out rule in OnUpdate, this lets an element carry over from the
    // previous page.
    Book.Page page = CurrentPage();
    if (page.Image != null)
    {
      _Page.Image.sprite2D = page.Image;
      _Page.Image.alpha = 0.0f;
    }
    if (!string.IsNullOrEmpty(page.Text))
    {
      _Page.Text.text = SmartLocalization.LanguageManager.Instance.GetTextValue(page.Text);
      _Page.Text.alpha = 0.0f;
    }

    _CurrentPage = page;
    _NextPage = NextPage();
    _ImageTimer = 0.0f;
    _TextTimer = 0.0f;
    _ImageAppearanceTime = _CurrentPage.ImageEndTime - _CurrentPage.ImageStartTime;
    _TextAppearanceTime = _CurrentPage.TextEndTime - _CurrentPage.TextStartTime;
    _ImageVisible = false;
    _TextVisible = false;
  }

  /// <summary>
  /// This method starts the next event
  /// </summary>
  protected bool StartNextEvent()
  {
    bool started = false;

    // Tries only the event right after this one: the next in this chapter, or the first of the
    // next chapter after the last. If that one is locked nothing starts and false is returned,
    // even if later events are unlocked.
    if (_CurrentEventIdx < CurrentChapter().Events.Count - 1)
    {
      if (PlayEvent(_CurrentChapterIdx, _CurrentEventIdx + 1, _ReadToEnd))
        started = true;
    }
    else
    {
      if (_CurrentChapterIdx < Book.Get().Chapters.Count - 1)
      {
        if (PlayEvent(_CurrentChapterIdx + 1, 0, _ReadToEnd))
          started = true;
      }
    }

    return started;
  }

  /// <summary>
  /// This method checks if there is a next event
  /// </summary>
  protected bool HasNextEvent()
  {
    // Picks the same event as StartNextEvent but only checks Unlocked, so the skip button shows
    // exactly when skipping can start an event.
    bool hasNextEvent = false;

    if (_CurrentEventIdx < CurrentChapter().Events.Count - 1)
    {
      if (Book.Get().Chapters[_CurrentChapterIdx].Events[_CurrentEventIdx + 1].Unlocked)
        hasNextEvent = true;
    }
    else
    {
      if (_CurrentChapterIdx < Book.Get().Chapters.Count - 1)
      {
        if (Book.Get().Chapters[_CurrentChapterIdx + 1].Events[0].Unlocked)
          hasNextEvent = true;
      }
    }

    return hasNextEvent;
  }

  //-------------------------------------------------------------------
  // UPDATE

  protected override void OnUpdate()
  {
    base.OnUpdate();

    if (_CurrentPage == null)
      return;

    // First phase: each widget waits for the audio to reach its start time, then its timer counts
    // down by frame time; the page end is checked only once both have started and both timers are
    // 0.
    if (!_ImageVisible || _ImageTimer > 0.0f || !_TextVisible || _TextTimer > 0.0f)
    {
      if (!_ImageVisible)
      {
        if (Book.GetAudioPlayTime() >= _CurrentPage.ImageStartTime)
        {
          _ImageVisible = true;
          _ImageTimer = _ImageAppearanceTime;
        }
      }
      else if (_ImageTimer > 0.0f)
      {
        _ImageTimer = Mathf.Max(0.0f, _ImageTimer - Time.deltaTime);
      }

      if (!_TextVisible)
      {
        if (Book.GetAudioPlayTime() >= _CurrentPage.TextStartTime)
        {
          _TextVisible = true;
          _TextTimer = _TextAppearanceTime;
        }
      }
      else if (_TextTimer > 0.0f)
      {
        _TextTimer = Mathf.Max(0.0f, _TextTimer - Time.deltaTime);
      }
    }
    else if ( Book.GetAudioPlayTime() >= CurrentPage().PageEndTime || !Book.IsAudioPlaying())
    {
      if (_CurrentPageIdx < CurrentEvent().Pages.Count - 1)
      {
        _CurrentPageIdx += 1;
        StartPage();
      }
      else if (!Book.IsAudioPlaying())
      {
        // With _ReadToEnd the next event is tried; if it is locked or missing, playback ends as if
        // not reading to the end.
        if (!_ReadToEnd || !StartNextEvent())
        {
          _CurrentChapterIdx = -1;
          _CurrentEventIdx = -1;
          _CurrentPageIdx = -1;
          _CurrentPage = null;

          // Stop audio
          Book.StopAudio();

          // Callbacks run here before the transition, while the back button waits for the fade-in
          // to end.
          if (_Finished != null)
          {
            _Finished();
            _Finished = null;
          }

          GUIScreen.StartTransition("Screen_BookChapterSelect");
        }
      }
    }

    // Restore faded opacities
    if (_CurrentPage != null)
    {
      // Before PageFadeOutTime, alpha follows the fade-in: with a 2 s appearance and 0.5 s left on
      // the timer, alpha is 1 - 0.5 / 2 = 0.75, and before the start time it stays 0.
      if (_CurrentPage.PageFadeOutTime > Book.GetAudioPlayTime())
      {
        if (_CurrentPage.Image != null)
        {
          if (_ImageAppearanceTime == 0.0f)
            _Page.Image.alpha = 1.0f;
          else
            _Page.Image.alpha = (_ImageVisible ? (1.0f - (_ImageTimer / _ImageAppearanceTime)) : 0.0f);
        }
        if (!string.IsNullOrEmpty(_CurrentPage.Text))
        {
          if (_TextAppearanceTime == 0.0f)
            _Page.Text.alpha = 1.0f;
          else
            _Page.Text.alpha = (_TextVisible ? (1.0f - (_TextTimer / _TextAppearanceTime)) : 0.0f);
        }
      }
      else
      {
        // After PageFadeOutTime, alpha falls linearly to 0 at PageEndTime. For example, with
        // fade-out at 8 s, end at 10 s and audio at 9 s, alpha is 0.5. An element fades out only
        // if the next page replaces it or there is no next page, so a shared image or text stays
        // on screen across pages. A page that fades out at its end time is gone at once.
        float fade = _CurrentPage.PageEndTime > _CurrentPage.PageFadeOutTime ? (_CurrentPage.PageEndTime - Book.GetAudioPlayTime()) / (_CurrentPage.PageEndTime - _CurrentPage.PageFadeOutTime) : 0.0f;
        if (_NextPage == null || _NextPage.Image != null)
          _Page.Image.alpha = fade;
        if (_NextPage == null || !string.IsNullOrEmpty(_NextPage.Text))
          _Page.Text.alpha = fade;
      }
    }
  }

  // ------------------------------------------------------------------------
  // CALLBACKS

  public void OnStoryAreaClicked()
  {
    // While idle only the back button is offered; otherwise a tap toggles: if back is hidden both
    // appear, with skip only when HasNextEvent, and if back is shown both hide.
    if (_CurrentChapterIdx < 0)
    {
      _SkipButton.SetActive(false);
      _BackButton.SetActive(true);
      return;
    }
    bool showButtons = !_BackButton.gameObject.activeSelf;
    _SkipButton.SetActive(showButtons && HasNextEvent());
    _BackButton.SetActive(showButtons);
  }

  public void OnSkipButtonClicked()
  {
    // The audio is stopped first, so if no next event starts, OnUpdate sees the stopped audio and
    // moves the current event on toward its end.
    Book.StopAudio();

    StartNextEvent();
  }

  public void OnBackButtonClicked()
  {
    _CurrentChapterIdx = -1;
    _CurrentEventIdx = -1;
    _CurrentPageIdx = -1;
    _CurrentPage = null;

    // Stop audio
    Book.StopAudio();

    // FadeEnded removes this subscription again, so the callbacks run once, after the transition's
    // fade-in completes.
    FadingScreen.FadeDelegate.OnFadeInEnd += this.FadeEnded;
    GUIScreen.StartTransition("Screen_BookChapterSelect");
  }

  private void FadeEnded()
  {
    FadingScreen.FadeDelegate.OnFadeInEnd -= this.FadeEnded;

    if (_Finished != null)
    {
      _Finished();
      _Finished = null;
    }
  }

  private void OnExitGame()
  {
    // Simulate Back-Button being clicked
    OnBackButtonClicked();
  }
}
