using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

/*========================================================================================
This class is interface between Crafter, Upgrader, ClanSlots and so on. It contains list of 
all the work some worker has done or is about to do and it is responsible for saving and loading of 
that information.
========================================================================================*/

public abstract class Worker : RankedWorker
{
	/// <summary>
	/// Kinds of task in the work queue; Idle is never queued.
	/// </summary>
	public enum Work
	{
		Idle,
		Craft,
		Upgrade,
	}

	/*========================================================================================
	Work task is task handled by Worker - crafting, upgrading and so on.
	========================================================================================*/	
	public class WorkTask
	{
		public Item.Category Category;
		public int Rank; //Which rank of item did this player create?
		public string Item; //String containing unique identifier of item type.
		public Work WorkType;
		public DateTime CompleteTime;
		public DateTime StartTime;
	}

	// List of all work in progress or about to be done by this worker.
	protected List<WorkTask> m_WorkQueue;
	private Item m_CurrentItem;

	// Whenever the work changes, this event will be fired.
	public System.Action WorkChanged;

	public virtual string WorkSavePath
	{
		get
		{
			return null;
		}
	}
	
	/// <summary>
	/// Out-of-range indexes return null instead of throwing; a negative index is not checked.
	/// </summary>
	public WorkTask this[int index]
	{
		get
		{
			if( index < m_WorkQueue.Count && m_WorkQueue.Count > 0 )
				return m_WorkQueue[index];
			else
				return null;
		}
	}
	
	public override DateTime WorkStartTime
	{
		get
		{
			if( m_WorkQueue.Count == 0 )
				return new DateTime();

			return m_WorkQueue[0].StartTime;
		}
	}
	
	public override DateTime WorkCompleteTime
	{
		get
		{
			if( m_WorkQueue.Count == 0 )
				return new DateTime();
			
			return m_WorkQueue[0].CompleteTime;
		}
	}
	
	public override bool IsWorking
	{
		get
		{
			return m_WorkQueue.Count > 0;
		}
	}

	public override Sprite WorkImage
	{
		get
		{
			if( m_CurrentItem == null )
				return null;

			return m_CurrentItem.ItemSprite;
		}
	}

	public override void Init()
	{
		base.Init();

		//Load saved work queue.
		m_WorkQueue = JsonMapper.ToObject<List<WorkTask>>( SecuredStorage.GetString(WorkSavePath, string.Empty) );
		
		//If there wasn't any saved work queue, create new one.
		if( m_WorkQueue == null )
		{
			m_WorkQueue = new List<WorkTask>();
			SecuredStorage.SetString( WorkSavePath, JsonMapper.ToJson(m_WorkQueue) );
		}

		if( m_WorkQueue.Count > 0 )
			m_CurrentItem = Game.User.Inventory.GetItem( m_WorkQueue[0].Item, m_WorkQueue[0].Category, m_WorkQueue[0].Rank );

		CallWorkChanged();
	}

	public virtual bool HasFreeSlot()
	{
		//Rank is count - 1
		return m_WorkQueue.Count <= Rank;
	}

