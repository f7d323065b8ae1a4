/*
 * Spawns secondary bullets where this bullet dies, with reduced damage. Awake creates a private
 * BulletConfig, gives it the _Bullets of the assigned config, and initializes it with the split
 * prefab. OnDestroy destroys that instance. If the prefab or config is missing, Awake logs an
 * error and Kill simply dies without splitting.
 */
using UnityEngine;

public sealed class BulletSplit : Bullet3D
{
    public GameObject _SplitBulletPrefab;

    public BulletConfig _SplitBulletConfig;

    [Range(0, 100)]
    public float _SplitBulletDamageReduction;

    private WeaponBase.WeaponData weaponData;

    private BulletConfig m_BulletConfInstance;

    protected override void Awake()
    {
        base.Awake();

        // One WeaponData is reused; its fields are overwritten on every Kill.
        weaponData = new WeaponBase.WeaponData();

        if (_SplitBulletConfig == null || _SplitBulletPrefab == null)
        {
            Debug.LogError("Weapon has no BulletConfig or BulletPrefab assigned yet.");
            return;
        }

        m_BulletConfInstance = ScriptableObject.CreateInstance<BulletConfig>();
        m_BulletConfInstance._Bullets = _SplitBulletConfig._Bullets;

        m_BulletConfInstance.InitBulletConfig(_SplitBulletPrefab, 1);
    }

    protected override void OnDestroy()
    {
        if (m_BulletConfInstance != null)
        {
            Destroy(m_BulletConfInstance);
            m_BulletConfInstance = null;
        }

        base.OnDestroy();
    }

    public override void Kill()
    {
        // Awake makes the config copy only when both the prefab and the config are set.
        if (m_BulletConfInstance == null)
        {
            base.Kill();
            return;
        }

        weaponData.Owner = null;
        // With damage 20 and a reduction of 25, each split bullet gets Damage and RangeDamage of
        // 15.
        weaponData.Damage = _Damage * ((100f - _SplitBulletDamageReduction) * .01f);
        weaponData.RangeDamage = _Damage * ((100f - _SplitBulletDamageReduction) * .01f);
        weaponData.SpellPower = 1;

        // The split bullets are spawned at the dying bullet's position with its clan, before
        // base.Kill hides it.
        m_BulletConfInstance.SpawnBullets(m_Transform.position, Clan, weaponData, null);

        base.Kill();
    }
}
