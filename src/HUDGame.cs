/*
 * Drives the in-flight HUD each frame. It counts the mission timer down and eases the player's and
 * any boss's health bars, the light charge bar and the shown score toward their current values. It
 * also refreshes the objective text and the elixir buttons. The player is looked up lazily in
 * Update, and everything after that lookup waits until the actor manager reports one. Score
 * changes and event announcements arrive through ScoreManager events, which are subscribed in
 * OnEnable and removed in OnDisable. The score feeds a looping coroutine, and each announcement
 * runs its own fade coroutine.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class HUDGame : MonoBehaviour
{
	#region Consts

	/// <summary>
	/// Seconds for the announcement fade in and out; the fade out loop ends at alpha 0.3 or below,
	/// so the text leaves before the full out time.
	/// </summary>
	private const float ANNAUCE_FADE_IN_TIME	= 0.1f;
	private const float ANNAUCE_FADE_OUT_TIME	= 0.8f;

	/// <summary>
	/// Multiplies the gap between target and shown score per second, so a larger gap closes faster.
	/// </summary>
	private const float MIN_SCORE_INCREMENT_PER_SEC = 4.0f;

	/// <summary>
	/// Divided by ten in AnimateHealthBar, giving a floor of 0.5 bar widths per second.
	/// </summary>
	private const float ANIMATE_HEATLH_BAR_MIN_SPEED = 5.0f;

	/// <summary>
	/// Minutes first, then seconds, which UpdateTimer already pads to two digits.
	/// </summary>
	private const string TIMER_FORMAT = "{0}:{1}";

	#endregion

    #region Inspector members

	// Health bar
	[SerializeField]							[Header("Health bar")]
	private UI2DSprite		m_HealthBar;
	[SerializeField]							private UI2DSprite		m_HealthBarSpark;

	[SerializeField]							private UI2DSprite		m_LightChargeBar;
	[SerializeField]							private UI2DSprite		m_LightChargeBarSpark;

	[SerializeField]							private UILabel			m_HealthBarLabel;

	// Boss
	[SerializeField][Header("Boss")]		private UI2DSprite		m_BossAvatar;
	[SerializeField]							private UI2DSprite		m_BossHealthBar;
	[SerializeField]							private UILabel			m_BossHealthBarLabel;
	[SerializeField]							private UILabel			m_BossName;

	// Misc. texts
	[SerializeField][Header("Middle texts")]private UILabel			m_EventAnnaucer;
	[SerializeField]							private UILabel			m_ScoreValueLabel;
	[SerializeField]							private UILabel			m_PrimaryObjectiveLabel;
	[SerializeField]							private UILabel			m_Timer;

	//Elixirs
	[SerializeField][Header("Elixirs")]		
	private UIButton		m_ElixirButton1;
	[SerializeField]							private UIButton		m_ElixirButton2;
	[SerializeField]							private UILabel			m_ElixirLabel1;
	[SerializeField]							private UILabel			m_ElixirLabel2;
	[SerializeField]							private UI2DSprite		m_ElixirSprite1;
	[SerializeField]							private UI2DSprite		m_ElixirSprite2;

	//Spells
	[SerializeField][Header("Spells")]		private GuiSpellBar		m_SpellBar;

	// Others
	[SerializeField][Header("Other")]		private UIButton		m_FireButton;
	#endregion

	#region Private members

	Player	m_Player;

	int		m_LastShownScore;
	int		m_NewScore;

	bool	m_Animate;
	/// <summary>
	/// Seconds left in the wave; a negative value stops the timer, and m_TimeToEndLast holds the
	/// value last written to the label.
	/// </summary>
	float	m_TimeToEnd;
	float	m_TimeToEndLast;

	float m_LightChargeVelocity;
	Coroutine m_AnimateScoreCoroutine;
	#endregion
	
	void Awake()
	{
		m_TimeToEnd = Game.CurrentMission != null && Game.CurrentMission.Wave != null ? Game.CurrentMission.Wave._TotalTime : 0.0f;
		// Starting one second above makes the first UpdateTimer call pass its full-second check
		// and draw the label at once.
		m_TimeToEndLast = m_TimeToEnd + 1.0f;

		// Below any real score, so AnimateScore writes the label on its first frame even while the
		// score is still 0.
		m_LastShownScore = -1;
		m_AnimateScoreCoroutine = StartCoroutine(AnimateScore());

		// With no current mission, as in the first line, both elixir sprites are empty.
		m_ElixirSprite1.sprite2D =
			Game.CurrentMission != null && Game.CurrentMission.SelectedElixirs.Count > 0 ? Game.CurrentMission.SelectedElixirs[0].ItemSprite : null;
		m_ElixirSprite2.sprite2D =
			Game.CurrentMission != null && Game.CurrentMission.SelectedElixirs.Count > 1 ? Game.CurrentMission.SelectedElixirs[1].ItemSprite : null;
	}

	void OnEnable()
	{
		FlightController.ScoreManager.OnEventHappend	+= Annauce;
		FlightController.ScoreManager.OnScoreChanged	+= ScoreChanged;

		// Stays hidden until Update finds a boss.
		m_BossAvatar.transform.parent.gameObject.SetActive(false);
		m_FireButton.gameObject.SetActive(false);
		// Awake has started one for the first enable; OnDisable stops it, so a later OnEnable
		// starts a new one.
		if (m_AnimateScoreCoroutine == null)
			m_AnimateScoreCoroutine = StartCoroutine(AnimateScore());
	}
	
	void OnDisable()
	{
		if (m_AnimateScoreCoroutine != null)
		{
			StopCoroutine(m_AnimateScoreCoroutine);
			m_AnimateScoreCoroutine = null;
		}

		FlightController.ScoreManager.OnEventHappend	-= Annauce;
		FlightController.ScoreManager.OnScoreChanged	-= ScoreChanged;
	}

	void Update()
	{
		this.UpdateTimer();
		this.AnimateScore();

		// Spell bars are set only on the frame the player first appears; until then the rest of
		// Update is skipped, which the later uses of m_Player rely on.
		if (m_Player == null)
		{
			if (FlightController.ActorManager.Player == null)
			{
				return;
			}

			m_Player = FlightController.ActorManager.Player;

			if (Game.CurrentMission != null)
			{
				m_SpellBar.SetLeftSpellBar(Game.CurrentMission.FirstSpellClan, 0, 1, m_Player);
				m_SpellBar.SetRightSpellBar(Game.CurrentMission.SecondSpellClan, 2, 3, m_Player);
			}
		}

		AnimateHealthBar(m_Player, m_HealthBar, m_HealthBarLabel);

		// Searched every frame, so the boss panel follows whichever boss is active and hides when
		// none is.
		Agent boss = FlightController.ActorManager.ActiveActors.Find(a => a is Agent && ((Agent)a).IsBoss) as Agent;
		m_BossAvatar.transform.parent.gameObject.SetActive(boss != null);
		if (boss != null)
		{
			m_BossName.text = boss.Name;
			AnimateHealthBar(boss, m_BossHealthBar, m_BossHealthBarLabel);
		}

		if (FlightController.ObjectiveManager.PrimaryObjective != null)
		{
			m_PrimaryObjectiveLabel.text = FlightController.ObjectiveManager.PrimaryObjective.ToString();
		}

		UpdateElixirButton(m_ElixirButton1, m_ElixirLabel1, 0);
		UpdateElixirButton(m_ElixirButton2, m_ElixirLabel2, 1);


		// The smoothing time is 13 frame durations, so the bar trails the charge by a similar
		// number of frames at any frame rate.
		this.m_LightChargeBar.fillAmount = Mathf.SmoothDamp(m_LightChargeBar.fillAmount, m_Player.LightCharge / Player.MAX_LIGHTCHARGE, ref this.m_LightChargeVelocity, 13 * Time.deltaTime);


		PositionSpark(m_HealthBar.fillAmount, m_HealthBar, m_HealthBarSpark);
		PositionSpark(m_LightChargeBar.fillAmount, m_LightChargeBar, m_LightChargeBarSpark);
	}

	private void PositionSpark(float distance, UIWidget parent, UI2DSprite spark)
	{
		// Keeps the spark inside the bar: on a 200-wide bar at full fill it sits at 194, not 200.
		spark.transform.localPosition = new Vector3(parent.width * Mathf.Min(distance, 0.97f), 0, 0);
	}

	private void UpdateTimer()
	{
		if (m_TimeToEnd < 0.0f)
		{
			return;
		}

		m_TimeToEnd -= Time.deltaTime;

		// The timer shows only full seconds and need only few changes per second.
		// So skip these update if it's not interested with full second.
		if (m_TimeToEnd + 1.0f > m_TimeToEndLast)
		{
			return;
		}

		// With 89.98 seconds left, Minutes is 1 and Seconds 29, so the label reads 1:29; the next
		// write comes once the count is a full second below this value.
		TimeSpan span = TimeSpan.FromSeconds(m_TimeToEnd);

		m_Timer.text = string.Format(TIMER_FORMAT, Convert.ToString(span.Minutes), span.Seconds.ToString("00"));

		m_TimeToEndLast = m_TimeToEnd;
	}

	private void UpdateElixirButton(UIButton button, UILabel label, int index)
	{
		if (Game.CurrentMission == null)
		{
			return;
		}

		float	cooldown = m_Player.ElixirManager.GetCooldown(index);

		// The slot is hidden only when it holds no elixir and no cooldown is running, so a button
		// used to zero stays visible until its cooldown ends.
		if ((Game.CurrentMission.SelectedElixirs.Count <= index || Game.CurrentMission.SelectedElixirs[index] == null || Game.CurrentMission.SelectedElixirs[index].Count == 0) &&
			cooldown == 0.0f)
		{
			if (button.gameObject.activeInHierarchy)
			{
				button.transform.parent.gameObject.SetActive(false);
			}
			return;
		}

		if (!button.gameObject.activeInHierarchy)
		{
			button.transform.parent.gameObject.SetActive(true);
		}

		// While cooling down, the label shows whole seconds, so 4.6 shows as 5, and the button
		// cannot be pressed.
		if (cooldown <= 0.0f)
		{
			label.text = string.Empty;
			button.isEnabled = true;
		}
		else
		{
			label.text = cooldown.ToString("0");
			button.isEnabled = false;
		}
	}


	private void AnimateHealthBar(Agent actor, UI2DSprite healthBar, UILabel healthBarLabel)
	{
		// Fill is health over starting hit points; a null actor empties the bar and clears the
		// label.
		float targetFill = actor != null ? actor.Health / actor.m_InnerData.StartHitPoints : 0.0f;

		if (healthBarLabel != null && healthBarLabel.gameObject.activeSelf)
		{
			if (actor != null)
			{
				healthBarLabel.text = actor.Health + "/" + actor.m_InnerData.StartHitPoints;
			}
			else
			{
				healthBarLabel.text = String.Empty;
			}
		}

		if (healthBar.fillAmount != targetFill)
		{
			// With both fills between 0 and 1, the gap never exceeds the floor of 5. The bar
			// therefore moves 0.5 of its width per second either way, so halving health takes
			// about a second.
			float deltaSpeed = Mathf.Max(Mathf.Abs(healthBar.fillAmount - targetFill), ANIMATE_HEATLH_BAR_MIN_SPEED) / 10.0f;
			float deltaMove = Time.deltaTime * deltaSpeed;
			if (healthBar.fillAmount > targetFill)
			{
				deltaMove *= -1.0f;
			}
		
			healthBar.fillAmount += deltaMove;
			// Snaps to the target within 0.01 so the bar settles on it instead of stepping past it
			// each frame.
			if (Mathf.Abs(healthBar.fillAmount - targetFill) < 0.01)
			{
				healthBar.fillAmount = targetFill;
			}
		}
	}

	void ScoreChanged(int newScore)
	{
		m_NewScore = newScore;
	}

	IEnumerator AnimateScore()
	{
		while (true)
		{
			if (m_NewScore > m_LastShownScore)
			{
				// Rounding up keeps the step at least 1 whenever the gap and frame time are
				// positive; a gap of 100 at 0.016 s per frame gives 6.4, so 7.
				int increment = Mathf.CeilToInt((m_NewScore - m_LastShownScore) * Time.deltaTime * MIN_SCORE_INCREMENT_PER_SEC);
				m_LastShownScore += increment;

				m_ScoreValueLabel.text = m_LastShownScore.ToString();

				// Clamps so the stored value does not stay above the target.
				if (m_LastShownScore >= m_NewScore)
				{
					m_LastShownScore = m_NewScore;
				}
			}

			yield return null;
		}
	}

	public void Annauce(string text)
	{
		// Started by method name with the text as its argument, so each announcement gets its own
		// coroutine.
		StartCoroutine("FadeTextInOut", text);
	}

	IEnumerator FadeTextInOut(string text)
	{
		// Waits while another announcement is on screen. The first waiter to resume sets the text
		// and the rest keep waiting, so announcements appear one at a time.
		while (!string.IsNullOrEmpty(m_EventAnnaucer.text))
		{
			yield return null;
		}

		m_EventAnnaucer.text = text;
		m_EventAnnaucer.alpha = 0;
		float currentTime = 0;

		while (currentTime < ANNAUCE_FADE_IN_TIME)
		{
			m_EventAnnaucer.alpha = Mathf.SmoothStep(0.0f, 1.0f, currentTime / ANNAUCE_FADE_IN_TIME);
			yield return null;
			currentTime += Time.deltaTime;
		}
		
		currentTime = 0;

		// SmoothStep runs from 1 to 0 over ANNAUCE_FADE_OUT_TIME, but the loop ends as soon as
		// alpha reaches 0.3 or lower.
		while (m_EventAnnaucer.alpha > 0.3f)
		{
			m_EventAnnaucer.alpha = Mathf.SmoothStep(1.0f, 0.0f, currentTime / ANNAUCE_FADE_OUT_TIME);
			yield return null;
			currentTime += Time.deltaTime;
		}
	
		// Clearing the text ends this announcement and lets the next waiting one start; alpha is
		// reset to 0 when that one begins.
		m_EventAnnaucer.text = string.Empty;
	}
} 
