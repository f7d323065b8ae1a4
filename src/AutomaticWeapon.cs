using UnityEngine;
using System.Collections;

/// <summary>
/// Weapon that keeps firing every _FireInterval, scaled by Speed, and pauses for RechargeTime
/// after each full FireConfig cycle, until it is stopped or leaves.
/// </summary>
public abstract class AutomaticWeapon : WeaponBase
{
    private Coroutine m_FireCoroutine;

    public override void OnEnter()
    {
        base.OnEnter();

        // A magic weapon has no trigger: it fires for as long as it is active.
        if (this is IMagicItem)
        {
            StartFiring();
        }
    }

    public override void OnLeave()
    {
        StopFiring();
        base.OnLeave();
    }

    public override bool IsFiring()
    {
        return (m_FireCoroutine != null);
    }

    public override void StartFiring()
    {
        // Guards against running two fire coroutines at once.
        if (IsFiring())
        {
            return;
        }

        m_FireCoroutine = StartCoroutine(Fire());
    }

    public override void StopFiring()
    {
        if (m_FireCoroutine != null)
        {
            StopCoroutine(m_FireCoroutine);
            m_FireCoroutine = null;
        }
    }

    private IEnumerator Fire()
    {
        // Starting at a full interval makes the first shot fire on the first frame.
        _CurrentTime = _FireInterval;
        while (true)
        {
            _CurrentTime += Time.deltaTime * Speed;

            // A frozen owner (Speed 0) holds its fire, the first shot too.
            if (_CurrentTime >= _FireInterval && Speed > 0f)
            {
                _CurrentTime -= _FireInterval;

                // True means the FireConfig finished a cycle, so the weapon recharges.
                if (SpawnBullet())
                {
                    for (float recharge = 0f; recharge < RechargeTime; recharge += Time.deltaTime * Speed)
                    {
                        yield return null;
                    }
                }
            }

            yield return null;
        }
    }
}
