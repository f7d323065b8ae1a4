/*
 * Runs one primary and two secondary mission objectives for a scene. Awake picks each objective
 * from the current mission, falls back to the serialized defaults, resets it and records its
 * starting state. It then subscribes to wave, actor and drop events and forwards them to all three
 * objectives. Each frame, Update advances and re-evaluates every objective and raises an event
 * only when that objective's state changes. The primary uses the static mission events, and the
 * secondaries share the instance events. OnDestroy removes every subscription made in Awake.
 */
using System;
using UnityEngine;
/*
 * It's job is manage PrimaryObjective and check state
 * It's plseane to always have one primary objective running
 */
public sealed class ObjectiveManager : MonoBehaviour
{
    #region Props
    /// <summary>
    /// Static events raised from the primary objective's state changes; Awake also hooks
    /// FlyOutPlayer to both.
    /// </summary>
    public static event Action MissionSucceed;
    public static event Action MissionFailed;
    /// <summary>
    /// Shared by both secondary objectives, so a listener cannot tell which one changed.
    /// </summary>
    public event Action SecondaryObjectiveSucceed;
    public event Action SecondaryObjectiveFailed;
    public bool PlayerDead
    {
        get { return m_PlayerDead; }
    }   
    #endregion

    #region Variables
    /// <summary>
    /// Fallbacks used when there is no current mission or when the mission has no objective for
    /// that slot.
    /// </summary>
    [SerializeField]
    MissionObjective m_DefaultPrimaryObjective;
    [SerializeField]
    MissionObjective m_DefaultSecondary1Objective;
    [SerializeField]
    MissionObjective m_DefaultSecondary2Objective;

    /// <summary>
    /// Set in Awake, not by Unity serialization.
    /// </summary>
    [NonSerialized]
    public MissionObjective PrimaryObjective;
    [NonSerialized]
    public MissionObjective SecondaryObjective1;
    [NonSerialized]
    public MissionObjective SecondaryObjective2;
    
    bool m_PlayerDead = false;
    /// <summary>
    /// Last evaluated state per objective; UpdateObjective compares against it to detect changes.
    /// </summary>
    MissionObjective.ObjectiveState m_PrimaryState;
    MissionObjective.ObjectiveState m_Secondary1State;
    MissionObjective.ObjectiveState m_Secondary2State;
    #endregion    

    #region Unity
    void Awake()
    {
        PrimaryObjective = Game.CurrentMission != null && Game.CurrentMission.PrimaryObjective.Objective != null ? Game.CurrentMission.PrimaryObjective.Objective : m_DefaultPrimaryObjective;
        PrimaryObjective.Reset();

        SecondaryObjective1 = Game.CurrentMission != null && Game.CurrentMission.SecondaryObjective1.Objective != null ? Game.CurrentMission.SecondaryObjective1.Objective : m_DefaultSecondary1Objective;
        SecondaryObjective1.Reset();

        SecondaryObjective2 = Game.CurrentMission != null && Game.CurrentMission.SecondaryObjective2.Objective != null ? Game.CurrentMission.SecondaryObjective2.Objective : m_DefaultSecondary2Objective;
        SecondaryObjective2.Reset();

        // Recording the initial states means an objective that already evaluates as Succeed or
        // Failed at start raises no event until its state changes again.
        m_PrimaryState = PrimaryObjective.Evaluate();
        m_Secondary1State = SecondaryObjective1.Evaluate();
        m_Secondary2State = SecondaryObjective2.Evaluate();

        WaveController.WaveFinished += MissionFinished;
        Actor.OnKilled += ActorKilled;
        Actor.OnTakeDamage += ActorTakeDamage;
        Drop.OnPickuUp += DropPickedUp;

        // Any primary outcome, success or failure, flies the player out.
        MissionSucceed += FlyOutPlayer;
        MissionFailed += FlyOutPlayer;
    }    
    void OnDestroy()
    {
        WaveController.WaveFinished -= MissionFinished;
        Actor.OnKilled -= ActorKilled;
        Actor.OnTakeDamage -= ActorTakeDamage;
        Drop.OnPickuUp -= DropPickedUp;

        MissionSucceed -= FlyOutPlayer;
        MissionFailed -= FlyOutPlayer;
    }
    void Update()
    {
        // Passing an event field hands UpdateObjective the subscribers present at call time; with
        // no subscribers the argument is null, which is checked before invoking.
        m_PrimaryState = UpdateObjective(PrimaryObjective, m_PrimaryState, MissionSucceed, MissionFailed);
        m_Secondary1State = UpdateObjective(SecondaryObjective1, m_Secondary1State, SecondaryObjectiveSucceed, SecondaryObjectiveFailed);
        m_Secondary2State = UpdateObjective(SecondaryObjective2, m_Secondary2State, SecondaryObjectiveSucceed, SecondaryObjectiveFailed);        
    }
    #endregion

    #region Methodes
    /// <summary>
    /// Called when mission finished
    /// </summary>
    public void MissionFinished()
    {
        PrimaryObjective.MissionFinished = true;
        SecondaryObjective1.MissionFinished = true;
        SecondaryObjective2.MissionFinished = true;
    }
    /// <summary>
    /// Called when player quit mission
    /// </summary>
    public void MissionQuit()
    {
        PrimaryObjective.MissionQuit = true;
        SecondaryObjective1.MissionQuit = true;
        SecondaryObjective2.MissionQuit = true;
    }
    MissionObjective.ObjectiveState UpdateObjective(MissionObjective objective, MissionObjective.ObjectiveState previousState, Action OnSuccess, Action OnFailed)
    {
        objective.Update();
        MissionObjective.ObjectiveState currentState = objective.Evaluate();
        // A change to Succeed raises OnSuccess, and a change to any other state, InProgess
        // included, raises OnFailed.
        if (currentState != previousState)
        {
            if (currentState == MissionObjective.ObjectiveState.Succeed)
            {
                if (OnSuccess != null)
                    OnSuccess();
            }
            else
            {
                if (OnFailed != null)
                    OnFailed();
            }
        }
        return currentState;
    }
    #endregion

    #region Events
    void ActorTakeDamage(Actor actor, float damage)
    {
        PrimaryObjective.ActorDamaged(actor, damage);
        SecondaryObjective1.ActorDamaged(actor, damage);
        SecondaryObjective2.ActorDamaged(actor, damage);
    }
    void ActorKilled(Actor actor)
    {
        // MissionFinished is set before the kill is forwarded, so objectives handling the player's
        // death already see the mission as finished.
        if (actor is Player)
        {
            m_PlayerDead = true;
            MissionFinished();
        }         
        PrimaryObjective.ActorKilled(actor);
        SecondaryObjective1.ActorKilled(actor);
        SecondaryObjective2.ActorKilled(actor);
    }
    void DropPickedUp(Drop drop)
    {
        PrimaryObjective.DropCollected(drop);
        SecondaryObjective1.DropCollected(drop);
        SecondaryObjective2.DropCollected(drop);
    }   
    void FlyOutPlayer()
    {
        FlightController.ActorManager.FlyOutPlayer();
    }
    #endregion
}
