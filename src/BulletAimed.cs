/*
 * Aims the bullet once each time it enters, toward a target picked by the serialized TargetType.
 * The target is either the player or the first actor of a given clan found ahead within 1 to 25
 * units. Homing is turned off, so only the starting direction changes. If no Agent is found, the
 * direction set by Init is kept.
 */
using UnityEngine;

public sealed class BulletAimed : Bullet3D
{
    private enum TargetType
    {
        None,
        Player,
        NearestFriendlyFirefly,
        NearestHostileFirefly,
    }

    private const float MAX_DISTANCE = 25f;
    private const float MIN_DISTANCE = 1f;

    [SerializeField]
    private TargetType m_TargetType;

    public override void OnEnter()
    {
        base.OnEnter();

        // Clearing _Target stops Bullet.SetDirection from steering, and it also drops any target
        // passed in through Init.
        _Target = null;

        // A result that is not an Agent is treated as no target.
        var target = GetTarget(m_TargetType, this) as Agent;
        if (target != null)
        {
            _Direction = Vector3.Normalize(target.Transform.position - Transform.position);
        }
    }

    private static Actor GetTarget(TargetType targetType, Actor instigator)
    {
        switch (targetType)
        {
            case TargetType.Player:
                return FlightController.ActorManager.Player;
            case TargetType.NearestFriendlyFirefly:
                // Friendly fireflies are searched along -x and hostile ones along +x.
                return FlightController.ActorManager.GetFirstForwardActor(instigator, instigator.Transform.position, -Vector3.right, MIN_DISTANCE, MAX_DISTANCE, ActorClan.Friendly);
            case TargetType.NearestHostileFirefly:
                return FlightController.ActorManager.GetFirstForwardActor(instigator, instigator.Transform.position, Vector3.right, MIN_DISTANCE, MAX_DISTANCE, ActorClan.Hostile);
        }

        // TargetType.None, and any value not listed, gives no target.
        return null;
    }
}
