/*
 * Bounces between enemies. Hits do not kill the bullet; instead each hit uses up one hop. It then
 * looks for the next actor of the opposing clan ahead, within the minimum and maximum bounce
 * distance, homes on it, and cuts its damage. The bullet dies once the hops run out or no next
 * actor is found.
 */
using System;
using UnityEngine;

public sealed class BulletBounce : Bullet3D
{
    [SerializeField, Range(0, 10)]
    private int m_NumberOfHops = 3;

    [SerializeField, Range(0f, 2f)]
    private float m_MinimumBounceDistance = 1f;

    [SerializeField, Range(2f, 25f)]
    private float m_MaximumBounceDistance = 4f;

    [Range(0, 100)]
    [SerializeField]
    private float m_BounceBulletDamageReduction;

    private Int32 m_HopCounter = 0;

    protected override void Awake()
    {
        base.Awake();
        // Turning this off stops Bullet.OnCollision from killing the bullet on each hit.
        m_KillAfterCollision = false;
    }

    protected override bool OnCollision(Actor actor)
    {
        var result = base.OnCollision(actor);

        if (result)
        {
            Actor nextTarget = null;


            // With three hops, the first two hits bounce and the third hit kills the bullet.
            m_HopCounter--;

            if (m_HopCounter == 0)
            {
                result = true;
                Kill();
                return result;
            }

            // The search starts at the bullet's position along its current heading, passing the
            // actor just hit as the first argument.
            nextTarget = FlightController.ActorManager.GetFirstForwardActor(
                actor,
                m_Transform.position,
                _Direction,
                m_MinimumBounceDistance,
                m_MaximumBounceDistance,
                Clan == ActorClan.Friendly ? ActorClan.Hostile : ActorClan.Friendly);

            if (nextTarget != null)
            {
                // A next target that is not an Agent becomes null, and the bullet then flies
                // straight.
                _Target = nextTarget as Agent;
                // A reduction of 25 multiplies damage by 0.75 on each bounce, so 40 becomes 30 and
                // then 22.5.
                _Damage = _Damage * ((100f - m_BounceBulletDamageReduction) * .01f);
            }
            else
            {
                result = true;
                Kill();
            }
        }

        return result;
    }

    public override void OnEnter()
    {
        base.OnEnter();

        // The hop count is reset on each entry because the bullet is reused from a pool.
        m_HopCounter = m_NumberOfHops;
    }
}
