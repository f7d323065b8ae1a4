using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Assigns messages to idle child stars and takes them back once they are read and rewarded.
/// </summary>
internal class GUIStars : MonoBehaviour
{
    Dictionary<string, GUIStar> m_AssignedStars = new Dictionary<string, GUIStar>(); //Awain Message - star
    List<GUIStar> m_AwailibleStars; //Iddle stars
    [SerializeField]
    GameObject StarPrefab;
    [SerializeField]
    bool ShowReadMessages;

    public void Awake()
    {
        // The idle pool is the set of GUIStar children found at Awake; no stars are created later.
        m_AwailibleStars = GetComponentsInChildren<GUIStar>().ToList();
        for (int i = 0; i < m_AwailibleStars.Count; i++)
        {
            m_AwailibleStars[i].StarPrefab = StarPrefab;
            m_AwailibleStars[i].ShowReadMessage = ShowReadMessages;
        }

        // The prefab is hidden so only the instantiated copies are visible.
        StarPrefab.gameObject.SetActive(false);
    }

    public void OnEnable()
    {
        Game.FenreNex.RankChanged += new System.Action(OnMessageChanged);
        UpdateStars();
    }

    public void OnDisable()
    {
        if (Singleton<Game>.Instance != null && Game.FenreNex != null)
            Game.FenreNex.RankChanged -= new System.Action(OnMessageChanged);
    }

    void OnMessageChanged()
    {
        UpdateStars();
    }

    public void UpdateStars()
    {
        // Skipped while inactive; OnEnable refreshes again when shown.
        if (!gameObject.activeSelf)
        {
            return;
        }

        //Add new Messages to stars
        foreach (FenrenexMesssage message in Game.Messages.Messages)
        {
            if (message.IsRead && message.IsRecieved && !ShowReadMessages)
            {
                continue;
            }

            if (m_AssignedStars.ContainsKey(message.ID))
            {
                continue; //This message is already represented by star
            }

            if (!message.DisplayConditions.IsMet())
            {
                continue; //This message has requirements, that is not fulfilled
            }

            if (message.ShouldHide(ShowReadMessages))
            {
                continue; //Consider read messages obsolet
            }

            //Get Iddle star; with none left the message waits until a star is freed.
            if (m_AwailibleStars.Count == 0)
            {
                break;
            }
            int index = Random.Range(0, m_AwailibleStars.Count);
            // Random.Range with ints excludes the upper bound, so any idle star may be chosen.
            GUIStar star = m_AwailibleStars[index];
            star.Message = message;
            m_AwailibleStars.RemoveAt(index);
            m_AssignedStars.Add(message.ID, star);
        }

        //Check state of messages in stars
        string[] messageIDs = m_AssignedStars.Keys.ToArray();
        foreach (string ID in messageIDs)
        {
            // A star is freed once its message is both read and rewarded, unless read messages
            // are shown, or once the star has hidden its message; it goes back to the idle pool.
            if (m_AssignedStars[ID].Message == null || m_AssignedStars[ID].Message.IsRead && m_AssignedStars[ID].Message.IsRecieved && !ShowReadMessages)
            {
                m_AssignedStars[ID].Message = null;
                m_AwailibleStars.Add(m_AssignedStars[ID]);
                m_AssignedStars.Remove(ID);
            }
        }
    }
}
