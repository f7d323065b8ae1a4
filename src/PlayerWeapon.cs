/*
 * The player's basic weapon. While firing is active, it tries one shot at start and then one every
 * ReloadTime seconds from OnUpdate. Each shot is paid for with the owning Player's light charge.
 */
using UnityEngine;

public sealed class PlayerWeapon : WeaponBase
{
    [SerializeField]
    private WeaponStats m_Stats;
    [System.Serializable]
    public struct WeaponStats
    {
        public float Damage;
        public float ReloadTime;
        public float LightConsumption;
        public float SpellPower;
    }
    private float m_StartFire;
    private bool m_FireActive = false;
    private Player m_Player;

    public override float RechargeTime {get { return 0; }}

    protected override float _FireInterval
    {
        get { return m_Stats.ReloadTime; }
    }

    protected override float BulletSpellPower
    {
        get{ return m_Stats.SpellPower; }
    }
    protected override float GetDamage()
    {
        return m_Stats.Damage;
    }

    public override bool IsFiring()
    {
        return m_FireActive;
    }

    public override void StartFiring()
    {
        m_FireActive = true;
        m_StartFire = Time.timeSinceLevelLoad;
        // The first shot is attempted right away instead of after one interval.
        CanFire();
    }

    public override void StopFiring()
    {
        m_FireActive = false;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // If the owner is not a Player this stays null, and CanFire never shoots.
        m_Player = Owner as Player;
    }

    public override void OnLeave()
    {
        m_Player = null;
        base.OnLeave();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (!m_FireActive)
        {
            return;
        }

        if ( (Time.timeSinceLevelLoad - m_StartFire) >= _FireInterval)
        {
            CanFire();
            // The timer restarts even when the shot was skipped for lack of light, so the next try
            // waits a full interval.
            m_StartFire = Time.timeSinceLevelLoad;
        }
    }

    private void CanFire ()
    {
        if (m_Player == null)
        {
            return;
        }

        if (m_Player.LightCharge >= m_Stats.LightConsumption)
        {
            // The LightCharge setter adds to the current value and clamps it, so assigning the
            // negative cost deducts it: 10 minus a cost of 2 leaves 8.
            m_Player.LightCharge = - m_Stats.LightConsumption;
            SpawnBullet();
        }
    }
}
