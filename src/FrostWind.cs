/*
 * Runs a short friendly frost spell. Activation shows the particles and plays the sound, and each
 * OnUpdate then checks the time since activation. Once more than FREEZE_DELAY seconds have passed,
 * it freezes the non-boss agents in a forward cone, one time only. After ACTIVE_TIME seconds it
 * deactivates itself through the IActorItem path, which stops the particles.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrostWind : Actor, IActorItem
{
    [SerializeField] private AudioClip m_FrostWindSound;

    [Range(1f,20f)]
    [SerializeField]
    private float m_FreezeTime = 5f;

    /// <summary>
    /// Reach of the freeze cone given to the actor manager's cone query; together with CONUS_ANGLE
    /// it bounds which agents are hit.
    /// </summary>
    [Range(8f,12f)]
    [SerializeField]
    private float m_ConusLength = 8f;


    private const float ACTIVE_TIME = 2.0f;
    private const float FREEZE_DELAY = 1.0f;
    private const float CONUS_ANGLE = 30f;

    private float m_ActivationTime= 0;
    private bool m_Active = false;
    private List<Agent> m_FreezedAgents;
    private ParticleSystem m_FreezeCore;
    private ParticleSystem m_FreezeDistortion;
    private bool m_Freeze = false;

    #region IActorItem
    void IActorItem.ActivateItem()
    {
        OnEnter();
    }

    void IActorItem.DeactivateItem()
    {
        OnLeave();
    }

    void IActorItem.EnableItem()
    {
    }

    void IActorItem.DisableItem()
    {
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();

        m_FreezedAgents = new List<Agent>(16);

        m_Transform.localScale = Vector3.one;

        // Expects the core particle system on the first child and the distortion on the second; a
        // different hierarchy breaks these lookups.
        m_FreezeCore = m_Transform.GetChild(0).GetComponent<ParticleSystem>();
        m_FreezeDistortion = m_Transform.GetChild(1).GetComponent<ParticleSystem>();

        m_FreezeCore.Stop();
        m_FreezeDistortion.Stop();

        Clan = ActorClan.Friendly;
    }

    public override void OnEnter()
    {
        // A second activation while running is ignored instead of restarting the timers, so a cast
        // never applies its freeze twice.
        if (m_Active)
        {
            Debug.Log("FrostWind is still active. You should consider to increase spell cooldown.");
            return;
        }

        base.OnEnter();
        HandleRenderers(true);

        m_ActivationTime = Time.timeSinceLevelLoad;
        m_Active = true;
        // Reset so that the first update past the delay triggers this cast's single freeze.
        m_Freeze = false;

        m_FreezeCore.Clear();
        m_FreezeDistortion.Clear();
        m_FreezeCore.Play();
        m_FreezeDistortion.Play();

        if (m_FrostWindSound != null ){
            Singleton<AudioManager>.Instance.PlayOneShot(m_FrostWindSound);
        }
    }

    public override void OnLeave()
    {
        m_Active = false;

        m_FreezeCore.Stop();
        m_FreezeDistortion.Stop();

        base.OnLeave();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (!m_Active)
        {
            return;
        }

        // Example with the defaults: an activation at 10.0 s freezes on the first update after
        // 11.0 s and ends on the first update after 12.0 s. Because this block runs before the
        // deactivation check, the freeze happens first even if one frame jumps past both times.
        if ((!m_Freeze) && (Time.timeSinceLevelLoad - m_ActivationTime) > FREEZE_DELAY)
        {
            // The query fills and returns the reused list; bosses are skipped and every other
            // agent in it is frozen for m_FreezeTime seconds.
            m_FreezedAgents = FlightController.ActorManager.GetNearestForwardAgentsInConus(this,true,ref m_FreezedAgents, CONUS_ANGLE, m_ConusLength);
            for (int i = m_FreezedAgents.Count -1; i>= 0; i--)
            {
                if (m_FreezedAgents[i].IsBoss)
                {
                    continue;
                }

                m_FreezedAgents[i].FreezeAgent(m_FreezeTime);
            }

            // Emptied after use so the list holds no agent references between casts.
            m_FreezedAgents.Clear();

            m_Freeze = true;
        }

        if ((Time.timeSinceLevelLoad - m_ActivationTime) > ACTIVE_TIME)
        {
            ((IActorItem)this).DeactivateItem();
        }
    }
}
