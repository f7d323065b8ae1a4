/*
 * Base for mission objectives stored as assets. Subclasses count game events fed through the
 * virtual hooks and decide their state in Evaluate, using the MissionFinished, MissionQuit and
 * ForceSucceed flags that the caller sets. Reset clears those flags and per-run counters before a
 * mission. The display text is a localization key, translated once and then cached.
 */
using System;
using SmartLocalization;
using UnityEngine;

[Serializable]
public abstract class MissionObjective : ScriptableObject
{
    public enum ObjectiveState
    {
        Succeed,
        InProgess,
        Failed
    }

    protected string m_CachedText;

    protected virtual string Text
    {
        get { return string.Empty; }
    }

    public bool MissionFinished
    { 
        get; 
        set; 
    }
    
    public bool ForceSucceed
    { 
        get; 
        set; 
    }
    
    public bool MissionQuit
    { 
        get; 
        set; 
    }

    public virtual ObjectiveState Evaluate()
    {
        // Subclasses call this first, so ForceSucceed overrides their own rules.
        if (ForceSucceed)
        {
            return ObjectiveState.Succeed;
        }
        
        return ObjectiveState.InProgess;
    }

    public virtual void ActorKilled(Actor actor)
    {
    }
    
    public virtual void ActorDamaged(Actor actor, float damage)
    {
    }
    
    public virtual void DropCollected(Drop drop)
    {
    }
    
    public virtual void Update()
    {
    }

    public virtual void Reset()
    {
        MissionFinished = false;
		ForceSucceed = false;
        MissionQuit = false;
    }

    public bool IsRecived()
    {
        return Evaluate() == ObjectiveState.Succeed;
    }

    public override string ToString()
    {
        // Reset does not clear this cache, so the first translation is kept for the object's
        // lifetime.
        if (m_CachedText == null)
        {
            m_CachedText = LanguageManager.Instance.GetTextValue(Text);
        }
        return m_CachedText;
    }
}