	public bool StartWork( Work workToDo, Item itemToWorkOn )
	{
		//Check if there is work to do.
		if( workToDo == Work.Idle )
			return false;

		if( itemToWorkOn == null )
			return false;

		if( !HasFreeSlot() )
			return false;

		DateTime now = DateTime.UtcNow;
		// Tasks run one after another: a new task starts when the last queued one completes, or
		// now if the queue is empty.
		DateTime previousWorkStart = ( m_WorkQueue.Count == 0 )
			? now
				: m_WorkQueue[m_WorkQueue.Count - 1].CompleteTime;
		
		DateTime completeTime = previousWorkStart;

		//This method does not check whether item we are working on is already on maximum rank. But such check exists in UI code.
		if( workToDo == Work.Craft )
		{
			Game.User.TakeLight( itemToWorkOn.Craft.Price.Light );
			Game.User.TakeSunStones( itemToWorkOn.Craft.Price.SunStone );
			// Duration comes from the item's current rank, while the price comes from its Craft or
			// Upgrade data.
			completeTime = previousWorkStart.AddSeconds(itemToWorkOn.CurrentRank.Craft.Time);
		}
		else if( workToDo == Work.Upgrade )
		{
			Game.User.TakeLight( itemToWorkOn.Upgrade.Price.Light );
			Game.User.TakeSunStones( itemToWorkOn.Upgrade.Price.SunStone );
			completeTime = previousWorkStart.AddSeconds(itemToWorkOn.CurrentRank.Upgrade.Time);
		}

		WorkTask task = new WorkTask();
		task.Category = itemToWorkOn.ItemCategory;
		task.Rank = itemToWorkOn.Rank;
		task.WorkType = workToDo;
		task.Item = itemToWorkOn.UniqueIdentifier;
		task.CompleteTime = completeTime;
		task.StartTime = previousWorkStart;

		//Add new work to end of queue.
		m_WorkQueue.Add(task);

		// The display item only changes when this task is the first in the queue.
		if( m_WorkQueue.Count == 1 )
			m_CurrentItem = itemToWorkOn;

		SecuredStorage.SetString(WorkSavePath, JsonMapper.ToJson(m_WorkQueue) );
		
		//Workqueue has changed.
		CallWorkChanged();
		
		return true;
	}

	public int FinishWorkCost 
	{
		get
		{
			if (!IsWorking)
				return 0;
			
			DateTime now = DateTime.UtcNow;
			if( m_WorkQueue[0].CompleteTime <= now )
				return 0;
			
			float timeLeftInSeconds = (float)(m_WorkQueue[0].CompleteTime - now).TotalSeconds;
			return Game.User.GetSpeedUpCost(timeLeftInSeconds);
		}
	}

	internal void FinishWork()
	{
		if( !IsWorking )
			return;
		
		if( Game.User.SunStones < FinishWorkCost )
			return;

		LoadWorkQueue();

		// Checked again after reloading, since the saved queue may differ from memory; a saved
		// queue found empty leaves nothing to finish.
		if( !IsWorking || Game.User.SunStones < FinishWorkCost )
			return;

		Game.User.TakeSunStones( FinishWorkCost );

		//Update start and end time of work in queue, so they don't overlap with currently completed work.
		TimeSpan timeSaved = m_WorkQueue[0].CompleteTime - DateTime.UtcNow;
		for( int i = 1; i < m_WorkQueue.Count; i++ )
		{
			m_WorkQueue[i].StartTime = m_WorkQueue[i].StartTime.Subtract( timeSaved );
			m_WorkQueue[i].CompleteTime = m_WorkQueue[i].CompleteTime.Subtract( timeSaved );
		}

		CompleteWork();
	}

	internal void CancelWork( int workIndex )
	{
		LoadWorkQueue();
		
		if( !IsWorking )
			return;

		if( workIndex >= m_WorkQueue.Count )
			return;

		WorkTask workToCancel = m_WorkQueue[workIndex];

		// Cancelled tasks are not charged a speed-up; the later ones move earlier by the removed
		// task's remaining time, counted from now or from its start if it had not started yet.
		m_WorkQueue.RemoveAt(workIndex);

		if( m_WorkQueue.Count > 0 )
			m_CurrentItem = Game.User.Inventory.GetItem( m_WorkQueue[0].Item, m_WorkQueue[0].Category, m_WorkQueue[0].Rank );

		//Update start and end time of work in queue, so they don't overlap with removed work.
		TimeSpan timeFreed = workToCancel.CompleteTime - ( workToCancel.StartTime > DateTime.UtcNow ? workToCancel.StartTime : DateTime.UtcNow );
		for( int i = workIndex; i < m_WorkQueue.Count; i++ )
		{
			m_WorkQueue[i].StartTime = m_WorkQueue[i].StartTime.Subtract( timeFreed );
			m_WorkQueue[i].CompleteTime = m_WorkQueue[i].CompleteTime.Subtract( timeFreed );
		}
		
		SecuredStorage.SetString(WorkSavePath, JsonMapper.ToJson(m_WorkQueue) );

		Item itemTryingToCancel = Game.Items.Find(workToCancel.Item, workToCancel.Category);

		// The queue is saved before this check, so an unknown item loses its refund but stays
		// removed.
		if( itemTryingToCancel == null || itemTryingToCancel.ItemRanks.Length <= workToCancel.Rank )
		{
			Debug.LogError("Cant find item " + workToCancel.Item + " rank " + workToCancel.Rank + " to give player refund for work cancellation.");
			return;
		}

		if( workToCancel.WorkType == Work.Craft )
		{
			// Refund is half of each price with integer division, based on the rank saved with the
			// task.
			Game.User.GiveLight( itemTryingToCancel.ItemRanks[workToCancel.Rank].Craft.Price.Light / 2 );
			Game.User.GiveSunStones( itemTryingToCancel.ItemRanks[workToCancel.Rank].Craft.Price.SunStone / 2 );
		}
		else if( workToCancel.WorkType == Work.Upgrade )
		{
			Game.User.GiveLight( itemTryingToCancel.ItemRanks[workToCancel.Rank].Upgrade.Price.Light / 2 );
			Game.User.GiveSunStones( itemTryingToCancel.ItemRanks[workToCancel.Rank].Upgrade.Price.SunStone / 2 );
		}

		Game.User.Save();

		CallWorkChanged();
	}

