/*
 * Spell that fires friendly bullets at its Position, with damage scaled by spell power. Awake
 * builds a private BulletConfig that copies the configured bullet list, and OnDestroy destroys it.
 * SpellLevelSet fills the weapon data, and Activate spawns the bullets and plays the shot sound.
 */
using System;
using UnityEngine;


public sealed class TreeOfLife : ManualSpell
{
	[Serializable]
	public struct Config
	{
		public AudioClip ShootSound;
		public GameObject BulletPrefab;
		public BulletConfig BulletConfig;
	}

	private const int INIT_CACHE_SIZE = 8;

	[SerializeField] MagicStat m_Damage;
	[SerializeField] Config BulletTrigerConfig;
	WeaponBase.WeaponData weaponData;

    BulletConfig m_BulletConfInstance;

	protected override void Awake()
	{
		base.Awake();

		weaponData = new WeaponBase.WeaponData();
        // Initialization runs on a runtime copy rather than on the configured asset.
        m_BulletConfInstance = ScriptableObject.CreateInstance<BulletConfig>();
        m_BulletConfInstance._Bullets = BulletTrigerConfig.BulletConfig._Bullets;
        m_BulletConfInstance.InitBulletConfig(BulletTrigerConfig.BulletPrefab, 4);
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

	protected override void SpellLevelSet(float value)
	{
        weaponData.Owner = null;
		weaponData.SpellPower = value;
		float damage = m_Damage.GetValue(value) ;
		weaponData.Damage = damage;
		// Direct and range damage get the same value, and no owner is set.
		weaponData.RangeDamage = damage;
	}

	protected override void Activate(Vector3 position)
	{
        m_BulletConfInstance.SpawnBullets(position, Actor.ActorClan.Friendly, weaponData, null);
		if (BulletTrigerConfig.ShootSound != null)
		{
			Singleton<AudioManager>.Instance.PlayOneShot(BulletTrigerConfig.ShootSound);
		}
	}
}
