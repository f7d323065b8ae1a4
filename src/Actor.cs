using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of everything that takes part in a flight: pooled, so it is entered and left rather than
/// created and destroyed. While active it is registered with the ActorManager, which updates it
/// every frame; it leaves by itself once it is outside the gameplay area.
/// </summary>
public abstract class Actor : MonoBehaviour, IActor
{
    public enum ActorClan
    {
        Friendly,
        Hostile,
        Neutral
    }

    #region Events

    public static Action<Actor> OnKilled;
    public static Action<Actor, float> OnTakeDamage;

    /// <summary>
    /// Raised when the actor leaves, so its pool can take it back.
    /// </summary>
    public Action<Actor> OnActorLeave;

    #endregion

    #region Serialized Fields

    /// <summary>
    /// Display name, shown in mission objectives; read on prefabs too.
    /// </summary>
    [SerializeField]
    private string m_Name;

    [SerializeField]
    protected Renderer m_MainRenderer;

    /// <summary>
    /// Set on prefabs (drops are Neutral); agents, bullets and spells set it in code.
    /// </summary>
    [SerializeField]
    private ActorClan m_Clan;

    #endregion

    protected Transform m_Transform;

    private IActorComponent[] m_Components;
    private bool m_IsActive;
    private Coroutine m_Burnout;
    private Coroutine m_Burnin;
    private bool m_LeaveAfterBurnout;
    private bool m_Burnt;

    private const float BURNIN_TIME = 0.5f;

    #region Properties

    public ActorClan Clan
    {
        get { return m_Clan; }
        set { m_Clan = value; }
    }

    public Transform Transform
    {
        get { return m_Transform; }
    }

    public string Name
    {
        get { return m_Name; }
    }

    /// <summary>
    /// True before the first OnEnter and after OnLeave.
    /// </summary>
    public bool IsInactive
    {
        get { return !m_IsActive; }
    }

    #endregion

    #region Unity Callbacks

    protected virtual void Awake()
    {
        m_Transform = transform;

        m_Components = GetComponents<IActorComponent>();
        for (int i = 0; i < m_Components.Length; i++)
        {
            m_Components[i].OnInitialize(this);
        }

        // Actors wait hidden until they are entered.
        HandleRenderers(false);
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnDestroy()
    {
        for (int i = 0; i < m_Components.Length; i++)
        {
            m_Components[i].OnDeinitialize();
        }

        if (m_IsActive)
        {
            FlightController.ActorManager.UnregisterActor(this);
        }
    }

    /// <summary>
    /// Both sides of a touch get this; each side handles it only while both are active.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        Actor actor = other.GetComponentInParent<Actor>();
        if (actor == null || IsInactive || actor.IsInactive)
        {
            return;
        }

        OnCollision(actor);
    }

    #endregion

    #region Pooling

    public virtual void OnEnter()
    {
        m_IsActive = true;
        HandleColliders(true);
        FlightController.ActorManager.RegisterActor(this);
    }

    /// <summary>
    /// Leaving twice does nothing the second time, so a pool never gets the actor back twice.
    /// </summary>
    public virtual void OnLeave()
    {
        if (!m_IsActive)
        {
            return;
        }

        if (m_Burnt)
        {
            StopBurning();
        }

        FlightController.ActorManager.UnregisterActor(this);
        HandleRenderers(false);
        HandleColliders(false);
        m_IsActive = false;

        if (OnActorLeave != null)
        {
            OnActorLeave(this);
        }
    }

    public virtual void OnUpdate()
    {
        for (int i = 0; i < m_Components.Length; i++)
        {
            m_Components[i].OnUpdate();
        }

        // Outside the gameplay area objects disappear (see App.GamplayScreen3D).
        if (!FlightController.App.GamplayScreen3D.Contains((Vector2)m_Transform.position))
        {
            OnLeave();
        }
    }

    #endregion

    #region Actor Methods

    public virtual void Kill()
    {
        if (OnKilled != null)
        {
            OnKilled(this);
        }
    }

    public virtual void TakeDamage(float damage)
    {
        if (OnTakeDamage != null)
        {
            OnTakeDamage(this, damage);
        }
    }

    /// <summary>
    /// Called when this actor touches another active one. Returns true when the touch counted.
    /// </summary>
    protected virtual bool OnCollision(Actor other)
    {
        return false;
    }

    /// <summary>
    /// Neutral actors are hostile to no one.
    /// </summary>
    public bool IsHostile(Actor other)
    {
        return Clan != other.Clan && Clan != ActorClan.Neutral && other.Clan != ActorClan.Neutral;
    }

    #endregion

    #region Graphics

    protected void HandleRenderers(bool enable)
    {
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
        {
            renderer.enabled = enable;
        }
    }

    protected void HandleMainRenderer(bool enable)
    {
        m_MainRenderer.enabled = enable;
    }

    public void HandleColliders(bool enable)
    {
        foreach (Collider2D collider in GetComponentsInChildren<Collider2D>(true))
        {
            collider.enabled = enable;
        }
    }

    /// <summary>
    /// Fades the renderers out over duration after delay, and leaves at the end when leave is
    /// set. A burnout already under way keeps its timing; only the wish to leave is added to it.
    /// </summary>
    protected void Burnout(float duration, float delay, bool leave = false)
    {
        m_LeaveAfterBurnout |= leave;

        if (m_Burnout != null)
        {
            return;
        }

        if (m_Burnin != null)
        {
            StopCoroutine(m_Burnin);
            m_Burnin = null;
        }

        m_Burnt = true;
        m_Burnout = StartCoroutine(Burn(1f, 0f, duration, delay));
    }

    /// <summary>
    /// Shows the renderers and fades them in; enters first when enter is set.
    /// </summary>
    public void Burnin(bool enter)
    {
        StopBurning();

        if (enter)
        {
            OnEnter();
        }

        HandleRenderers(true);
        m_Burnt = true;
        m_Burnin = StartCoroutine(Burn(0f, 1f, BURNIN_TIME, 0f));
    }

    private IEnumerator Burn(float from, float to, float duration, float delay)
    {
        SetAlpha(from);

        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            SetAlpha(Mathf.Lerp(from, to, time / duration));
            yield return null;
        }
        SetAlpha(to);

        m_Burnout = null;
        m_Burnin = null;

        if (m_LeaveAfterBurnout)
        {
            OnLeave();
        }
    }

    /// <summary>
    /// Stops any fading and makes the renderers opaque again, ready for the next enter.
    /// </summary>
    private void StopBurning()
    {
        if (m_Burnout != null)
        {
            StopCoroutine(m_Burnout);
            m_Burnout = null;
        }
        if (m_Burnin != null)
        {
            StopCoroutine(m_Burnin);
            m_Burnin = null;
        }

        m_LeaveAfterBurnout = false;
        m_Burnt = false;
        SetAlpha(1f);
    }

    /// <summary>
    /// Sprites fade through their colour, other renderers through the "_Color" of their material.
    /// </summary>
    private void SetAlpha(float alpha)
    {
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
        {
            SpriteRenderer sprite = renderer as SpriteRenderer;
            if (sprite != null)
            {
                Color color = sprite.color;
                color.a = alpha;
                sprite.color = color;
            }
            else
            {
                Color color = renderer.material.GetColor("_Color");
                color.a = alpha;
                renderer.material.SetColor("_Color", color);
            }
        }
    }

    #endregion
}