	public override void SlowUpdate ()
	{
		base.SlowUpdate ();

		if( m_WorkQueue.Count == 0 )
			return;
		
		//Complete finished work from dedicated save file, even when this worker
		//is in offline mode and is not updated automatically.
		if( m_WorkQueue[0].CompleteTime > DateTime.UtcNow )
			return;
		
		LoadWorkQueue();
		
		if( m_WorkQueue.Count == 0 || m_WorkQueue[0].CompleteTime > DateTime.UtcNow )
		{
			CallWorkChanged();
			return;
		}
		
		CompleteWork();
	}

	/// <summary>
	/// A corrupt save is replaced with an empty queue; an empty queue is only logged.
	/// </summary>
	private void LoadWorkQueue()
	{
		m_WorkQueue = JsonMapper.ToObject<List<WorkTask>>( SecuredStorage.GetString( WorkSavePath, string.Empty ) );
		
		if( m_WorkQueue == null )
		{
			Debug.LogError("Cannot deserialize update queue from saved data.");
			m_WorkQueue = new List<WorkTask>();
			SecuredStorage.SetString( WorkSavePath, JsonMapper.ToJson(m_WorkQueue) );
			CallWorkChanged();
			
			return;
		}
		
		if( m_WorkQueue.Count == 0 )
		{
			Debug.LogError("Deserialized work queue is empty, when it should not be.");
			CallWorkChanged();
			
			return;
		}
	}
	
	private void CompleteWork()
	{
		//Save item on which worker is about to work into temporary value.
		WorkTask task = m_WorkQueue[0];
		Item item = Game.User.Inventory.GetItem( task.Item, task.Category, task.Rank );
		
		//Remove from queue
		m_WorkQueue.RemoveAt(0);

		if( m_WorkQueue.Count > 0 )
			m_CurrentItem = Game.User.Inventory.GetItem( m_WorkQueue[0].Item, m_WorkQueue[0].Category, m_WorkQueue[0].Rank );

		SecuredStorage.SetString( WorkSavePath, JsonMapper.ToJson(m_WorkQueue) );
		
		if( item == null )
		{
			Debug.LogError("Can't find item that " + this.GetType() + " had been working on: " + task.Item);
			CallWorkChanged();
			return;
		}
		
		//Complete work
		if( task.WorkType == Work.Craft )
			item.Count++;
		else if( task.WorkType == Work.Upgrade )
		{
			// An upgrade at max rank is dropped and its price is not returned.
			if( item.NextRank != null )
				item.Rank++;
			else
				Debug.LogError("Can't upgrade item because it is already on max rank: " + task.Item);
		}
		else
			Debug.LogError(this.GetType() + " is trying to complete unknown work: " + task.WorkType + " item: " + task.Item);
		
		if( Game.User.Inventory.InventoryChanged != null )
			Game.User.Inventory.InventoryChanged();
		
		Game.User.Save();
		CallWorkChanged();
	}

	private void CallWorkChanged()
	{
		if( WorkChanged == null )
			return;
		
		WorkChanged();
	}
}
