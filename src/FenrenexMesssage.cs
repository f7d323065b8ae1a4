/*
 * Holds one configurable in-game message with display and completion conditions and a reward. Its
 * read and received flags are runtime-only and not serialized. Changing either flag through Read
 * or GiveReward raises MessagesChanged so that listeners can refresh.
 */
using System;
using UnityEngine;

[Serializable]
public class FenrenexMesssage
{
    public string                   ID;
    public MessageType              Type = MessageType.Simple;
    public Sprite                   Image;
    public Vector2                  ImageSize;
    public string                   Caption;
    public string                   Text;
    public bool                     HideWhenRead = true;

    public Condition                DisplayConditions;
    public Condition                CompleteConditions;
    public Reward                   Reward;

    public string                   ScreenToOpen; //Screen prefab opens when clicked and message isnt done

    public Action                   MessagesChanged;

    [NonSerialized]
    public bool                     IsRecieved;

    [NonSerialized]
    bool                            m_IsRead;

    public bool IsRead
    {
        get { return m_IsRead; }
        set { Read(value); }
    }

    /// <summary>
    /// Raises MessagesChanged only when the value actually changes, so assigning the same value
    /// twice notifies nobody.
    /// </summary>
    void Read(bool value)
    {
        if (m_IsRead == value)
        {
            return;
        }

        m_IsRead = value;

        if (MessagesChanged != null)
        {
            MessagesChanged();
        }
    }

    /// <summary>
    /// Does nothing once received or while CompleteConditions are unmet. The flag is set before
    /// Reward.Give, so a repeat call after a success returns early.
    /// </summary>
    internal void GiveReward()
    {
        if (IsRecieved)
        {
            return;
        }

        if (!CompleteConditions.IsMet())
        {
            return;
        }

        IsRecieved = true;

        Reward.Give();

        if (MessagesChanged != null)
        {
            MessagesChanged();
        }
    }

    /// <summary>
    /// Returns true when DisplayConditions fail, or when the message is both read and received,
    /// unless ShowRead is set and HideWhenRead is off. For example, with conditions met, the
    /// message read and received, and HideWhenRead true, the result is true.
    /// </summary>
    public bool ShouldHide(bool ShowRead)
    {
        bool show = DisplayConditions.IsMet();
        bool hide = show && (!IsRead || ShowRead && !HideWhenRead || !IsRecieved);
        return !hide;
    }

    public enum MessageType
    {
        Simple,//Just information, no button required, Show Ok button and unread messages
        Action,//Button required, Show Button
        Reward,//Reward required, Show reward
        Holiday,
    }
}
