/*
 * Weapon whose damage, recharge time, spell power and fire rate come from one serialized stats
 * block.
 */
using UnityEngine;

	public class Weapon : AutomaticWeapon {

		[System.Serializable]
		public class WeaponStats
		{
			public float Damage;
			public float RateOfFire;
			public float RechargeTime;
			public float SpellPower;
		}

		public WeaponStats Stats;

		public Color LightColor;

        override protected float _FireInterval
		{
			// Rate is shots per second, so 4 gives 0.25 seconds between shots.
			get { return 1 / Stats.RateOfFire; }
		}

		protected override float GetDamage()
		{
			return Stats.Damage;
		}

        public override float RechargeTime
		{
			get { return Stats.RechargeTime; }
		}

		protected override float BulletSpellPower
		{
			get { return Stats.SpellPower; }
		}
	}
