/*
 * Moves a projectile each update and handles what happens when it hits something. Init has to run
 * before the bullet enters or updates, because it sets the data, speed, damage and starting
 * direction. Each OnUpdate steers toward the held target Agent if there is one, or otherwise bends
 * the path down by the drop speed. It then moves the bullet, adds up the distance travelled, and
 * checks that distance to drop the target or kill the bullet. OnEnter resets the distance.
 * OnCollision damages or kills hostile actors and, unless a subclass turns it off, kills the
 * bullet itself.
 */
#region

using UnityEngine;

#endregion

public class Bullet : Actor
{
    private float m_DistanceTravelled;
    protected BulletConfig.BulletData _Data;
    protected Vector3 _Direction;
    protected float _Damage;
    public AudioClip _HitSound;
    /// <summary>
    /// A value of zero or less (the default is -1) turns off the distance kill.
    /// </summary>
    public float m_KillAfterDistanceTravelled = -1;
    /// <summary>
    /// A value of zero or less (the default is -1) turns off the distance-based target drop.
    /// </summary>
    public float m_DropTargetAfterDistanceTravelled = -1;
    private Vector3 m_LastPosition;
    protected bool m_KillAfterCollision = true;

    protected Agent _Target;

    protected float m_Speed;
    public bool ReactWihtBullets;

    public virtual void Init(ActorClan clan, float damage, BulletConfig.BulletData data)
    {
        Clan = clan;

        _Damage = damage;
        _Data = data;
        m_Speed = _Data._Speed;

        // The launch angle rotates about z. Friendly bullets start from +x and all other clans
        // from -x, so at angle 0 a friendly bullet heads (1,0,0) and a hostile one heads (-1,0,0).
        var angleQuat = Quaternion.Euler(0f, 0f, _Data._LaunchAngle);
        if (Clan == ActorClan.Friendly)
        {
            _Direction = angleQuat * Vector3.right;
        }
        else
        {
            _Direction = angleQuat * -Vector3.right;
        }
        _Direction.Normalize();

        TurnGraphicsIfShootingBackwards();
    }

    public void SetTarget(Agent target)
    {
        _Target = target;
    }

    public virtual void Init(ActorClan clan, float damage, BulletConfig.BulletData data, Actor target)
    {
        // A target that is not an Agent becomes null, so the bullet flies without homing.
        _Target = target as Agent;
        Init(clan, damage, data);
    }

    public override void OnEnter()
    {
        base.OnEnter();

        HandleRenderers(true);

        // The distance and last position are reset on each entry so that a pooled bullet starts
        // counting from zero again.
        m_LastPosition = m_Transform.position;
        m_DistanceTravelled = 0f;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        var pos = m_Transform.position;

        SetDirection();

        // Lerp clamps t to [0,1], so the step is _Direction * m_Speed * deltaTime while deltaTime
        // is at most 1. For example, speed 10 at 0.02 s moves the bullet 0.2 units.
        pos = Vector3.Lerp(pos, pos + _Direction * m_Speed, Time.deltaTime);
        m_Transform.position = pos;

        // Vector2.Distance ignores z, so only movement in the plane counts toward the distance
        // limits.
        m_DistanceTravelled += Vector2.Distance(m_LastPosition, m_Transform.position);
        m_LastPosition = pos;

        // The target is dropped before the kill check, and both use the distance that includes
        // this frame's step.
        DropTargetAfterDistanceTravelled();
        KillAfterDistanceTravelled();
    }

    /// <summary>
    /// Returns true only when the hit is handled. A non-hostile actor, a Spell, or a Bullet while
    /// ReactWihtBullets is false returns false with no sound and no self-kill.
    /// </summary>
    protected override bool OnCollision(Actor other)
    {
        if (!IsHostile(other))
        {
            return false;
        }
        if (other is Spell)
        {
            return false;
        }
        if (other is Bullet)
        {
            if (!ReactWihtBullets)
            {
                return false;
            }
            // A hostile bullet is killed outright rather than damaged.
            other.Kill();
        }
        else
        {
            other.TakeDamage(_Damage);
        }

        if (_HitSound != null)
        {
            AudioManager.Instance.PlayOneShot(_HitSound);
        }

        // Subclasses that bounce or chain set this to false so they survive the hit.
        if (m_KillAfterCollision)
            Kill();

        return true;
    }

    public override void Kill()
    {
        base.Kill();
        // OnLeave runs after base.Kill, so a killed bullet always leaves as well.
        OnLeave();
    }

    private void TurnGraphicsIfShootingBackwards()
    {
        // The x scale is flipped when AngleUtil.IsForwardAngle returns true for the launch angle.
        if (AngleUtil.IsForwardAngle(_Data._LaunchAngle))
        {
            FlipScale();
        }
    }

    private void FlipScale()
    {
        var scale = m_Transform.localScale;
        scale.x *= -1f;
        m_Transform.localScale = scale;
    }

    private void SetDirection()
    {
        // Any dead target is cleared first, so the bullet never steers toward a killed agent.
        DropTargetIfAgentKilled();

        if (_Target != null)
        {
            // While a target is held, the direction points straight at it each frame, which
            // overrides any drop.
            _Direction = Vector3.Normalize(_Target.Transform.position - m_Transform.position);
        }
        else if (!Mathf.Approximately(_Data._DropSpeed, 0f))
        {
            // Subtracting from y and then renormalizing turns the heading gradually downward while
            // keeping it a unit vector.
            _Direction.y -= _Data._DropSpeed * Time.deltaTime;
            _Direction.Normalize();
        }
    }

    private void KillAfterDistanceTravelled()
    {
        if (m_KillAfterDistanceTravelled <= 0f)
        {
            return;
        }

        if (m_DistanceTravelled >= m_KillAfterDistanceTravelled)
        {
            Kill();
        }
    }

    private void DropTargetAfterDistanceTravelled()
    {
        // There is nothing to drop without a target, and a limit of zero or less means keep the
        // target for the whole flight.
        if (_Target == null)
        {
            return;
        }
        if (m_DropTargetAfterDistanceTravelled <= 0f)
        {
            return;
        }

        if (m_DistanceTravelled >= m_DropTargetAfterDistanceTravelled)
        {
            _Target = null;
        }
    }

    private void DropTargetIfAgentKilled()
    {
        if (_Target == null)
        {
            return;
        }
        if (_Target.IsDead == false)
        {
            return;
        }

        _Target = null;
    }
}
