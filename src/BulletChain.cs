/*
 * Chains a hit across several enemies. On the first hit, m_ActorIndex is -1, so the bullet
 * collects the nearest agents ahead, removes the one it just hit, and doubles its speed. Each
 * later hit moves to the next agent in the list, multiplies the damage by m_DamageReduction, and
 * places a copy of the explosion effect at that agent. The chain ends after m_AffectedEnemies - 1
 * follow-ups or when the list runs out. OnEnter restores the damage, speed and index that the
 * chain changed.
 */
#region

using System.Collections.Generic;
using UnityEngine;

#endregion

public sealed class BulletChain : Bullet3D
{
    [SerializeField, Range(.1f, 1f)]
    private float m_DamageReduction = 1f;

    [SerializeField, Range(2, 10)]
    private int m_AffectedEnemies = 3;

    /// <summary>
    /// The list is filled once per flight, on the first hit, and read in order by m_ActorIndex.
    /// </summary>
    private List<Agent> m_ActorsToKill;

    /// <summary>
    /// Holds the starting damage so that each reuse of the bullet begins at full damage.
    /// </summary>
    private float m_Damage;
    private ParticleSystem[] m_Effects;
    private int m_DamagedEnemies;
    private int m_ActorIndex;

    protected override void Awake()
    {
        base.Awake();
        m_KillAfterCollision = false;

        // For example, with 3 affected enemies the list has room for 2 follow-up targets.
        m_DamagedEnemies = m_AffectedEnemies - 1;
        m_ActorsToKill = new List<Agent>(m_DamagedEnemies);

        if (m_Explosion != null)
        {
            m_Effects = new ParticleSystem[m_DamagedEnemies];
            for (int i = 0; i < m_DamagedEnemies; i++)
            {
                // One hidden copy of the explosion effect is made per follow-up target, parented
                // to the bullet.
                var effect = Instantiate(m_Explosion);
                effect.transform.parent = m_Transform;
                effect.gameObject.SetActive(false);
                m_Effects[i] = effect;
            }
        }
    }

    protected override void OnDestroy()
    {
        // The effect copies are destroyed here because they may have been moved under the actor
        // container.
        m_ActorsToKill.Clear();
        if (m_Effects != null)
            for (int i = 0; i < m_Effects.Length; i++)
                if (m_Effects[i] != null)
                    Destroy(m_Effects[i].gameObject);
        base.OnDestroy();
    }

    protected override bool OnCollision(Actor actor)
    {
        var result = base.OnCollision(actor);

        if (result)
        {
            if (m_ActorIndex == -1)
            {
                m_ActorsToKill.Clear();
                // Asking for one more agent than needed leaves up to m_DamagedEnemies after the
                // agent just hit is removed.
                m_ActorsToKill = FlightController.ActorManager.GetNearestForwardAgents(this, Clan == ActorClan.Friendly, ref m_ActorsToKill, m_DamagedEnemies + 1);
                m_ActorsToKill.Remove(actor as Agent);

                // The speed doubles only once per flight; OnEnter restores it from the data.
                m_Speed *= 2f;
            }

            m_ActorIndex++;

            // With 3 affected enemies, the first hit targets entry 0, the second targets entry 1,
            // and the third reaches index 2 and kills the bullet, so three enemies are hit in all.
            if (m_ActorsToKill.Count == 0 || m_ActorIndex >= m_DamagedEnemies || m_ActorIndex >= m_ActorsToKill.Count)
            {
                Kill();
            }
            else
            {
                var agent = m_ActorsToKill[m_ActorIndex];
                // The reduction is applied after base.OnCollision, so the first enemy takes full
                // damage. With a reduction of 0.5 and damage 20, the next enemies take 10 and then
                // 5.
                _Damage *= m_DamageReduction;
                _Target = agent;

                if (m_Effects != null && m_Effects[m_ActorIndex] != null)
                {
                    var trans = m_Effects[m_ActorIndex].transform;
                    // The effect is detached so it stays on the target's position while the bullet
                    // moves on.
                    trans.parent = FlightController.ActorContainer.transform;
                    trans.position = agent.Transform.position;
                    m_Effects[m_ActorIndex].gameObject.SetActive(true);
                }
            }
        }
        return result;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // The damage Init gave is stored on entering (OnLeave clears it) so the chain reduces it
        // from full damage on each pooled reuse.
        if (m_Damage <= 0)
            m_Damage = _Damage;

        _Damage = m_Damage;
        // This undoes the doubled speed left over from the previous flight.
        m_Speed = _Data._Speed;
        // An index of -1 marks that no hit has happened yet on this flight.
        m_ActorIndex = -1;
    }

    public override void OnLeave()
    {
        _Target = null;
        m_Damage = 0f;
        if (m_Effects != null)
            for (int i = 0; i < m_Effects.Length; i++)
            {
                // The effects are put back under the bullet and hidden, ready for the next flight.
                m_Effects[i].transform.parent = m_Transform;
                m_Effects[i].gameObject.SetActive(false);
            }

        base.OnLeave();
    }
}
