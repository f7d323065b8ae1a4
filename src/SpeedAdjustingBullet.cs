/*
 * Bullet that scales a hostile agent's speed for Duration seconds and then kills itself.
 */
using UnityEngine;

public sealed class SpeedAdjustingBullet : Bullet3D {

	public float Duration = 2;

	[Range( 0f, 2f )]
	public float SpeedCoefficient = 1f;

	protected override bool OnCollision( Actor other )
	{
		if( !IsHostile( other ) )
			return false;

		if( !( other is Agent ) )
			return false;

		Agent agent = other as Agent;

		// Immune agents still report a hit but leave the bullet alive.
		if( agent.m_InnerData.ImmuneAgainstSlowDown )
			return true;

		agent.AdjustSpeed( SpeedCoefficient, Duration );

		Kill();
		return true;
	}
}
