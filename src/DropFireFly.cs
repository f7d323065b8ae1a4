/*
 * A drop that creates its own Follower from a prefab once in Awake, parents it under the actor
 * container, and exposes it through Follower together with FireflyClan.
 */
using UnityEngine;

public sealed class DropFireFly : Drop
{
    [SerializeField]
    private Follower m_FollowerPrefab;

    private Follower m_FollowerInstance;

    internal Follower Follower
    {
        get
        {
            return m_FollowerInstance;
        }
    }

    public E_FireFlyClan FireflyClan;

    protected override void Awake()
    {
        base.Awake();

        m_FollowerInstance = Instantiate(m_FollowerPrefab);
        m_FollowerInstance.Transform.SetParent(FlightController.ActorContainer);
    }
}
