/*
 * A WeaponBase whose recharge time, fire interval, damage and bullet spell power are all zero.
 */
using UnityEngine;

public class FallbackWeapon : WeaponBase
{
    public override float RechargeTime
    {
        get
        {
            return 0f;
        }
    }

    protected override float _FireInterval
    {
        get { return 0f; }
    }

    protected override float GetDamage()
    {
        return 0f;
    }

    protected override float BulletSpellPower
    {
        get
        {
            return 0f;
        }
    }
}
