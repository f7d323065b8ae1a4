/*
 * Base class for pickups. A collision with a Player calls Pickup, which raises the static
 * OnPickuUp event and plays the sound. It then either leaves at once or speeds away horizontally
 * and burns out, depending on DestroyOnPickup. Awake randomizes the starting point and speed on
 * the movement path, and OnEnter and OnLeave switch the movement controller on and off. Subclasses
 * override Pickup to apply their effect before calling base, and IsValid to say whether the drop
 * may be offered.
 */
using System;
using UnityEngine;

public abstract class Drop : Actor
{
    const float AFTER_PICKED_UP_SPEED = 8f;
    public bool DestroyOnPickup = true;

    /// <summary>
    /// The event is static, so it reports pickups from every drop.
    /// </summary>
    public static Action<Drop> OnPickuUp;
    public AudioClip PickupSound;
    public bool DestroyDropper;
    public int PickuUpScore;

    private MovementController m_MovementController;

    public Sprite GetImage()
    {
        var spriteRenderer = GetComponent<SpriteRenderer>();
        // Returns null when the object has no SpriteRenderer.
        if (!spriteRenderer)
        {
            return null;
        }
        return spriteRenderer.sprite;
    }

    public virtual bool IsValid()
    {
        return true;
    }

    protected virtual void Pickup(Player player)
    {
        if (OnPickuUp != null)
            OnPickuUp(this);

        if (PickupSound != null)
            AudioManager.Instance.PlayOneShot(PickupSound);

        if (DestroyOnPickup)
            OnLeave();
        else
        {
            // A drop that is not destroyed keeps existing, moving off at speed 8 while it burns
            // out.
            m_MovementController.SetHorizontalSpeed(AFTER_PICKED_UP_SPEED, false);
            Burnout(0.7f, 0f, true);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        m_MovementController = GetComponent<MovementController>();
        // The path start is chosen from 0 to 100 percent, and the speed from 10 to 40 percent of
        // the path per second.
        m_MovementController._CurrentPercentageOnPath = UnityEngine.Random.Range(0f, 100f);
        m_MovementController._PercentageOfPathPerSecond = UnityEngine.Random.Range(10f, 40f);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        HandleMainRenderer(true);

        ((IActorComponent)m_MovementController).OnActivated();
    }

    public override void OnLeave()
    {
        ((IActorComponent)m_MovementController).OnDeactivated();
        base.OnLeave();
    }

    protected override bool OnCollision(Actor other)
    {
        var player = other as Player;

        // Only a Player triggers a pickup; any other actor's collision returns false.
        if (player == null)
        {
            return false;
        }

        Pickup(player);

        return true;
    }
}
