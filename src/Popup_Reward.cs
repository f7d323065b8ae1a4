/*
 * Runs the post-mission reward sequence in the menu and stores its results. Awake registers the
 * single instance and hides it; if the last mission left something to claim, the screen opens once
 * the menu's fade-in ends. Each enable rebuilds the reward lists from the mission result and from
 * first-time objective rewards. ClaimRewards then shows one dialog per received item, then the
 * sunstones, spell parts and unlocks, then the light total, an optional bonus panel and an
 * optional ad. Each dialog waits on m_ItemAccepted, which confirm sets, and Finish writes mission,
 * user, spell and cloud saves and updates achievements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;
using UnityEngine.Advertisements;

/// <summary>
/// Reward popup, displays recived items, unlocked items, spell parts, and light received after mission is completed.
/// Also saves mission progress.
/// </summary>
public class Popup_Reward : View
{
	/// <summary>
	/// Localization keys read once in Awake; the sunstone text is used as a format string with the
	/// sunstone total as its argument.
	/// </summary>
	private const string RECIEVED_SL_KEY	= "Reward.Item.Recived";
	private const string UNLOCK_SL_KEY		= "Reward.Item.Unlocked";
	private const string SUNSTONES_SL_KEY	= "Reward.Item.Sunstone";

	[Header("Sprites")]
	[SerializeField]private Sprite SunStoneSprite;

	[Header("Item GUI")]
	[SerializeField] private GameObject ItemPanel;
	[SerializeField] private UI2DSprite ItemSprite;
	[SerializeField] private UILabel ItemName;
	[SerializeField] private UILabel ItemCaption;

	[Header("Reward GUI")]
	[SerializeField] private GameObject RewardPanel;
	[SerializeField] private UILabel PickedUp;
	[SerializeField] private UIButton LightAcceptButton;
	[SerializeField] private UILabel DoubleLight;
	[SerializeField] private UILabel Score;
	[SerializeField] private UILabel Total;

	[Header("Nvidia GUI")]
	[SerializeField]private GameObject NvidiaPanel;
	[SerializeField]private UILabel NvidiaCaptionLabel;
	[SerializeField]private UILabel NvidiaDescriptionLabel;
	[SerializeField]private GameObject NvidiaDecoration;
	[SerializeField]private string UnlockedBy;
	[SerializeField]private string Unlocks;
	[SerializeField]private string ItemUniqueIdentifier;
	[SerializeField]private int NvidiaSunstoneCount;
	[SerializeField]private string CaptionNvidia;
	[SerializeField]private string CaptionNoNvidia;
	[SerializeField]private string DescriptionNvidia;
	[SerializeField]private string DescriptionNoNvidia;
	[SerializeField]private GUIItem NvidiaItem;
	[SerializeField]private UILabel NvidiaSunstoneLabel;


	[Header("Advertisement GUI")]
	[SerializeField] private GameObject AdvertisementPanel;
	[SerializeField] private UILabel AdvertisementLight;
	[SerializeField] private AdData AdvertisementData;

	/// <summary>
	/// Set in Awake; the static Show and IsActive reach the popup through it, so they use the last
	/// instance to wake.
	/// </summary>
	static Popup_Reward Screen;

	int m_TotalLightReward;
	int m_TotalSunStoneReward;

	List<DropItemData> m_RecivedItems;
	List<SavedItem> m_UnlockItems;
	List<SpellData.Spell> m_RecivedSpellParts;

	/// <summary>
	/// Whether each objective was met in this mission; the flags on the next line hold the saved
	/// state, read before this mission's results are saved.
	/// </summary>
	bool m_PrimaryObjMet, m_Secondary1ObjMet, m_Secondary2ObjMet;
	bool isPrimaryObjFinsihedBefore, isSecondary1FinishedBefore, isSecondary2FinishedBefore;

	/// <summary>
	/// Set by ItemAccepted and reset by ShowClaimingDialog, which waits until it is true.
	/// </summary>
	bool m_ItemAccepted;
	
	private string m_RecivedText;
	private string m_UnlockedText;
	private string m_SunstoneText;

	protected override void OnConfirm()
	{
		// Confirm acts on whichever panel is showing. On the light panel it acts only once the
		// accept button is enabled, after any doubling has finished.
		if(ItemPanel.activeSelf)
		{
			ItemAccepted();
		}
		else if(RewardPanel.activeSelf && LightAcceptButton.isEnabled)
		{
			OnCloseLightClicked();
		}
		else if(AdvertisementPanel.activeSelf)
		{
			OnPlayAdButtonClicked();
		}
	}

	/// <summary>
	/// Back does nothing except skip the ad offer.
	/// </summary>
	protected override void OnBack()
	{
		if(AdvertisementPanel.activeSelf)
		{
			OnSkipAdButtonClicked();
		}
	}

	public static void Show()
	{
		Screen.gameObject.SetActive(true);
		// Cleared so the popup does not open again for the same result.
		Game.MissionResult.HasSomethingToClaim = false;
	}

	public static bool IsActive()
	{
		if(Screen != null) return Screen.gameObject.activeSelf;
		return false;
	}

	public void ItemAccepted()
	{
		m_ItemAccepted = true;
	}

	void Awake()
	{
		Screen = this;
		// Starts inactive; all reward work happens in OnEnable, so it begins only when Show
		// activates the popup.
		gameObject.SetActive(false);
		m_RecivedItems				= new List<DropItemData>();
		m_UnlockItems				= new List<SavedItem>();
		m_RecivedSpellParts			= new List<SpellData.Spell>();

		m_RecivedText = LanguageManager.Instance.GetTextValue(RECIEVED_SL_KEY);
		m_UnlockedText = LanguageManager.Instance.GetTextValue(UNLOCK_SL_KEY);
		m_SunstoneText = LanguageManager.Instance.GetTextValue(SUNSTONES_SL_KEY);

		// Back from a flight, the menu opens on the screen the mission was started from, and the
		// rewards are shown once it is in view.
		if (Game.MissionResult.HasSomethingToClaim)
		{
			FadingScreen.FadeDelegate.OnFadeInEnd += OnMenuShown;
		}
	}

	void OnMenuShown()
	{
		// Unsubscribes first so the popup opens for this one fade-in only.
		FadingScreen.FadeDelegate.OnFadeInEnd -= OnMenuShown;
		Show();
	}

	void OnEnable()
	{
		HUD.HideButtons();
		// Init clears the lists because the popup can be enabled again, and the additions below
		// would otherwise pile onto earlier rewards.
		Init();

		// Must run before the additions, which read the met flags and the finished-before flags it
		// fills.
		ResolveObjectives();
		AddPickups();
		AddObjectiveRewards();

		StartCoroutine(ClaimRewards());
	}

	void OnDisable()
	{
		HUD.ShowButtons();
	}

	void Init()
	{
		ItemPanel.SetActive(false);
		RewardPanel.SetActive(false);
		AdvertisementPanel.SetActive(false);

		m_TotalLightReward			= 0;
		m_TotalSunStoneReward		= 0;
		m_RecivedItems.Clear();
		m_UnlockItems.Clear();
		m_RecivedSpellParts.Clear();
	}

	void ResolveObjectives()
	{
		m_PrimaryObjMet = Game.CurrentMission.PrimaryObjective.IsRecieved();
		m_Secondary1ObjMet = Game.CurrentMission.SecondaryObjective1.IsRecieved();
		m_Secondary2ObjMet = Game.CurrentMission.SecondaryObjective2.IsRecieved();

		Game.Missions.GetSavedMissionObjectives(Game.CurrentMission.name, out isPrimaryObjFinsihedBefore, out isSecondary1FinishedBefore, out isSecondary2FinishedBefore);
	}

	void AddPickups()
	{
		// Pickups are kept only if the primary objective was met and the player survived;
		// otherwise the lists stay empty.
		if (!m_PrimaryObjMet)
		{
			return;
		}

		if (Game.MissionResult.PlayerDead)
		{
			return;
		}

		m_RecivedItems.AddRange(Game.MissionResult.PickedItems);
		m_UnlockItems.AddRange(Game.MissionResult.PickedItemUnlocks);
		m_RecivedSpellParts.AddRange(Game.MissionResult.PickedSpellParts);
	}

	void AddObjectiveRewards()
	{
		// Objective rewards are given only the first time each objective is completed, using the
		// saved state read before this mission is saved. As with pickups, none are given unless the
		// primary objective is met and the player survived, since saveProgress writes them only then.
		if (!m_PrimaryObjMet || Game.MissionResult.PlayerDead)
		{
			return;
		}

		// No met check is needed here, since the guard above already requires the primary
		// objective.
		if (!isPrimaryObjFinsihedBefore)
		{
			AddObjectiveReward(Game.CurrentMission.PrimaryObjective);
		}

		if (m_Secondary1ObjMet && !isSecondary1FinishedBefore)
		{
			AddObjectiveReward(Game.CurrentMission.SecondaryObjective1);
		}

		if (m_Secondary2ObjMet && !isSecondary2FinishedBefore)
		{
			AddObjectiveReward(Game.CurrentMission.SecondaryObjective2);
		}
	}

	IEnumerator ClaimRewards()
	{
		ItemPanel.SetActive(true);
		// Each claim coroutine is awaited, so dialogs appear strictly one after another.
		yield return StartCoroutine(ClaimRecivedItems());
		// Sunstones from all objective rewards are summed and shown in a single dialog, which is
		// skipped when the sum is zero.
		if (m_TotalSunStoneReward > 0)
		{
			yield return StartCoroutine(ClaimSunstones());
		}
		yield return StartCoroutine(ClaimRecivedSpellParts());
		yield return StartCoroutine(ClaimUnlockedItems());
		ItemPanel.SetActive(false);

		ShowRewardPanel();
		// Waits until OnCloseLightClicked hides the panel and grants the light.
		while (RewardPanel.gameObject.activeSelf)
		{
			yield return null;
		}

		MissionManager.MissionState UnlockedByState = Game.Missions.GetSavedMissionState(UnlockedBy);
		MissionManager.MissionState UnlocksState = Game.Missions.GetSavedMissionState(Unlocks);

		// The bonus panel appears only in the mission named by UnlockedBy, and only while neither
		// that mission nor the one named by Unlocks is saved as Closed. CloseNvidiaPanel marks
		// Unlocks Closed, so after it runs this check fails.
		if (Game.CurrentMission.name == UnlockedBy && UnlockedByState != MissionManager.MissionState.Closed && UnlocksState != MissionManager.MissionState.Closed)
		{
			ShowNvidiaPanel();
			while (NvidiaPanel.gameObject.activeSelf)
			{
				yield return 0;
			}
		}

		// Reaches Finish either directly or after the ad choice.
		ShowAdvertisement();
	}

	IEnumerator ClaimRecivedItems()
	{
		foreach (DropItemData item in m_RecivedItems)
		{
			Item givenItem = Game.Items.Find(item.ID);

			if (givenItem == null)
			{
				continue;
			}

			// Rank and count from the drop are written onto the item found in Game.Items before it
			// is shown and added.
			givenItem.Rank = item.Rnk;
			givenItem.Count = item.Cnt;
			m_ItemAccepted = false;
			yield return StartCoroutine(ShowClaimingDialog(m_RecivedText, givenItem.ItemSprite, givenItem.Name));

			// The item is added, and its drop ID recorded, only after the player confirms its
			// dialog; objective-reward items carry a null DropID and are not recorded.
			if (!String.IsNullOrEmpty(item.DropID))
			{
				Game.User.AllreadyDropped.Add(item.DropID);
			}
			Game.User.Inventory.AddItem(givenItem);
		}
	}

	IEnumerator ClaimSunstones()
	{
		yield return StartCoroutine(ShowClaimingDialog(m_RecivedText, SunStoneSprite, String.Format(m_SunstoneText, m_TotalSunStoneReward)));
		Game.User.GiveSunStones(m_TotalSunStoneReward);
	}

	IEnumerator ClaimRecivedSpellParts()
	{
		foreach (SpellData.Spell spell in m_RecivedSpellParts)
		{
			// A spell already complete is skipped without a dialog.
			if (spell.PartsFound == spell.PartsRequired)
			{
				continue;
			}

			// Shows the count after this part. With 1 of 5 found, the text ends in 2/5 and
			// PartsFound becomes 2 after confirmation, so the same spell listed twice shows 2/5
			// then 3/5.
			string txt = string.Format("{0} : {1}/{2}", spell.SaveID, spell.PartsFound + 1, spell.PartsRequired);

			yield return StartCoroutine(ShowClaimingDialog(m_RecivedText, spell.GUIImage, txt));
			spell.PartsFound++;
		}
	}

	IEnumerator ClaimUnlockedItems()
	{
		foreach (SavedItem unlockedItem in m_UnlockItems)
		{
			Item givenItem = Game.Items.Find(unlockedItem.ID);
			if (givenItem == null)
			{
				continue;
			}
			yield return StartCoroutine(ShowClaimingDialog(m_UnlockedText, givenItem.ItemSprite, givenItem.Name));
			// Unlocked with the rank from the reward, after its dialog is confirmed.
			Game.Items.UnlockItem(unlockedItem.ID, unlockedItem.Rnk);
		}
	}

	IEnumerator ShowClaimingDialog(string caption, Sprite itemSprite, string itemDescription)
	{
		// Reset here so a confirm from an earlier dialog cannot skip this one.
		m_ItemAccepted = false;
		ItemCaption.text = caption;
		ItemSprite.sprite2D = itemSprite;
		ItemName.text = itemDescription;
		
		while (!m_ItemAccepted)
		{
			yield return null;
		}
	}

	void AddObjectiveReward(ObjectiveReward missionReward)
	{
		m_TotalSunStoneReward += missionReward.Sunstone;
		foreach (SavedItem item in missionReward.ItemsRecieved)
		{
			// Objective items follow the same path as pickups; the null DropID keeps them out of
			// the already-dropped list.
			m_RecivedItems.Add(new DropItemData() { ID = item.ID, Cnt = item.Cnt, Rnk = item.Rnk, DropID = null });
		}
		m_UnlockItems.AddRange(missionReward.ItemsUnlocked);
	}

	void ShowRewardPanel()
	{
		RewardPanel.SetActive(true);

		// Disabled until the total is final; it is enabled below, or at the end of the doubling
		// animation.
		LightAcceptButton.isEnabled = false;

		PickedUp.text = Game.MissionResult.CollectedLight.ToString();
		m_TotalLightReward += Game.MissionResult.CollectedLight;

		Score.text = Game.MissionResult.LightForScore.ToString();
		m_TotalLightReward += Game.MissionResult.LightForScore;

		Total.text = m_TotalLightReward.ToString();
		
		// Example: 30 collected plus 20 for score gives 50. Without doubling, the double line
		// shows 0 and 50 is granted; with doubling, it counts up to 50 and the total becomes 100.
		if (!Game.User.DoubleLight)
		{
			DoubleLight.text = "0";
			LightAcceptButton.isEnabled = true;
		}
		else
		{
			StartCoroutine(DoubleLightAnimation());
		}
	}

	IEnumerator DoubleLightAnimation()
	{
		float start = Time.timeSinceLevelLoad;
		int lightScore = m_TotalLightReward;
		float length = 0.8f;
		
		while (Time.timeSinceLevelLoad - start < length)
		{
			DoubleLight.text = Mathf.RoundToInt(Mathf.Lerp(0, lightScore, (Time.timeSinceLevelLoad - start) / length)).ToString();
			yield return null;
		}
		// Doubled once after the count-up, so the double line shows the added amount, the original
		// total, and Total shows the doubled sum.
		m_TotalLightReward *= 2;
		DoubleLight.text = lightScore.ToString();
		Total.text = m_TotalLightReward.ToString();
		LightAcceptButton.isEnabled = true;
	}

	public void OnCloseLightClicked()
	{
		RewardPanel.gameObject.SetActive(false);
		// Light is granted only here; hiding the panel also releases the wait loop in
		// ClaimRewards.
		Game.User.GiveLight(m_TotalLightReward);
	}

	void ShowNvidiaPanel()
	{
		NvidiaSunstoneLabel.text = "+ " + NvidiaSunstoneCount.ToString() + " Sunstnoes";
		NvidiaPanel.SetActive(true);
		NvidiaCaptionLabel.text = LanguageManager.Instance.GetTextValue(CaptionNoNvidia);
		NvidiaDescriptionLabel.text = LanguageManager.Instance.GetTextValue(DescriptionNoNvidia);
		NvidiaDecoration.SetActive(false);
	}

	public void CloseNvidiaPanel()
	{
		// The looked-up item is stored on the GUI item and added to the inventory together with
		// the sunstones, and the user is saved right away.
		NvidiaItem.Item = Game.Items.Find(ItemUniqueIdentifier);
		Game.User.Inventory.AddItem(NvidiaItem.Item);
		Game.User.GiveSunStones(NvidiaSunstoneCount);
		Game.User.Save();
		// Marking Unlocks Closed makes the check in ClaimRewards fail afterwards, so this bonus is
		// not granted again.
		Game.Missions.SetSavedMissionState(Unlocks, MissionManager.MissionState.Closed);
		NvidiaPanel.SetActive(false);
	}

	void ShowAdvertisement()
	{
		// With no ad available, Finish runs at once and the ad panel never appears.
		if (!AdvertisementData.IsUnlocked() || ! AdvertisementData.CanShowAd())
		{			
			Finish();
			return;
		}

		// The counter is reset as soon as the offer is shown, whether or not the player watches.
		AdvertisementData.ResetAdCounter();

		RewardPanel.SetActive(false);
		AdvertisementPanel.SetActive(true);
		AdvertisementLight.text = AdvertisementData.GetAdRewardLight().ToString() + " $L";
	}

	public void OnPlayAdButtonClicked()
	{
		AdvertisementPanel.SetActive(false);

		ShowOptions options = new ShowOptions();
		// Runs when the ad ends. Light is granted only for a finished view, but Finish runs for
		// every result, so a skipped or failed ad still completes the popup.
		options.resultCallback = (ShowResult result) => {
			if(result == ShowResult.Finished)
			{
				Game.User.GiveLight(AdvertisementData.GetAdRewardLight());
			}
			Finish();
		};
		
		Advertisement.Show(null, options);
	}

	public void OnSkipAdButtonClicked()
	{
		Finish();
	}

	void Finish()
	{
		// Mission progress is saved only for the Mission type; user, spells, the ad counter and
		// the cloud save are updated for every type.
		if (Game.CurrentMission.Type == Constants.MissionType.Mission)
		{
			Save();
		}
		Game.User.Save();
		Game.Spells.Save();
		AdvertisementData.DecreaseMissionCounter();

		ServiceCloud.Save();
		// Deactivating triggers OnDisable, which shows the HUD buttons again.
		gameObject.SetActive(false);

		(Game.Achievements[(int)E_Achievement.SPARK_OF_LIGHT] as Achievements.AchievementIncremental).Increment(Game.MissionResult.EnemiesKilled);
		(Game.Achievements[(int)E_Achievement.GREEN_MAGIC_APPRENTICE] as Achievements.AchievementIncremental).Increment(Game.MissionResult.GreenSpellCasts);
		(Game.Achievements[(int)E_Achievement.BLUE_MAGIC_APPRENTICE] as Achievements.AchievementIncremental).Increment(Game.MissionResult.BlueSpellCasts);

		// Mission achievements are tried only when the player survived and the primary objective
		// is met now or was met before.
		if(!Game.MissionResult.PlayerDead)
		{
			if(isPrimaryObjFinsihedBefore || m_PrimaryObjMet)
			{
				//Mission special
				(Game.Achievements[(int)E_Achievement.ANNELORE] as Achievements.AchievementMission).TryUnlock(Game.CurrentMission.name);
				(Game.Achievements[(int)E_Achievement.SEFARINA] as Achievements.AchievementMission).TryUnlock(Game.CurrentMission.name);
				(Game.Achievements[(int)E_Achievement.LIBERATOR_OF_BERYL_SHIRE] as Achievements.AchievementMission).TryUnlock(Game.CurrentMission.name);
				(Game.Achievements[(int)E_Achievement.LIBERATOR_OF_INDIGO_MOUNTAINS] as Achievements.AchievementMission).TryUnlock(Game.CurrentMission.name);
			}
		}
	}

	void Save()
	{
		// Each flag is combined with the saved one, so an objective finished earlier stays saved
		// as finished even if missed this time.
		bool savePrimaryObj = (isPrimaryObjFinsihedBefore || m_PrimaryObjMet);
		bool saveSecondary1Obj = (isSecondary1FinishedBefore || m_Secondary1ObjMet);
		bool saveSecondary2Obj = (isSecondary2FinishedBefore || m_Secondary2ObjMet);

		saveProgress(m_PrimaryObjMet, savePrimaryObj, saveSecondary1Obj, saveSecondary2Obj);
	}

	static void saveProgress(bool primaryObjMet, bool savePrimaryObj, bool saveSecondary1Obj, bool saveSecondary2Obj)
	{
		// Nothing is written when the primary objective was missed or the player died, matching
		// the reward guards.
		if (primaryObjMet && !Game.MissionResult.PlayerDead)
		{
			// A Closed mission keeps that state; any other state becomes Finished.
			if (Game.Missions.GetSavedMissionState(Game.CurrentMission.name) != MissionManager.MissionState.Closed)
			{
				Game.Missions.SetSavedMissionState(Game.CurrentMission.name, MissionManager.MissionState.Finished);
			}

			Game.Missions.SetSavedMissionObjectives(Game.CurrentMission.name, savePrimaryObj, saveSecondary1Obj, saveSecondary2Obj);
		}
	}
}
