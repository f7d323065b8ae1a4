/*
 * Builds a bullet from named child objects and adds an explosion phase to its death. Awake finds
 * the Ball, Glow, Trail and Explosion children and hides all graphics and colliders until OnEnter.
 * Kill hides the bullet, freezes it through m_IsExploding, and shows the Explosion particles.
 * After their start lifetime, DestroyThis runs Bullet.Kill, which then calls the OnLeave override
 * here to hide everything again.
 */
using UnityEngine;

public class Bullet3D : Bullet
{
    protected GameObject m_Ball;
    protected GameObject m_Glow;
    protected GameObject m_Trail;
    protected ParticleSystem m_Explosion;

    protected bool m_IsExploding = false;

    protected override void Awake()
    {
        base.Awake();
        // Enumerating a Transform visits only its direct children. Any child without one of these
        // names is deactivated.
        foreach (Transform t in m_Transform)
        {
            switch (t.name)
            {
                case "Ball":
                    m_Ball = t.gameObject;
                    break;
                case "Glow":
                    m_Glow = t.gameObject;
                    break;
                case "Trail":
                    m_Trail = t.gameObject;
                    break;
                case "Explosion":
                    // The explosion starts hidden and is shown only by Kill.
                    t.gameObject.SetActive(false);
                    m_Explosion = t.GetComponent<ParticleSystem>();
                    break;
                default:
                    t.gameObject.SetActive(false);
                    break;
            }
        }

        HandleBulletGraphic(false);
        HandleColliders(false);
    }

    public override void OnUpdate()
    {
        // While exploding, movement, steering and distance checks stop, so the explosion stays
        // where the bullet died.
        if (m_IsExploding)
        {
            return;
        }

        base.OnUpdate();
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // The flag is cleared because a pooled bullet may re-enter after a previous explosion.
        m_IsExploding = false;
        HandleColliders(true);
        HandleBulletGraphic(true);
    }

    public override void OnLeave()
    {
        HandleColliders(false);
        HandleBulletGraphic(false);

        if (m_Explosion != null)
            m_Explosion.gameObject.SetActive(false);

        base.OnLeave();
    }

    public override void Kill()
    {
        m_IsExploding = true;
        HandleColliders(false);
        HandleBulletGraphic(false);
        if (m_Explosion != null)
        {
            m_Explosion.gameObject.SetActive(true);
            // The delay is the particle start lifetime, raised to at least 0.001 s; for example, a
            // lifetime of 0 gives 0.001. Invoke finds DestroyThis by its name string.
            Invoke("DestroyThis", m_Explosion.startLifetime < 0.001f ? 0.001f : m_Explosion.startLifetime);
        }
        else
            DestroyThis();
    }

    protected void HandleBulletGraphic(bool enalbe)
    {
        if (m_Ball != null)
        {
            m_Ball.SetActive(enalbe);
        }
        if (m_Glow != null)
        {
            m_Glow.SetActive(enalbe);
        }
        if (m_Trail != null)
        {
            m_Trail.SetActive(enalbe);
        }
    }

    private void DestroyThis()
    {
        if (m_Explosion != null)
            m_Explosion.gameObject.SetActive(false);
        // This is Bullet.Kill, which calls OnLeave, so the override above disables colliders,
        // graphics and the explosion.
        base.Kill();
    }
}
