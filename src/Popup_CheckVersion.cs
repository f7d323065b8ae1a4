/*
 * Checks at startup whether this build's Game.Version appears in a remote JSON file, and shows the
 * matching message. Awake publishes Fetching in the static CheckProgress and starts FetchInfo.
 * FetchInfo downloads the file, sets ConnectionError, WrongVersion or OK, and switches the three
 * message objects to suit. An empty Game.Version skips the request and reports OK at once. The
 * retry button restarts the fetch, and the update button leaves the game for the store page.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Popup_CheckVersion : MonoBehaviour
{		
    public enum State
    {
        Disabled = 0,
        Fetching,
        ConnectionError,
        WrongVersion,
        OK,
	}
    
    /// <summary>
    /// Static, so other code can poll the result without a reference to this popup; it reads
    /// Fetching until FetchInfo finishes.
    /// </summary>
    public static State CheckProgress;

    [SerializeField]
    private GameObject m_ConnectionErrorMessage;
    [SerializeField]
    private GameObject m_UpdateGameMessage;
    [SerializeField]
    private GameObject m_LoadingMessage;

    public string url = "http://192.168.0.100:8080/test.txt";

    void Awake()
    {
        CheckProgress = State.Fetching;
        m_ConnectionErrorMessage.SetActive(false);
        m_UpdateGameMessage.SetActive(false);
        if (string.IsNullOrEmpty(Game.Version))
        {
            CheckProgress =  State.OK;
        }
        else
        {
            StartCoroutine(FetchInfo());
        }

    }
    
    IEnumerator FetchInfo()
    {
        WWW www = new WWW(url);

        yield return www;

        // A body that is not JSON is taken as a connection error, as a failed request is.
        JsonData data = null;
        if (string.IsNullOrEmpty(www.error))
        {
            try
            {
                data = JsonMapper.ToObject(www.text);
            }
            catch (JsonException)
            {
            }
        }
        www.Dispose();

        if (data != null)
        {
            try
            {
            data = data["versions"];
            }
            catch (KeyNotFoundException)
            {
                 CheckProgress = State.ConnectionError;
            }
            // Stays WrongVersion unless an entry matches, so a "versions" value that is not an
            // array, or an empty array, counts as an outdated build.
            CheckProgress = State.WrongVersion;
            if (data.IsArray)
            if (data.Count > 0)
            {

            // Scans from the last entry back and stops at the first whose string form equals
            // Game.Version; with ["1.0","1.1"] and version 1.1 it matches at index 1 on the first
            // step.
            for (int i = data.Count - 1; i >= 0; i--)
            {
                if (data[i].ToString() == Game.Version)
                {
                    CheckProgress = State.OK;
                    break;
                }
            }
            }
        }
        else
        {
                CheckProgress = State.ConnectionError;
        }

            // Fetching and Disabled change nothing here; on OK only the loading message is shown,
            // and the error and update messages stay hidden from Awake.
            switch (CheckProgress)
            {                
                case (State.ConnectionError):
                    m_ConnectionErrorMessage.SetActive(true);
                    m_LoadingMessage.SetActive(false);
                    break;
                case (State.WrongVersion):
                    m_UpdateGameMessage.SetActive(true);
                    m_LoadingMessage.SetActive(false);
                    break;
                case (State.OK):
                    m_LoadingMessage.SetActive(true);
                    break;
            }
    }

    public void OnUpdateGameClicked()
    {
        Application.OpenURL("market://details?id=com.FenreNex.LegendOfFirefly");
        Application.Quit();
    }

    public void OnConnectionClicked()
    {
        m_LoadingMessage.SetActive(true);
        m_ConnectionErrorMessage.SetActive(false);
        // Stopping first keeps two fetches from racing over CheckProgress, which still reads
        // ConnectionError until the new fetch finishes.
        StopAllCoroutines();
        StartCoroutine(FetchInfo());
    }
}
