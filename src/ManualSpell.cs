/*
 * Base for spells cast at a fixed world Position: Awake spawns the spell visual there, hidden, and
 * ActivateSpell runs a sequence that flies a particle ball in, fades the sprite, applies
 * power-dependent settings and fires the effect. The power comes from IMagicItem.Activate and must
 * be set before ActivateSpell, because Fire hands it to SpellLevelSet only after the fade.
 * Subclasses supply SpellLevelSet and override Activate(Vector3) to do the actual work.
 */
using System.Collections;
using UnityEngine;

public abstract class ManualSpell : Actor, IMagicItem, IActorItem
{
	[SerializeField] private GameObject SpellPrefab;
	[SerializeField] private float FlyInTime;
	[SerializeField] private float FadeInTime;
	[SerializeField] private Vector3 Position;

	private ParticleSystem Explosion;
	private ParticleSystem Ball;
	private GameObject _spell;
	private SpriteRenderer _renderer;
	private float _ExplosionTime;
	private IEnumerator m_FireRoutine;

	void IMagicItem.Activate(float spellPower)
	{
		m_SpellPower = spellPower;
	}

	void IMagicItem.Deactivate()
	{
		// Stopping the stored Fire routine while the fade is still running prevents SpellLevelSet
		// and Activate from being reached.
		if (m_FireRoutine != null)
			StopCoroutine(m_FireRoutine);
	}

	public Vector3 SetPosition
	{
		set { transform.position = value; }
	}

	void IActorItem.ActivateItem() { ActivateSpell(); }
	void IActorItem.DeactivateItem() { ((IMagicItem)this).Deactivate(); }
	void IActorItem.EnableItem() { }
	void IActorItem.DisableItem() { }

	protected virtual void Activate(Vector3 position)
	{
	}

	public void ActivateSpell()
	{
		m_FireRoutine = Fire();
		StartCoroutine(m_FireRoutine);
	}

	protected override void Awake()
	{
		base.Awake();
		_spell = GameObject.Instantiate(SpellPrefab);
		_spell.transform.position = Position;
		_renderer = _spell.GetComponent<SpriteRenderer>();

		// Ball and Explosion are optional children; missing ones stay null and their steps are
		// skipped.
		Transform t = _spell.transform.FindChild("Ball");
		Ball = t != null ? t.GetComponent<ParticleSystem>() : null;

		t = _spell.transform.FindChild("Explosion");
		Explosion = t != null ? t.GetComponent<ParticleSystem>() : null;

		// The sprite starts invisible and is only shown by the fade-in.
		SetRendererAlpha(0);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override void Start()
	{
	}

	private IEnumerator Fire()
	{
		if(FlyInTime > 0f)
		{
			// The fly-in is started but not awaited, so it runs alongside the fade-in.
			StartCoroutine(PerformFlyIn());
		}
		if(_renderer != null && FadeInTime > 0)
		{
			yield return StartCoroutine(FadeInRenderer());
		}
		SpellLevelSet(m_SpellPower);
		// Subclasses receive the configured Position, not the current transform position.
		Activate(Position);
		if (Explosion != null)
			yield return StartCoroutine(SpawnExplosion());
	}

	private IEnumerator PerformFlyIn()
	{
		float currentFlyInTime = 0f;
		if (Ball != null)
			Ball.Play();
		Vector3 startPosition = transform.position;
		while(currentFlyInTime < FlyInTime) 
		{
			// Interpolates from where this actor stood when the fly-in began toward Position; with
			// FlyInTime 2, after 1 second the spell is halfway.
			_spell.transform.position = Vector3.Lerp(startPosition, Position, currentFlyInTime / FlyInTime);
			currentFlyInTime += Time.deltaTime;
			yield return null;
		}
		if (Ball != null)
			Ball.Stop();
	}

    private float m_SpellPower;
    protected abstract void SpellLevelSet(float value);
    private IEnumerator SpawnExplosion()
	{
		Explosion.Play();
		// Waits one full particle duration before stopping emission.
		yield return new WaitForSeconds(Explosion.duration);		
		Explosion.Stop();
	}

	private IEnumerator FadeInRenderer()
	{
		float currentTime = 0;
		while(currentTime < FadeInTime)
		{
			SetRendererAlpha(Mathf.SmoothStep(0, 1, currentTime / FadeInTime));
			yield return null;
			currentTime += Time.deltaTime;
		}
		SetRendererAlpha(0f);
	}

	private void SetRendererAlpha(float alpha)
	{
		if(_renderer == null) { return; }
		Color c = _renderer.color;
		c.a = alpha;
		_renderer.color = c;
	}
}
