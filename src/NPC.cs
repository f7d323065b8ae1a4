/*
 * Ties the required MovementController to the NPC lifecycle. It is activated on enter, deactivated
 * on leave or death, reset on resume, and given the same speed coefficient as the agent.
 */
using UnityEngine;

[RequireComponent(typeof(MovementController))]
public abstract class NPC : Agent {
    [SerializeField]
    protected AudioClip m_SpawnSound;
    

    #region Pooling

    public override void OnEnter()
    {
        base.OnEnter();

        if (m_SpawnSound != null)
        {
            Singleton<AudioManager>.Instance.PlayOneShot(m_SpawnSound);
        }

        ((IActorComponent)m_MovementController).OnActivated();
    }

    public override void OnLeave()
    {
        ((IActorComponent)m_MovementController).OnDeactivated();
        base.OnLeave();
    }

    public override void Kill()
    {
        ((IActorComponent)m_MovementController).OnDeactivated();

        // Movement is deactivated first, before the base death handling runs.
        base.Kill();
    }

    public override void Resume()
    {
        base.Resume();

        m_MovementController.Reset();
    }

    public override void AdjustSpeed(float coefficient, float duration)
    {
        base.AdjustSpeed(coefficient, duration);

        m_MovementController.AdjustSpeed(coefficient);
    }
    #endregion
}
