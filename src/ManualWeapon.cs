/*
 * Fires bullets from a coroutine at Stats.RateOfFire shots per second while its item is active.
 * The running coroutine's handle doubles as the firing flag.
 */
using UnityEngine;
using System.Collections;

public class ManualWeapon : WeaponBase, IActorItem
{
    [System.Serializable]
    public class WeaponStats
    {
        public float Damage;
        public float RateOfFire;
        public float SpellPower;
    }

    public WeaponStats Stats;

    private Coroutine m_FireCoroutine;

    #region IActorItem
    void IActorItem.ActivateItem()
    {
        StartFiring();
    }

    void IActorItem.DeactivateItem()
    {
        StopFiring();
    }

    void IActorItem.EnableItem()
    {
        OnEnter();
    }

    void IActorItem.DisableItem()
    {
        OnLeave();
    }
    #endregion

    protected override float _FireInterval
    {
        // Seconds between shots: RateOfFire 4 gives 0.25, and a rate of zero gives an infinite
        // float interval.
        get { return 1/Stats.RateOfFire; }
    }

    public override float RechargeTime 
    {
        get { return 0;}
    }

    protected override float BulletSpellPower
    {
        get{ return Stats.SpellPower; }
    }

    public override bool IsFiring()
    {
        return (m_FireCoroutine != null);
    }

    protected override float GetDamage()
    {
        return Stats.Damage;
    }

    public override void StartFiring()
    {
        if (IsFiring())
        {
            return;
        }

        // Only one firing coroutine runs at a time because of the guard above.
        m_FireCoroutine = StartCoroutine(FireOnce());
    }

    public override void StopFiring()
    {
        if (m_FireCoroutine != null)
        {
            StopCoroutine(m_FireCoroutine);
            m_FireCoroutine = null;
        }
    }

    private IEnumerator FireOnce()
    {
        bool recharge = false;

        // Starting the timer at a full interval makes the first shot happen on the first loop pass
        // instead of one interval later.
        _CurrentTime = _FireInterval;
        while (!recharge)
        {
            _CurrentTime += Time.deltaTime;

            if (_CurrentTime >= _FireInterval)
            {
                _CurrentTime -= _FireInterval;

                // The loop ends once SpawnBullet returns true. The coroutine then clears its own
                // handle, so IsFiring reports false and StartFiring can begin again.
                recharge = SpawnBullet();
            }

            yield return null;
        }

        m_FireCoroutine = null;
    }
}
