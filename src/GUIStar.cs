/*
 * Assigning Message first builds the star through Init. It then moves the MessagesChanged
 * subscription from the old message to the new one and refreshes through UpdateStar, so the
 * display follows every change the message reports. UpdateStar releases the message itself once
 * ShouldHide reports it hidden. Enabling the component plays a one-off scale pulse after a random
 * delay.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Displays one FenrenexMesssage as a spawned star prefab whose child objects show the message type
/// and an unread marker.
/// </summary>
internal class GUIStar : MonoBehaviour
{
    [UnityEngine.HideInInspector]
    public GameObject StarPrefab;

    public bool ShowReadMessage = false;
    private FenrenexMesssage m_Message;

    public FenrenexMesssage Message
    {
        get { return m_Message; }
        set { SetMesage(value); }
    }

    private void SetMesage(FenrenexMesssage message)
    {
        // Init runs first so that the star and its named children exist before UpdateStar touches
        // them.
        Init();
        if (m_Message != null)
        {
            m_Message.MessagesChanged -= OnMessageChanged;
        }
        m_Message = message;

        if (m_Message != null)
        {
            // Each assignment subscribes to the new message; the old one was let go above.
            m_Message.MessagesChanged += new System.Action(OnMessageChanged);
        }

        UpdateStar();
    }

    GameObject m_Simple;
    GameObject m_Action;
    GameObject m_Reward;
    GameObject m_Holiday;
    GameObject m_UnreadNotif;

    GameObject m_Star;

    /// <summary>
    /// Cleared by OnDisable to stop the Introduce loop early.
    /// </summary>
    bool m_Active;

    public void OnEnable()
    {
        UpdateStar();
        m_Active = true;

        StartCoroutine(Introduce());
    }

    public void OnDisable()
    {
        m_Active = false;
    }

    [RangeAttribute(1.0f, 4.0f)]
    [SerializeField]
    private float m_IntroductionDuration = 2f;

    void OnMessageChanged()
    {
        UpdateStar();
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(255, 255, 255);
        Gizmos.DrawSphere(transform.position, 0.05f);
    }

    /// <summary>
    /// Does nothing before Init has created the star, and with no message the whole star is
    /// deactivated.
    /// </summary>
    public void UpdateStar()
    {
        if (m_Star == null)
        {
            return;
        }

        m_Star.SetActive(m_Message != null);

        if (m_Message == null)
        {
            return;
        }

        if (m_Message.ShouldHide(ShowReadMessage))
        {
            m_Message.MessagesChanged -= OnMessageChanged;
            // Setting Message to null re-enters SetMesage, which deactivates the star. Execution
            // then returns here with m_Message null, so every type child below is turned off.
            Message = null;
        }

        m_Simple.SetActive(m_Message != null && m_Message.Type == FenrenexMesssage.MessageType.Simple);
        m_Action.SetActive(m_Message != null && m_Message.Type == FenrenexMesssage.MessageType.Action);
        m_Reward.SetActive(m_Message != null && m_Message.Type == FenrenexMesssage.MessageType.Reward);
        m_Holiday.SetActive(m_Message != null && m_Message.Type == FenrenexMesssage.MessageType.Holiday);

        m_UnreadNotif.SetActiveSafe(m_Message != null && !m_Message.IsRead);
    }

    void Init()
    {
        if (m_Star != null)
        {
            return;
        }

        // NGUITools.AddChild instantiates the prefab under this object. Only its direct children
        // are scanned, and a field whose name matches no child stays unset.
        m_Star = NGUITools.AddChild(gameObject, StarPrefab);
        m_Star.SetActive(true);
        foreach (Transform child in m_Star.transform)
        {
            switch (child.name)
            {
                case "Simple":
                    m_Simple = child.gameObject;
                    break;
                case "Action":
                    m_Action = child.gameObject;
                    break;
                case "Reward":
                    m_Reward = child.gameObject;
                    break;
                case "Holiday":
                    m_Holiday = child.gameObject;
                    break;
                case "UnreadNotif":
                    m_UnreadNotif = child.gameObject;
                    break;
            }
        }
    }

    IEnumerator Introduce()
    {
        // The pulse starts after a random delay of 0.1 to 1.1 seconds from enabling.
        float shift = Random.Range(0.1f, 1.1f);
        float startTime = Time.timeSinceLevelLoad + shift;
        float halfTime = m_IntroductionDuration / 2.0f;
        Vector3 maxScale = Vector3.one * 3;
        while (Time.timeSinceLevelLoad - startTime < 0)
        {
            yield return null;
        }

        // Scale rises from 1 to 3 over the first half and falls back over the second. With the
        // default 2 s, at 0.5 s the scale is Lerp(1, 3, 0.5) = 2, and at 1.5 s it is Lerp(3, 1,
        // 0.5) = 2.
        while (m_Active && Time.timeSinceLevelLoad - startTime < m_IntroductionDuration)
        {
            float activeTime = Time.timeSinceLevelLoad - startTime;
            if (activeTime < halfTime)
            {
                transform.localScale = Vector3.Lerp(Vector3.one, maxScale, activeTime / halfTime);
            }
            else
            {
                transform.localScale = Vector3.Lerp(maxScale, Vector3.one, (activeTime - halfTime) / halfTime);
            }

            yield return null;
        }
        // Resets to unit scale whether the pulse finished or was cut short by OnDisable.
        transform.localScale = Vector3.one;
    }
}
