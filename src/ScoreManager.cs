/*
 * Keeps the running score for a level by listening to static game events: damage to hostile
 * agents, kills of hostile agents, pickups and player spell casts, plus objective points passed in
 * directly. Every score change goes through AddScore, which updates the total and sends it to
 * OnScoreChanged. Kills landing close together in time are multiplied, and reaching a new
 * multiplier tier sends a localized announcement through OnEventHappend. Awake must run before any
 * handler, since it creates the per-category totals and the kill time list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;

public class ScoreManager : MonoBehaviour
{
    /// <summary>
    /// Each value keys one running total in m_Collected.
    /// </summary>
    public enum ActionType
    {
        DarkFireflyDefeat,
        Collected,
        DamageDealt,
        Objectives
    }

    /// <summary>
    /// Localization keys for the multi-kill announcements.
    /// </summary>
    private const string DIVINE = "ScoreManager.Divine";
    private const string FEEL_THE_LIGHT = "ScoreManager.FeelTheLight";
    private const string TRIPLE_HIT = "ScoreManager.TripleHit";
    private const string DOUBLE_HIT = "ScoreManager.DoubleHit";

    public System.Action<int> OnScoreChanged;
    public System.Action<string> OnEventHappend;

    private int m_Score;

    /// <summary>
    /// Times, in seconds since level load, of recent hostile kills, pruned to the multi-hit window
    /// on each kill.
    /// </summary>
    private List<float> m_HitTimes;

    private int m_Killed;
    private int m_GreenSpellCasts;
    private int m_BlueSpellCasts;

    /// <summary>
    /// Length in seconds of the window within which kills count together for the multiplier.
    /// </summary>
    [SerializeField]
    private float m_TimeForMultipleHit = 1.5f;

    /// <summary>
    /// Damage needed per score point; partial points are truncated.
    /// </summary>
    [SerializeField]
    private int m_pointPerXDamage = 10;

    /// <summary>
    /// Score needed per unit of light reward.
    /// </summary>
    [SerializeField]
    private int m_LightPerXScore = 10;

    private Dictionary<ActionType, int> m_Collected;

    private ObjectiveManager m_ObjectiveManager;

    public int GetScoreForAction(ActionType type)
    {
        // Every ActionType has an entry once Awake has run, so this lookup works for each of them.
        return m_Collected[type];
    }

    public int GetTotalScore()
    {
        return m_Score;
    }

    public int GetLightReward()
    {
        // Integer division: a score of 95 at 10 per light gives 9.
        return m_Score / m_LightPerXScore;
    }

    public int GetKilledCount()
    {
        return m_Killed;
    }

    public int GetGreenSpellCasts()
    {
        return m_GreenSpellCasts;
    }

    public int GetBlueSpellCasts()
    {
        return m_BlueSpellCasts;
    }

    /// <summary>
    /// This is the easiest way to call ScoreManager since it is not completed when EventManager is registering OnScoreUpdate event to ScoreManager
    /// If you know what you are doing go for Awake and look how EventManager is connecting to ScoreManager
    /// </summary>
    public void AddUpObjectives(int objectiveScore)
    {
        m_Collected[ActionType.Objectives] += objectiveScore;
        AddScore(objectiveScore);
    }


    private void Awake()
    {
        m_Collected = new Dictionary<ActionType, int>();

        // The cast assumes the enum values run from zero upward without gaps, which holds for
        // ActionType as declared.
        for(int i = 0; i < Enum.GetNames(typeof(ActionType)).Length;i++)
        {
            m_Collected.Add((ActionType)i, 0);
        }

        m_HitTimes = new List<float>();

        // The subscriptions are to static events, so OnDestroy removes each one to keep a
        // destroyed manager from receiving them.
        Actor.OnKilled += AddUpFireFlyDefeated;
        Actor.OnTakeDamage += AddUpDamage;
        Agent.OnCastSpell += OnCastSpell;
        Drop.OnPickuUp += AddUpPickup;
    }

    private void OnDestroy()
    {
        Actor.OnKilled -= AddUpFireFlyDefeated;
        Actor.OnTakeDamage -= AddUpDamage;
        Agent.OnCastSpell -= OnCastSpell;
        Drop.OnPickuUp -= AddUpPickup;
    }

    /// <summary>
    /// Counts only casts by the player and only for the green and blue clans; other clans are
    /// ignored.
    /// </summary>
    private void OnCastSpell(Agent agent, E_FireFlyClan clan)
    {
        if(!agent.IsPlayer)
        {
            return;
        }

        switch (clan)
        {
            case E_FireFlyClan.Green:
                m_GreenSpellCasts += 1;
                break;
            case E_FireFlyClan.Blue:
                m_BlueSpellCasts += 1;
                break;
        }
    }

    /// <summary>
    /// Only agents score. Damage to a hostile agent gives damage divided by m_pointPerXDamage,
    /// truncated, so 25 damage at 10 per point gives 2. Other agents give zero, but AddScore still
    /// runs and raises OnScoreChanged.
    /// </summary>
    private void AddUpDamage(Actor actor, float damage)
    {
        if (!(actor is Agent))
        {
            return;
        }

        int scoreDiff = 0;
        if (actor.Clan == Actor.ActorClan.Hostile)
        {
            scoreDiff = (int)(damage / m_pointPerXDamage);
            m_Collected[ActionType.DamageDealt] += scoreDiff;
        }

        AddScore(scoreDiff);
    }

    private void AddUpFireFlyDefeated(Actor actor)
    {
        if (!(actor is Agent) || actor.Clan != Actor.ActorClan.Hostile)
        {
            return;
        }

        Agent agent = actor as Agent;
        // The kill score is multiplied by the multi-hit factor first, and both the category total
        // and the overall score get the multiplied value.
        int scoreDiff = agent.m_InnerData.KillScore;

        scoreDiff = ApplyMultiHitCoef(scoreDiff);

        m_Collected[ActionType.DarkFireflyDefeat] += scoreDiff;
        AddScore(scoreDiff);

        // The kill counter also needs IsEnemy, so a hostile agent that is not an enemy adds score
        // but is not counted.
        if (agent != null && agent.IsEnemy)
        {
            m_Killed++;
        }
    }

    /// <summary>
    /// Records this kill, drops kill times older than the window and picks the factor from how many
    /// remain: 2 gives x2, 3 gives x3, 4 to 6 give x5, and 7 or more give x7. With a 1.5 second
    /// window, kills at 10.0, 10.5 and 11.0 leave three times, so the third scores triple. An
    /// announcement is sent only when the count before this kill, taken before pruning, was below
    /// the tier reached.
    /// </summary>
    private int ApplyMultiHitCoef(int scoreDiff)
    {
        int previousCount = m_HitTimes.Count;

        m_HitTimes.Add(Time.timeSinceLevelLoad);
        float timeToBeConsidered = Time.timeSinceLevelLoad - m_TimeForMultipleHit;
        // The time just added is never older than the cutoff while the window is non-negative, so
        // the loop stops before the list empties.
        while (m_HitTimes[0] < timeToBeConsidered)
        {
            m_HitTimes.RemoveAt(0);
        }

        int curCount = m_HitTimes.Count;

        if (curCount >= 7)
        {
            if(previousCount < 7)
            {
                EventHappend(DIVINE);
            }
            scoreDiff *= 7;
        }
        else if (curCount >= 4)
        {
            if (previousCount < 4)
            {
                EventHappend(FEEL_THE_LIGHT);
            }
            scoreDiff *= 5;
        }
        else if (curCount >= 3)
        {
            if (previousCount < 3)
            {
                EventHappend(TRIPLE_HIT);
            }
            scoreDiff *= 3;
        }
        else if (curCount >= 2)
        {
            if (previousCount < 2)
            {
                EventHappend(DOUBLE_HIT);
            }
            scoreDiff *= 2;
        }
        return scoreDiff;
    }

    private void AddUpPickup(Drop drop)
    {
        int scoreDiff = drop.PickuUpScore;
        m_Collected[ActionType.Collected] += scoreDiff;
        AddScore(scoreDiff);
    }

    private void AddScore(int scoreDiff)
    {
        // The new total is passed to every OnScoreChanged subscriber.
        m_Score += scoreDiff;

        if (OnScoreChanged != null)
        {
            OnScoreChanged(m_Score);
        }
    }

    private void EventHappend(string smartLocaizationKey)
    {
        // The key is resolved through the SmartLocalization language manager, so listeners receive
        // display text rather than the key.
        string text = LanguageManager.Instance.GetTextValue(smartLocaizationKey);

        if(OnEventHappend != null)
        {
            OnEventHappend(text);
        }
    }
}
