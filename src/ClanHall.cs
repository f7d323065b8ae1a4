/*
 * Runs a queue of spell upgrades in which tasks run back to back, each one's finish time chained
 * after the previous task's. The queue lives as JSON in secured storage under one key and is
 * rewritten after each change, while m_CurrentSpell follows the head task. SlowUpdate and
 * FinishWork both reread the stored queue before CompleteWork removes the head, raises its spell's
 * rank, saves spells and raises WorkChanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using System.Linq;

public class ClanHall : RankedWorker
{
    public System.Action WorkChanged;
    #region classes
    /// <summary>
    /// Stored by clan and spell save id so it survives the JSON round trip; CompleteTime is in UTC,
    /// matching the DateTime.UtcNow checks.
    /// </summary>
    public class WorkTask
    {
        public E_FireFlyClan Clan;
        public string Spell;
        public DateTime CompleteTime;
    }
    #endregion classes

    #region variables
    /// <summary>
    /// Ordered by finish time; index 0 is the task in progress.
    /// </summary>
    private List<WorkTask> m_WorkQueue;
    private SpellData.Spell m_CurrentSpell;
    #endregion variables

    #region properties
    public override string RankSavePath
    {
        get { return "Save_ClanHallRank"; }
    }

    public override WorkersData.WorkerData WorkerData
    {
        get { return Game.WorkerLevels.ClanHall; }
    }

    public override Sprite WorkImage
    {
        get
        {
            if (m_CurrentSpell == null)
                return null;

            return m_CurrentSpell.GUIImage;
        }
    }

    /// <summary>
    /// Head finish time minus the current spell rank's UpgradeTime: a finish at 12:10 with an
    /// UpgradeTime of 600 gives 12:00.
    /// </summary>
    public override DateTime WorkStartTime
    {
        get
        {
            if (m_WorkQueue.Count == 0)
                return new DateTime();

            return m_WorkQueue[0].CompleteTime.AddSeconds(-m_CurrentSpell.SpellRanks[m_CurrentSpell.Rank].UpgradeTime);
        }
    }

    public override DateTime WorkCompleteTime
    {
        get
        {
            if (m_WorkQueue.Count == 0)
                return new DateTime();
            return m_WorkQueue[0].CompleteTime;
        }
    }

    public override bool IsWorking
    {
        get { return m_WorkQueue.Count > 0; }
    }

    public WorkTask this[int index]
    {
        get
        {
            if ((index < m_WorkQueue.Count) && (m_WorkQueue.Count > 0))
                return m_WorkQueue[index];
            return null;
        }
    }
    #endregion properties

    #region basic
    public override void Init()
    {
        base.Init();

        m_WorkQueue = JsonMapper.ToObject<List<WorkTask>>(SecuredStorage.GetString("Save_ClanHallWork"));
        if (m_WorkQueue == null)
        {
            m_WorkQueue = new List<WorkTask>();
            SecuredStorage.SetString("Save_ClanHallWork", JsonMapper.ToJson(m_WorkQueue));
        }
        if (m_WorkQueue.Count > 0)
        {
            m_CurrentSpell = Game.Spells.GetSpell(m_WorkQueue[0].Clan, m_WorkQueue[0].Spell);
        }
    }
    #endregion basic

    #region work management
    /// <summary>
    /// Allows one more task than the rank: at rank 1 a second task may still be queued while one
    /// waits, and a third is refused.
    /// </summary>
    public bool HasFreeSlot()
    {
        return ((m_WorkQueue.Count) <= Rank);
    }

    public void StartWork(E_FireFlyClan clan, SpellData.Spell spell)
    {
        if (spell == null)
            return;

        if (string.IsNullOrEmpty(spell.SaveID))
            return;

        if (!HasFreeSlot())
            return;

        // A new task starts when the last queued one ends, or now if the queue is empty; with the
        // last ending in 300 seconds and an UpgradeTime of 120, the new one ends in 420.
        DateTime finishTime;
        if (m_WorkQueue.Count == 0)
            finishTime = DateTime.UtcNow;
        else
            finishTime = m_WorkQueue.Last().CompleteTime;
        finishTime = finishTime.AddSeconds(spell.GetCurrentSpell().UpgradeTime);

        // The current rank's price is charged in Light when the task is queued, not when it
        // finishes.
        Game.User.TakeLight(spell.GetCurrentSpell().Price);

        WorkTask task = new WorkTask
        {
            Clan = clan,
            Spell = spell.SaveID,
            CompleteTime = finishTime
        };
        m_WorkQueue.Add(task);
        // Only a task that becomes the head sets m_CurrentSpell; later ones are resolved when they
        // reach the front.
        if (m_WorkQueue.Count == 1)
        {
            m_CurrentSpell = spell;
        }

        Game.User.Save();

        SecuredStorage.SetString("Save_ClanHallWork", JsonMapper.ToJson(m_WorkQueue));
        CallWorkChanged();
    }

    /// <summary>
    /// Sunstone cost for the seconds the head still has to run, via GetSpeedUpCost; zero when idle
    /// or already due.
    /// </summary>
    public int FinishWorkCost
    {
        get
        {
            if (!IsWorking)
                return 0;

            DateTime currentTime = DateTime.UtcNow; 
            if (m_WorkQueue[0].CompleteTime <= currentTime)
                return 0;

            float remainingTime = (float)(m_WorkQueue[0].CompleteTime - currentTime).TotalSeconds;
            return Game.User.GetSpeedUpCost(remainingTime);
        }
    }

    /// <summary>
    /// The cost is checked again after reloading, since the stored head may finish at a different
    /// time.
    /// </summary>
    internal void FinishWork()
    {
        if (!IsWorking)
            return;
        if (Game.User.SunStones < FinishWorkCost)
            return;

        LoadWorkQueue();

        // A saved queue found empty leaves nothing to finish.
        if (!IsWorking || Game.User.SunStones < FinishWorkCost)
            return;

        Game.User.TakeSunStones(FinishWorkCost);

        // Later tasks move earlier by the time the head still had left, keeping the chain back to
        // back: with the head due in 60 seconds, a task due in 180 becomes due in 120.
        for (int i = 1; i < m_WorkQueue.Count; i++)
            m_WorkQueue[i].CompleteTime = m_WorkQueue[i].CompleteTime.Subtract(m_WorkQueue[0].CompleteTime - DateTime.UtcNow);

        CompleteWork();
    }

    public override void SlowUpdate()
    {
        base.SlowUpdate();
        if (m_WorkQueue.Count == 0)
            return;
        if (m_WorkQueue[0].CompleteTime > DateTime.UtcNow)
            return;

        // The reread stored queue, not the in-memory one, decides whether anything is due.
        LoadWorkQueue();

        if (m_WorkQueue.Count == 0 || m_WorkQueue[0].CompleteTime > DateTime.UtcNow)
        {
            CallWorkChanged();
            return;
        }

        CompleteWork();
    }

    /// <summary>
    /// A value that fails to deserialize is replaced by an empty saved queue; that case and an
    /// empty result both notify listeners.
    /// </summary>
    private void LoadWorkQueue()
    {
        m_WorkQueue = JsonMapper.ToObject<List<WorkTask>>(SecuredStorage.GetString("Save_ClanHallWork"));

        if (m_WorkQueue == null)
        {
            Debug.LogError("Cannot deserialize update queue from saved data.");
            m_WorkQueue = new List<WorkTask>();
            SecuredStorage.SetString("Save_ClanHallWork", JsonMapper.ToJson(m_WorkQueue));
            CallWorkChanged();
            return;
        }

        if (m_WorkQueue.Count == 0)
        {
            Debug.LogError("Deserialized work queue is empty, when it should not be.");
            CallWorkChanged();
            return;
        }
    }

    /// <summary>
    /// The head is removed and saved before upgrading, so a spell that cannot be found still leaves
    /// the queue; a spell already at its maximum rank is logged and left unchanged.
    /// </summary>
    private void CompleteWork()
    {
        WorkTask completedTask = m_WorkQueue[0];
        SpellData.Spell spell = Game.Spells.GetSpell(completedTask.Clan, completedTask.Spell);
        // remove from the queue
        m_WorkQueue.RemoveAt(0);
        SecuredStorage.SetString("Save_ClanHallWork", JsonMapper.ToJson(m_WorkQueue));
        if (m_WorkQueue.Count > 0)
        {
            m_CurrentSpell = Game.Spells.GetSpell(m_WorkQueue[0].Clan, m_WorkQueue[0].Spell);
        }

        // upgrade spell
        if (spell == null)
        {
            Debug.LogError("Can't find spell that " + GetType() + " had been working on. " +
                "Clan:" + completedTask.Clan + " SaveID:" + completedTask.Spell);
            CallWorkChanged();
            return;
        }

        if (spell.Rank < spell.Ranks)
        {
            spell.Rank++;
        }
        else
        {
            Debug.LogError("Can't upgrade spell because it is already on max rank. " +
                "Clan:" + completedTask.Clan + " SaveID:" + completedTask.Spell);
        }
        Game.Spells.Save();
        CallWorkChanged();
    }


    private void CallWorkChanged()
    {
        Debug.Log("Work changed: " + m_WorkQueue.Count);
        if (WorkChanged == null)
            return;

        WorkChanged();
    }
    #endregion work management
}
