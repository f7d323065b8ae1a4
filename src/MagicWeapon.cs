/*
 * Supplies an automatic weapon whose fire interval, recharge time and damage are linear functions
 * of a spell power given at activation. The overridden members only return the values cached in
 * Activate to the base weapon.
 */
using UnityEngine;

[System.Serializable]
public class MagicStat
{
    [SerializeField] private float Base;
    [SerializeField] private float ModfierPerSpellLevel;
    
    /// <summary>
    /// Linear scaling: for example, Base 2 and ModfierPerSpellLevel 0.5 at level 3 give 2 + 0.5 * 3
    /// = 3.5.
    /// </summary>
    public float GetValue ( float spellLevel )
    {
        return Base + ModfierPerSpellLevel*spellLevel;
    }
}

public sealed class MagicWeapon : AutomaticWeapon, IMagicItem
{
    [SerializeField] private MagicStat m_FireIntervalStats;
    [SerializeField] private MagicStat m_DamageStats;
    [SerializeField] private MagicStat m_RechargeTimeStats;

    private float m_RechargeTime;
    private float m_FireInterval;
    private float m_TotalDamage;
    private float m_SpellPower;

    void IMagicItem.Activate( float spellPower)
    {
        m_SpellPower = spellPower;

        // Takes its clan from the nearest Agent up the hierarchy, so the weapon must sit under one
        // when activated.
        Agent agent = GetComponentInParent<Agent>();
        Clan = agent.Clan;
        m_FireInterval = m_FireIntervalStats.GetValue(m_SpellPower); 
        m_RechargeTime = m_RechargeTimeStats.GetValue(m_SpellPower);
        // All three stats are computed once here, so a change in spell power takes effect only on
        // the next activation.
        m_TotalDamage = m_DamageStats.GetValue(m_SpellPower);

        OnEnter();
    }

    void IMagicItem.Deactivate() {

        OnLeave();
    }


    protected override float _FireInterval
    {
        get { return m_FireInterval;}
    }

    public override float RechargeTime
    {
        get {return m_RechargeTime;}
    }

    protected override float BulletSpellPower
    {
        get{ return m_SpellPower; }
    }

    public Vector3 SetPosition
    {
        set 
        {
            m_Transform.position = value;
        }
    }

    protected override float GetDamage()
    {
        return m_TotalDamage;
    }

}
