/*
 * A magic item that fires a horizontal beam again and again from its owner's eyes, or from the
 * owner's body when there are no eyes. Activate derives damage and timings from spellPower, aims
 * the beam at the opposing side and arms the first shot one cooldown later; Awake leaves the item
 * inactive, so nothing happens until Activate runs. Each frame Update refreshes the start point,
 * and when no shot is running and the cooldown has passed it starts FireBeam. FireBeam shows the
 * recharge effect, then draws the beam and damages agents for the fire time. Deactivate stops a
 * running shot and hides all effects.
 */
using UnityEngine;

public sealed class Beam : MonoBehaviour, IMagicItem
{
    /// <summary>
    /// Length in world units of both the drawn beam and the damage ray.
    /// </summary>
    const float BEAM_LENGHT = 20f;

    #region Serialized Fields
    [Header("Effects")]
    [SerializeField]
    GameObject m_Recharge;
    [SerializeField]
    LineRenderer m_Beam;
    [SerializeField]
    LineRenderer m_BeamGlow;

    [Header("Stats")]

    [SerializeField]
    MagicStat m_DamagePesSec;

    [SerializeField]
    MagicStat m_CoolDownTime;

    [SerializeField]
    MagicStat m_FireTime;

    [SerializeField]
    MagicStat m_RechargeTime;

    [SerializeField]
    [Header("Layers")]
    LayerMask m_HostileLayer;

    [SerializeField]
    LayerMask m_FriedlyLayer;

    #endregion

    #region Properties
    /// <summary>
    /// Layers the damage ray can hit, picked in Activate as the side opposing the owner.
    /// </summary>
    LayerMask m_Mask;

    float m_FinalDamagePerSec;
    float m_FinalRechargeTime;
    float m_FinalCoolDownTime;
    float m_FinalFireTime;

    Vector3 m_Direction;

    /// <summary>
    /// Level time after which Update may start the next shot; it is set in Activate and again at
    /// the end of each shot.
    /// </summary>
    float m_NextBeamTime;

    /// <summary>
    /// True from the start of the recharge to the end of firing, so Update never starts a second
    /// FireBeam while one runs.
    /// </summary>
    bool m_IsFiring;
    
    /// <summary>
    /// Refreshed by Update every frame, so a beam that is already firing follows the owner as it
    /// moves.
    /// </summary>
    Vector3 m_StartPosition;

    Agent m_Owner;
    
    bool m_Inactive;
    Transform m_Transform;

    /// <summary>
    /// Handle kept so Deactivate can stop a shot partway through.
    /// </summary>
    Coroutine m_ActiveFireBeam;

    
    public Vector3 SetPosition
    {
        set { m_Transform.position = value; }
    }

    #endregion
   
    #region Implementation of IMagicItem
    void IMagicItem.Activate(float spellPower)
    {
        m_Owner         = GetComponentInParent<Agent>();
        // Hostile owners fire left at the friendly layer, and an owner of any other clan fires
        // right at the hostile layer.
        m_Direction     = m_Owner.Clan == Actor.ActorClan.Hostile ? Vector3.left : Vector3.right;
        m_Mask          = m_Owner.Clan == Actor.ActorClan.Hostile ? m_FriedlyLayer : m_HostileLayer;

        m_FinalDamagePerSec    = m_DamagePesSec.GetValue(spellPower);
        m_FinalRechargeTime    = m_RechargeTime.GetValue(spellPower);
        m_FinalCoolDownTime    = m_CoolDownTime.GetValue(spellPower);
        m_FinalFireTime        = m_FireTime.GetValue(spellPower);

        // The first shot waits a full cooldown: activated at 10 s with a cooldown of 2, the
        // recharge starts at 12 s.
        m_NextBeamTime = Time.timeSinceLevelLoad + m_FinalCoolDownTime;

        m_Transform.position = m_Owner.m_BodyPositions.Eyes != null ? 
                                m_Owner.m_BodyPositions.Eyes.position : 
                                m_Owner.Transform.position;

        m_Inactive = false;
    }

    void IMagicItem.Deactivate()
    {
        m_Inactive = true;

        // Stopping the coroutine skips its closing steps, so the firing flag and the effects are
        // reset here by hand.
        if (m_ActiveFireBeam != null)
        {
            StopCoroutine(m_ActiveFireBeam);
            m_ActiveFireBeam = null;
        }

        m_IsFiring = false;

        if (m_Beam.gameObject.activeSelf)
            m_Beam.gameObject.SetActive(false);
        
        if (m_BeamGlow.gameObject.activeSelf)
            m_BeamGlow.gameObject.SetActive(false);
        

        if (m_Recharge.activeSelf)
            m_Recharge.SetActive(false);
    }

    #endregion    

    #region Unity Scripting API Functions
    void Awake()
    {
        m_Transform = this.transform;

        m_Beam.gameObject.SetActive(false);
        m_BeamGlow.gameObject.SetActive(false);
        m_Recharge.SetActive(false);
       
        m_Inactive = true;
    }
   
    void Update()
    {
        if (m_Inactive)
            return;

        // Updated before the firing check, so a running FireBeam always reads the owner's current
        // position.
        m_StartPosition = m_Owner.m_BodyPositions.Eyes != null ? 
                            m_Owner.m_BodyPositions.Eyes.position : 
                            m_Owner.Transform.position;

        if (m_IsFiring)
            return;

        if (Time.timeSinceLevelLoad < m_NextBeamTime)
            return;

        m_ActiveFireBeam = StartCoroutine(FireBeam());
    }

    /// <summary>
    /// Timeline with recharge 1, fire 2 and cooldown 3, started at 10 s: recharge runs from 10 to
    /// 11, the beam fires from 11 to 13, and the next shot may start at 16.
    /// </summary>
    System.Collections.IEnumerator FireBeam()
    {
        m_IsFiring = true;
        float rechargeEnd = Time.timeSinceLevelLoad + m_FinalRechargeTime;

        m_Recharge.SetActive(true);
        while (rechargeEnd > Time.timeSinceLevelLoad)
            yield return null;

        m_Recharge.SetActive(false);

        float fireEnd = Time.timeSinceLevelLoad + m_FinalFireTime;
        
        m_Beam.gameObject.SetActive(true);
        m_BeamGlow.gameObject.SetActive(true);

        while (fireEnd > Time.timeSinceLevelLoad)
        {
            m_Beam.SetPosition(0, m_StartPosition);
            m_Beam.SetPosition(1, m_StartPosition + m_Direction * BEAM_LENGHT);

            m_BeamGlow.SetPosition(0, m_StartPosition);
            m_BeamGlow.SetPosition(1, m_StartPosition + m_Direction * BEAM_LENGHT);

            // The ray reaches as far as the drawn beam.
            RaycastHit2D [] hits = Physics2D.RaycastAll(m_StartPosition, m_Direction, BEAM_LENGHT, m_Mask);

            // Only hits whose transform carries an Agent take damage. Damage is scaled by the
            // frame time: 30 per second over a 0.02 s frame gives 0.6.
            for (int i = 0, count = hits.Length; i < count; ++i)
            {
                Agent agent = hits[i].transform.GetComponent<Agent>();

                if (agent != null)
                    agent.TakeDamage(m_FinalDamagePerSec * Time.deltaTime);
            }

            yield return null;
        }
        
        m_Beam.gameObject.SetActive(false);
        m_BeamGlow.gameObject.SetActive(false);

        // The cooldown counts from the end of firing, not from its start.
        m_NextBeamTime = Time.timeSinceLevelLoad + m_FinalCoolDownTime;
        m_IsFiring = false;
    }

	#endregion

}
