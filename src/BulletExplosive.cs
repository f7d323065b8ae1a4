/*
 * Replaces Bullet3D's death with a timed area hit. Kill starts the Explode coroutine once. The
 * coroutine freezes the bullet, hides its graphics, and shows ExplosionEffect for EffectDuration
 * seconds. It then damages every Agent of the opposing clan within _ExplosionRadius and runs
 * Bullet3D.Kill. Awake scales the effect so that its half-width matches the radius. OnLeave stops
 * a pending explosion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class BulletExplosive : Bullet3D
{
    public bool _ExplodeOnHit = true;
    public GameObject ExplosionEffect;
    public float _ExplosionRadius = 4f;
    public float EffectDuration;

    private Coroutine m_ExplosionCoroutine;

    protected override void Awake()
    {
        base.Awake();
        // Bullet3D.Awake has hidden the effect; it is shown while its bounds are read, since an
        // inactive renderer has none, and hidden again.
        ExplosionEffect.SetActive(true);
        ScaleExplosionEffect();
        ExplosionEffect.SetActive(false);
    }

    public override void Kill()
    {
        // Further Kill calls during an explosion are ignored.
        if (m_ExplosionCoroutine == null)
            m_ExplosionCoroutine = StartCoroutine(Explode());
    }

    public override void OnLeave()
    {
        if (m_ExplosionCoroutine != null)
        {
            StopCoroutine(m_ExplosionCoroutine);
            m_ExplosionCoroutine = null;
        }
        ExplosionEffect.SetActive(false);
        base.OnLeave();
    }

    private IEnumerator Explode()
    {
        // Setting this flag makes Bullet3D.OnUpdate stop moving the bullet while it explodes.
        m_IsExploding = true;
        HandleBulletGraphic(false);

        var timeStart = Time.timeSinceLevelLoad;

        ExplosionEffect.SetActive(true);

        // The wait uses level time and yields one frame per check. With an EffectDuration of 0,
        // the damage is dealt within the same Kill call.
        while (Time.timeSinceLevelLoad < timeStart + EffectDuration)
        {
            yield return null;
        }
        List<Actor> hitActors = null;

        if (Clan == ActorClan.Friendly)
        {
            hitActors = FlightController.ActorManager.GetActorsInRadius<Agent>(m_Transform.position, _ExplosionRadius, ActorClan.Hostile);
        }
        else if (Clan == ActorClan.Hostile)
        {
            hitActors = FlightController.ActorManager.GetActorsInRadius<Agent>(m_Transform.position, _ExplosionRadius, ActorClan.Friendly);
        }

        // hitActors stays null when the Clan is neither Friendly nor Hostile: no one is hit.
        int i = 0;
        while (hitActors != null && i < hitActors.Count)
        {
            hitActors[i].TakeDamage(_Damage);
            i++;
        }

        ExplosionEffect.SetActive(false);
        // The field is cleared before base.Kill, so the OnLeave it triggers does not stop this
        // coroutine.
        m_ExplosionCoroutine = null;
        // Bullet3D.Kill plays the Explosion child, if present, before the bullet leaves.
        base.Kill();
    }

    private void ScaleExplosionEffect()
    {
        // A bounds width of 2 gives a half-width of 1. With radius 4, the scale is multiplied by
        // 4, so the effect spans the full 8-unit diameter.
        var sizeExplosion = ExplosionEffect.GetComponent<Renderer>().bounds.size.x * .5f;
        var additionalScale = _ExplosionRadius / sizeExplosion;
        ExplosionEffect.transform.localScale = ExplosionEffect.transform.localScale * additionalScale;
    }
}
