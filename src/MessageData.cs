/*
 * Persists each message's read and received flags as a JSON list under the "Save_Messages" key of
 * SecuredStorage. Save writes the flags and Load copies them back onto the Messages array by ID.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class MessageData : ScriptableObject
{
    public FenrenexMesssage[] Messages;

    public void Load()
    {
        var messagesJson = SecuredStorage.GetString("Save_Messages", string.Empty);
        if (string.IsNullOrEmpty(messagesJson))
        {
            return;
        }

        var savedMessages = JsonMapper.ToObject<List<SavedMessage>>(messagesJson);
        if (savedMessages == null)
        {
            return;
        }

        // Messages with no saved entry keep their current flags. The first saved entry with a
        // matching ID wins, and setting IsRead through the property raises MessagesChanged when
        // the value changes.
        foreach (var message in Messages)
        {
            foreach (var savedMessage in savedMessages)
            {
                if (message.ID != savedMessage.ID)
                {
                    continue;
                }
                message.IsRead = savedMessage.IsRead;
                message.IsRecieved = savedMessage.IsRecieved;
                break;
            }
        }
    }

    public void Save()
    {
        List<SavedMessage> savedMessages = new List<SavedMessage>();
        foreach (var message in Messages)
        {
            // Messages that are neither read nor received are left out, so Load leaves them as
            // they are.
            if (!message.IsRead && !message.IsRecieved)
            {
                continue;
            }

            var savedMessage = new SavedMessage()
            {
                ID = message.ID,
                IsRead = message.IsRead,
                IsRecieved = message.IsRecieved,
            };

            savedMessages.Add(savedMessage);
        }

        var messagesJson = JsonMapper.ToJson(savedMessages);
        SecuredStorage.SetString("Save_Messages", messagesJson);
    }

    class SavedMessage
    {
        public string ID;
        public bool IsRead;
        public bool IsRecieved;
    }
}
