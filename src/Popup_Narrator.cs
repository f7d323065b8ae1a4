/*
 * Displays one narrator dialog popup through a static instance that Awake sets.
 * MissionManager.DoNarator events become localized text and are passed to Show. Show picks the
 * side label or the centered label by character, turns on only the matching sprite, queues the
 * close callback, activates the popup and starts ShowText. ShowText hides everything, plays the
 * clip, may wait, then reveals the matching label and close button. Closing deactivates the
 * object, and OnDisable then schedules Closed, which runs the queued callbacks once.
 */
using System;
using System.Collections;
using UnityEngine;
using NarratorEvent = Story.NarratorEvent;

public class Popup_Narrator : View
{
    public enum Character
    {
        None, // khong co nhan vat trong dialog
        Narrator,
        Miamy,
    }

    [Serializable]
    public class PopupNarratorConfig
    {
        public Character Character;
        public GameObject Sprite;
    }

    private const string LEFT_GROUP = "LeftGroup";
    private const string LEFT_TEXT = "LeftText";
    private const string LEFT_CHARACTER = "LeftCharacter";

    private const string RIGHT_GROUP = "RightGroup";
    private const string RIGHT_TEXT = "RightText";
    private const string RIGHT_CHARACTER = "RightCharacter";

    private const string LEFT_CLOSE_BUTTON = "LeftCloseButton";
    private const string RIGHT_CLOSE_BUTTON = "RightCloseButton";

    [SerializeField]
    private UILabel m_Text;
    [SerializeField]
    private UILabel m_TextCenter;
    [SerializeField]
    private UIButton m_CloseButton;
    [SerializeField]
    private UIButton m_CloseButtonCenter;

    public PopupNarratorConfig[] Config;

    /// <summary>
    /// Static Show dereferences this, so Awake must have run before any Show call.
    /// </summary>
    private static Popup_Narrator m_Screen;
    /// <summary>
    /// Multicast: each Show with a callback adds to it, so callbacks from several lines all run on
    /// the next close.
    /// </summary>
    private Action m_Closed;

    protected override void OnConfirm()
    {
        Close();
    }

    private void Awake()
    {
        m_Screen = this;
        // Starts hidden; the event subscription survives deactivation because only OnDestroy
        // removes it.
        gameObject.SetActive(false);
        MissionManager.DoNarator += OnDoNarrator;
    }
    public void OnDestroy()
    {
        MissionManager.DoNarator -= OnDoNarrator;
    }

    public static void Show(Character character, string text, AudioClip showAudio, Action ClosedAction = null, bool showCloseButton = false)
    {
        // None means no speaker, so the centered label is used; sprites whose Character is not
        // None are all turned off.
        if (character == Character.None)
        {
            m_Screen.m_TextCenter.text = text;
        }
        else
        {
            m_Screen.m_Text.text = text;
        }

        foreach (var config in m_Screen.Config)
        {
            config.Sprite.SetActiveSafe(config.Character == character);
        }
        if (ClosedAction != null)
        {
            m_Screen.m_Closed += ClosedAction;
        }
        m_Screen.gameObject.SetActive(true);
        // Unity cannot start a coroutine on an inactive object, so the object is activated first.
        // A line still waiting out its delay is stopped, so it cannot show over this one.
        m_Screen.StopAllCoroutines();
        m_Screen.StartCoroutine(m_Screen.ShowText(character, showAudio, showCloseButton));
    }

    private IEnumerator ShowText(Character character, AudioClip audio, bool showCloseButton)
    {
        m_Screen.m_Text.SetActiveSafe(false);
        m_Screen.m_TextCenter.SetActiveSafe(false);
        m_Screen.m_CloseButton.gameObject.SetActive(false);
        m_Screen.m_CloseButtonCenter.gameObject.SetActive(false);

        // Example: Miamy with a clip waits 1 second before the text appears; a null clip or None
        // shows it at once.
        float delay = 1;
        if (audio == null || character == Character.None)
        {
            delay = 0;
        }

        Singleton<AudioManager>.Instance.PlayOneShot(audio);

        yield return new WaitForSeconds(delay);

        m_Screen.m_Text.SetActiveSafe(character != Character.None);
        m_Screen.m_TextCenter.SetActiveSafe(character == Character.None);
        m_Screen.m_CloseButton.gameObject.SetActive(showCloseButton && character != Character.None);
        m_Screen.m_CloseButtonCenter.gameObject.SetActive(showCloseButton && character == Character.None);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnDisable()
    {
        if (m_Closed == null)
            return;
        // Checked here and again in Closed, because the list may already be cleared by then.
        Invoke("Closed", 0.01f);
    }

    void Closed()
    {
        if (m_Closed == null)
            return;
        var closed = m_Closed;
        // Cleared before invoking, so a callback that calls Show and adds a new callback keeps it
        // for the next close.
        m_Closed = null;
        closed();
    }

    private void OnDoNarrator(NarratorEvent narratorEvent, Action popupClosed)
    {
        var text = SmartLocalization.LanguageManager.Instance.GetTextValue(narratorEvent.LocalizationID);
        // Narrator events always ask for the close button.
        Show(narratorEvent.Character, text, narratorEvent.Audio, popupClosed, true);
    }
}
