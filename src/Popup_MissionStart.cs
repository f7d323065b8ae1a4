/*
 * Pre-mission popup. On opening it fills one grid with the player's elixirs whose count is above
 * zero, preselecting up to m_AllowedElixirCount of them, and another grid with the mission's
 * distinct drops; it destroys both sets of tiles when closed. Toggling elixirs keeps at most
 * m_AllowedElixirCount selected by dropping the oldest pick. The fly button checks the light cost
 * of replaying a closed story mission and then the energy cost, copies the chosen elixirs into the
 * mission and loads it. When energy is short it offers a refill paid in sun stones, which does not
 * start the mission itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;

public class Popup_MissionStart : View
{	
    /// <summary>
    /// Set in Awake and read by the static IsActive and by the exit handler, so one instance is
    /// expected.
    /// </summary>
    public static Popup_MissionStart Screen;
    private const string CAPTION_LABEL = "CaptionLabel";
	private const string DESCRIPTION_LABEL = "DescriptionLabel";
	[SerializeField]
	private int m_AllowedElixirCount = 2;

	[SerializeField]
	private UIGrid m_ElixirGrid;
	[SerializeField]
	private UIGrid m_PossibeDropsGird;
	[SerializeField]
	private UI2DSprite m_DropSprite;
    [SerializeField]
    private UILabel m_FlyButtonLabel;
    [SerializeField]
	private UILabel m_Caption;
	[SerializeField]
	private UILabel m_Description;

    [SerializeField]
    private UIScrollView m_ScrollVIew;
    
    [SerializeField]
	private GUIItem m_ElixirPrefab;
    private List<GUIItem> m_SelectedElixirs;
	
	protected override void OnConfirm()
	{
		OnFlyButtonReleased();
	}
	
	protected override void OnBack()
	{
		OnBackButtonReleased();
	}
	
	private void Awake ()
	{
		Screen = this;
        // Labels named CaptionLabel and DescriptionLabel replace the serialized references; the
        // prefab and scroll view fields are also overwritten below.
        foreach (UILabel label in GetComponentsInChildren<UILabel>())
		{
			switch (label.name)
			{
			case CAPTION_LABEL:
				m_Caption = label;
				break;
			case DESCRIPTION_LABEL:
				m_Description = label;
				break;
			}
		}

		// Found without including inactive objects, so the elixir template must be active when
		// Awake runs; it is hidden right after.
		m_ElixirPrefab = GetComponentInChildren<GUIItem> ();
        m_ScrollVIew = GetComponentInChildren<UIScrollView> (); 
        m_ElixirPrefab.gameObject.SetActive (false);
		gameObject.SetActive (false);
        
		Game.Instance.ExitGame += OnExitGame;
	}
    
    public void OnDestroy()
    {
        if (Game.Instance != null)
            Game.Instance.ExitGame -= OnExitGame;
    }
    
	/// <summary>
	/// While an OK or confirm popup is open, the exit is left to that popup and this one stays up
	/// beneath it.
	/// </summary>
	private void OnExitGame()
	{
        if (Popup_OK.IsActive ())
            return;
        if (Popup_Confirm.IsActive ())
            return;
		gameObject.SetActive (false);
	}

	public static bool IsActive()
	{
		return Screen != null && Screen.gameObject.activeSelf;
	}
	
	public void OnEnable()
	{
		m_SelectedElixirs = new List<GUIItem>();
		HUD.HideButtons();
		FillAvailableElixirs();
        FillPossibleDrops();
		// With no current mission the text lookup is given a null key.
		m_Caption.text = LanguageManager.Instance.GetTextValue(Game.CurrentMission != null ? Game.CurrentMission.Caption : null);
		m_Description.text =  LanguageManager.Instance.GetTextValue(Game.CurrentMission != null ? Game.CurrentMission.Description : null);
		// A replay of a closed story mission shows its light cost.
		if (Game.CurrentMission != null && Game.CurrentMission.Type == Constants.MissionType.Book && Game.Missions.GetSavedMissionState(Game.CurrentMission.name) == MissionManager.MissionState.Closed)
			m_FlyButtonLabel.text = string.Format(LanguageManager.Instance.GetTextValue("Menu.FlyForLight"), Game.ItemData.StoryReplayCost);
		else
			m_FlyButtonLabel.text = LanguageManager.Instance.GetTextValue("Menu.Fly");
	}

	private void FillPossibleDrops ()
	{
        List<Drop> drops = Game.CurrentMission != null ? Game.CurrentMission.GetDistinctDrops() : new List<Drop>();
		foreach (Drop drop in drops )
		{
            // Each drop gets a clone of the drop sprite named after it; clones are activated
            // explicitly because the template is hidden after the first fill.
            GameObject tile = NGUITools.AddChild (m_PossibeDropsGird.gameObject, m_DropSprite.gameObject);
            tile.SetActive (true);
			tile.name = drop.name;
			UI2DSprite sprite = tile.GetComponent<UI2DSprite>();
			sprite.sprite2D = drop.GetImage();
		}
		m_PossibeDropsGird.Reposition();
		m_DropSprite.gameObject.SetActive(false);
	}
	private void FillAvailableElixirs()
	{
        int elixirAutoselectCount = 0;
        foreach (Item item in Game.User.Inventory.Elixirs)
        {
            if (item.Count <= 0) continue;
                GameObject element = NGUITools.AddChild(m_ElixirGrid.gameObject, m_ElixirPrefab.gameObject);
                element.SetActive(true);
                element.name = item.UniqueIdentifier;
                GUIItem guiItem = element.GetComponent<GUIItem>();
                guiItem.Item = item;
                // The first m_AllowedElixirCount usable elixirs are preselected: with counts 1, 0,
                // 4, 2 and a limit of 2, the first and third are ticked. The item is listed before
                // its toggle is set, so if setting the toggle raises OnElixirClicked, that handler
                // finds it listed and returns.
                if (elixirAutoselectCount < m_AllowedElixirCount && !m_SelectedElixirs.Contains(guiItem))
                {
                    elixirAutoselectCount++;
                    m_SelectedElixirs.Add(guiItem);
                    guiItem.Selected = true;
                    guiItem.GetComponent<UIToggle>().value = true;
                }
        }
        m_ElixirGrid.Reposition();
        m_ScrollVIew.ResetPosition ();
    }
	
    public void OnDisable ()
    {
		HUD.ShowButtons ();
		m_ScrollVIew.ResetPosition ();
        ClearPossibleDrops();
		ClearAvailableElixirs(); 
		m_ScrollVIew.ResetPosition ();
    }
	private void ClearPossibleDrops ()
	{
			// Passing true also collects tiles that are inactive.
			var objects = m_PossibeDropsGird.GetComponentsInChildren<UI2DSprite>(true);
			foreach (UI2DSprite item in objects)
				Destroy(item.gameObject);
	}
	private void ClearAvailableElixirs ()
	{
		var objects = m_ElixirGrid.GetComponentsInChildren<GUIItem>(true);
		foreach (GUIItem item in objects)
			Destroy(item.gameObject);
	}

	public void OnElixirClicked()
	{
		GUIItem element = UIToggle.current.GetComponent<GUIItem>();
		if (element == null)
			return;
		
		// An elixir already in the list is ignored when ticked, or when this popup unticks it (it
		// clears Selected first); unticked by the player, it leaves the list.
		if (m_SelectedElixirs.Contains(element) && (UIToggle.current.value || !element.Selected))
			return;

		if (UIToggle.current.value)		
			m_SelectedElixirs.Add(element);
		else
			m_SelectedElixirs.Remove(element);
		
		element.Selected = UIToggle.current.value;
		
		// Oldest picks are dropped first: with a limit of 2 and [A, B] selected, ticking C gives
		// [A, B, C], then A is unticked and removed. A's Selected is cleared before its toggle, so
		// the handler that this untick raises returns early.
		while (m_SelectedElixirs.Count > 0 && m_SelectedElixirs.Count > m_AllowedElixirCount)
		{
			GUIItem deselectedElixir = m_SelectedElixirs[0];
			deselectedElixir.Selected = false;
			deselectedElixir.GetComponent<UIToggle>().value = false;
			m_SelectedElixirs.RemoveAt(0);
		}
        
	}

	public void OnFlyButtonReleased()
	{
		// With no current mission the checks are skipped and the mission loads directly.
		if (Game.CurrentMission != null)
		{
			// Replaying a closed story mission costs light, checked here and taken once the energy
			// check has passed.
			int lightCost = 0;
			if (Game.CurrentMission.Type == Constants.MissionType.Book && Game.Missions.GetSavedMissionState(Game.CurrentMission.name) == MissionManager.MissionState.Closed)
			{
				if (Game.User.Light < Game.ItemData.StoryReplayCost)
				{
					string text =  LanguageManager.Instance.GetTextValue("Menu.NoLight");
					text = string.Format (text, GetRefillCost ());
					Popup_OK.Show (text);
					return;
				}
				lightCost = Game.ItemData.StoryReplayCost;
			}

			// NoEnergy skips this check. Light has not been taken yet at this point, so turning
			// back here costs nothing.
			if (!Game.User.NoEnergy && Game.CurrentMission.EnergyCost > Game.User.Energy)
			{					
				string text =  LanguageManager.Instance.GetTextValue("Menu.NoFlightEnergy");
				text = string.Format (text, GetRefillCost ());
				Popup_Confirm.Show (text, OnEnergyRefillClosed);
				return;
			}
			// Light is taken only after both checks pass; lightCost is zero for any mission that
			// is not a closed story replay.
			Game.User.TakeLight (lightCost);
			foreach (GUIItem item in m_SelectedElixirs)
			{
				Game.CurrentMission.SelectedElixirs.Add(item.Item);
				
			}
			
			Game.CurrentMission.MapScreenName = GUIScreen.ActiveScreenName;
		}
		Game.Instance.LoadMission();
	}
	
	private int GetRefillCost ()
	{
        // Costs one sun stone per three missing energy, rounded up: MaxEnergy 20 and Energy 5
        // leave 15 missing, costing 5. An empty bar costs a flat 3 instead of the ratio, and a
        // full one costs 0.
        int energyToRefill = Game.User.MaxEnergy - Game.User.Energy;
        if (energyToRefill == Game.User.MaxEnergy)
            return 3;
        return Mathf.CeilToInt( energyToRefill / 3f);
	}	

	/// <summary>
	/// On yes it refills to MaxEnergy when sun stones suffice, and otherwise opens the purchase
	/// popup; either way the mission does not start, and the fly button must be pressed again.
	/// </summary>
	public void OnEnergyRefillClosed (bool refill)
	{
		if (!refill)
			return;
		int costs = GetRefillCost ();
		if (costs <= Game.User.SunStones)
		{
			Game.User.TakeSunStones (costs);
			Game.User.Energy = Game.User.MaxEnergy;
			Game.User.Save ();
		}
		else
		{
			Popup_BuySunstones.Show (costs, OnSunstonesRefillClosed);				
		}
	}	
	private void OnSunstonesRefillClosed ()
	{
		// The cost is read again after the purchase popup closes, and nothing happens if the
		// stones still fall short.
		int costs = GetRefillCost ();
		if (costs <= Game.User.SunStones)
		{
			Game.User.TakeSunStones (costs);
			Game.User.Energy = Game.User.MaxEnergy;
			Game.User.Save ();
		}
	}

	public void OnBackButtonReleased()
	{
		gameObject.SetActive(false);
	}
}
