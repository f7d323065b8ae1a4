/*
 * Acts as a recharging hazard rather than a moving shot. OnUpdate never calls the base update, so
 * the bullet does not move or count distance. While active, its ball is shown and one hostile hit
 * does damage. The hit switches it to its inactive effect until m_RechargeTime seconds of updates
 * have passed. m_IsActive comes from ChargedOnStart only in Awake, so a reused bullet keeps
 * whatever state it last had.
 */
using UnityEngine;


public sealed class ChargingBullet : Bullet3D
{
    [SerializeField]
    float m_RechargeTime;

    [SerializeField]
    GameObject InActiveEffect;

    [SerializeField]
    bool ChargedOnStart;

    float m_CurrTime;
    bool m_IsActive;

    protected override void Awake()
    {
        base.Awake();
        // Hits never kill this bullet; they only discharge it.
        m_KillAfterCollision = false;
        m_IsActive = ChargedOnStart;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        m_Ball.gameObject.SetActive(m_IsActive);
        InActiveEffect.SetActive(!m_IsActive);
    }

    public override void OnUpdate()
    {
        if (m_IsActive == true)
        {
            return;
        }
        else if (m_CurrTime > m_RechargeTime)
        {
            m_IsActive = true;
            m_Ball.gameObject.SetActive(true);
            InActiveEffect.SetActive(false);
        }
        else
        {
            m_CurrTime += Time.deltaTime;
        }
    }

    protected override bool OnCollision(Actor other)
    {
        // While inactive, every collision is ignored.
        if (!m_IsActive)
        {
            return false;
        }

        bool result = base.OnCollision(other);

        if (!result)
        {
            return false;
        }

        m_IsActive = false;
        // The recharge timer restarts from zero after each successful hit.
        m_CurrTime = 0;
        m_Ball.gameObject.SetActive(false);
        InActiveEffect.SetActive(true);
        return result;
    }
}
