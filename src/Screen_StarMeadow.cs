/*
 * Drives the meadow hub where the player picks a worker and acts on it. OpenButtons decides which
 * action buttons appear for the selected worker, based on its build state and the tutorial step.
 * Each button closes the grid and either changes screen or opens a popup, whose confirm callback
 * then upgrades, cancels or finishes the build on the remembered m_Worker. While the grid is open,
 * OnUpdate keeps the finish-cost label current. Tutorial arrows and the map button follow
 * Tutorial.StateChanged, which is subscribed in OnEnable and released in OnDisable.
 */
using UnityEngine;
using SmartLocalization;

public class Screen_StarMeadow : GUIScreen
{
	[SerializeField]  private UIGrid m_ButtonsGrid;
	[SerializeField]  private UIButton m_InfoButton;
	[SerializeField]  private UIButton m_UpgradeButton;
	[SerializeField]  private UIButton m_WorkButton;
	[SerializeField]  private UIButton m_CancelButton;
	[SerializeField]  private UIButton m_FinishButton;
	[SerializeField]  private UIButton m_ToMapButton;
	[SerializeField]  private GameObject m_CloseButtonsGridButton;
	[SerializeField]  private UILabel m_UpgradeButtonLabel;
	[SerializeField]  private UILabel m_FinishButtonLabel;
	
	[Header("Tutorial:")]
	[SerializeField]  private GameObject m_BuildLightweaverArrow;
	[SerializeField]  private GameObject m_BuildButtonArrow;
	[SerializeField]  private GameObject m_FinishButtonArrow;
	[SerializeField]  private GameObject m_VisitButtonArrow;
	[SerializeField]  private GameObject m_ToMapButtonArrow;
	[SerializeField]  private GameObject m_BuildSageArrow;
	
	private GUIWorker m_Worker;
	private string m_ScreenToOpen;
	private UIPanel m_Panel;
	private Vector2 m_LastPanelSize;
	private float m_DefaultButtonsSize;
	
	public override string GetScreenName()
	{
		return "Screen_StarMeadow";
	}
	
	protected override void Awake()
	{
		base.Awake();
		m_Panel = GetComponent<UIPanel>();
		// The width of three grid cells is the reference width at which the buttons grid is drawn
		// at full scale.
		m_DefaultButtonsSize = m_ButtonsGrid.cellWidth * 3f;
	}
	
	public void OnEnable()
	{
		Tutorial.StateChanged += OnTutorialStateChanged;
		// Called once directly to match the arrows to the current state, because the event only
		// fires on later changes.
		OnTutorialStateChanged();
		
		// A zero size makes the next UpdateBuildingButtonsSize call recompute the scale.
		m_LastPanelSize = new Vector2();
		MeadowFirefliesSpawnController.SpawnFireflies(3, 5, 0.11f, 1f, 0.12f, null);
	}
	
	public void OnDisable()
	{
		Tutorial.StateChanged -= OnTutorialStateChanged;
		MeadowFirefliesSpawnController.DespawnFireflies();
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		// m_Worker is only needed while the grid is shown, so the label refresh is skipped while
		// the grid is hidden.
		if (m_ButtonsGrid.gameObject.activeSelf == false)
		{
			return;
		}
		
		if (m_Worker.Worker.IsBuilding)
		{
			string finishLabel = LanguageManager.Instance.GetTextValue("Meadow.Buttons.Finish").ToUpper();
			// The cost is formatted into the localized text every frame, so the label shows the
			// current finish cost.
			finishLabel = string.Format(finishLabel, m_Worker.Worker.FinishUpgradeCost);
			m_FinishButtonLabel.text = finishLabel;
		}
	}
	
	public void UpdateBuildingButtonsSize()
	{
		Vector2 panelSize = m_Panel.GetViewSize();
		// Recomputes only when the panel's view size has changed since the last check.
		if (panelSize != m_LastPanelSize)
		{
			m_LastPanelSize = m_Panel.GetViewSize();
		
			UI2DSprite mapButton = m_ToMapButton.GetComponent<UI2DSprite>();
			// offsetX is the right edge of the map button and rightOffsetX is the left edge of the
			// bottom-right HUD widget. The width is twice the smaller distance from the centre:
			// with -200 and 250 it is 400, and with -300 and 250 it is 500.
			float offsetX = mapButton.transform.localPosition.x + mapButton.width / 2;
			float rightOffsetX = HUD.BottomRight().transform.localPosition.x - HUD.BottomRight().width / 2;
			float width = Mathf.Abs(offsetX) < Mathf.Abs(rightOffsetX) ? -offsetX * 2 : rightOffsetX * 2;
			
			// A negative width means the chosen edge lies on the wrong side of the centre; in that
			// case the current scale is left unchanged.
			if (width < 0)
			{
				return;
			}
			
			// Clamped so the grid only shrinks, never grows: a width of 400 against a reference of
			// 600 gives a scale of about 0.67.
			float scale = Mathf.Clamp01(width / m_DefaultButtonsSize);
			m_ButtonsGrid.transform.localScale = new Vector3(scale, scale, scale);
		}
	}
	
	public void OpenButtons(GUIWorker worker, Transform selectionPosition, int selectionDepth, string screenToOpen)
	{
		// Clicking the worker whose grid is already open closes it. Otherwise the grid opens only
		// if the worker can upgrade, is at its highest rank, or is building.
		bool buttonsVisible = m_ButtonsGrid.gameObject.activeSelf == false || worker != m_Worker;
		buttonsVisible = buttonsVisible && (worker.Worker.CanUpgrade(false) || worker.Worker.Rank == worker.Worker.WorkerData.Levels.Count - 1 || worker.Worker.IsBuilding == true);
		
		if (Tutorial.CurrentState != Tutorial.State.None)
		{
			if (worker.name == "LightWeaver")
			{
				if (Tutorial.CurrentState == Tutorial.State.BuildSage)
				{
					return;
				}
				
				// During the tutorial the LightWeaver's buttons are forced visible except at
				// PlayMission03, where the computed value stands; its arrow shows only while the
				// buttons are hidden.
				if (Tutorial.CurrentState != Tutorial.State.PlayMission03)
				{
					buttonsVisible = true;
				}
				
				m_BuildLightweaverArrow.SetActive(!buttonsVisible && Tutorial.CurrentState == Tutorial.State.BuildLightweaver);
			}
			else 
			if (worker.name == "Sage" && Tutorial.CurrentState > Tutorial.State.FenrenexTutorialShown)
			{
				// The outer check already excludes None, so once the state is past
				// FenrenexTutorialShown the Sage's buttons are always forced visible.
				if (Tutorial.CurrentState != Tutorial.State.None)
				{
					buttonsVisible = true;
				}
				
				m_BuildSageArrow.SetActive(!buttonsVisible && Tutorial.CurrentState == Tutorial.State.BuildSage);
			}
			else 
			if (worker.name == "Fenrenex")
			{
				// The Fenrenex cannot be opened before its tutorial has been shown, nor during the
				// BuildSage step.
				if (Tutorial.CurrentState < Tutorial.State.FenrenexTutorialShown || Tutorial.CurrentState == Tutorial.State.BuildSage)
				{
					buttonsVisible = false;
				}
			}
		}
		
		m_ButtonsGrid.gameObject.SetActive(buttonsVisible);
		
		m_CloseButtonsGridButton.SetActive(buttonsVisible);
		// The previous worker is deselected first, and the clicked worker is selected only when
		// its buttons show.
		if (m_Worker != null)
		{
			m_Worker.Selected = false;
		}
		worker.Selected = buttonsVisible;
		
		// When the grid stays hidden, m_Worker and m_ScreenToOpen keep their earlier values.
		if (buttonsVisible == false)
		{
			return;
		}
		
		UpdateBuildingButtonsSize();
		
		m_Worker = worker;
		m_ScreenToOpen = screenToOpen;
		
		bool hasInfoText = LanguageManager.Instance.HasKey(worker.Worker.WorkerData.InfoText);
		// The info button needs an existing localization key and is shown only at PlayMission03 or
		// Finished.
		m_InfoButton.gameObject.SetActive(hasInfoText && (Tutorial.CurrentState == Tutorial.State.PlayMission03 || Tutorial.CurrentState == Tutorial.State.Finished));
		
		bool canUpgrade = m_Worker.Worker.CanUpgrade(false);
		// Upgrade is hidden during VisitLighrweaver and while the worker is working.
		m_UpgradeButton.gameObject.SetActive(canUpgrade && Tutorial.CurrentState != Tutorial.State.VisitLighrweaver && m_Worker.Worker.IsWorking == false);
		if (canUpgrade == true)
		{
			string upgradeLabel;
			// Rank 0 means the worker is not built yet, so the label reads as a build rather than
			// an upgrade.
			if (worker.Worker.Rank == 0)
			{
				upgradeLabel = LanguageManager.Instance.GetTextValue("Meadow.Buttons.Build");
			}
			else
			{
				upgradeLabel = LanguageManager.Instance.GetTextValue("Meadow.Buttons.Upgrade");
			}
			upgradeLabel = string.Format(upgradeLabel, m_Worker.Worker.UpgradeCost);
			m_UpgradeButtonLabel.text = upgradeLabel.ToUpper();
		}
		
		// Work needs a finished build, a worker that is built or has only one level, and a screen
		// to open.
		m_WorkButton.gameObject.SetActive(m_Worker.Worker.IsBuilding == false && (m_Worker.Worker.Rank > 0 || m_Worker.Worker.WorkerData.Levels.Count == 1) && string.IsNullOrEmpty(m_ScreenToOpen) == false);
		
		m_CancelButton.gameObject.SetActive(m_Worker.Worker.IsBuilding == true);
		// Cancel is disabled during SpeedUpLightweaver, and also for a Sage that is still at rank
		// 0.
		m_CancelButton.isEnabled = !(Tutorial.CurrentState == Tutorial.State.SpeedUpLightweaver);
		if (worker.name == "Sage" && worker.Worker.Rank == 0)
		{
			m_CancelButton.isEnabled = false;
		}
		
		m_FinishButton.gameObject.SetActive(m_Worker.Worker.IsBuilding == true);
		
		m_ButtonsGrid.Reposition();
	}
	
	/// <summary>
	/// Uses m_Worker, so it may only be called after OpenButtons has shown a worker.
	/// </summary>
	private void CloseButtons()
	{
		m_ButtonsGrid.gameObject.SetActive(false);
		m_Worker.Selected = false;
		m_CloseButtonsGridButton.SetActive(false);
	}
	
	private void OnTutorialStateChanged()
	{
		m_BuildLightweaverArrow.SetActive(Tutorial.CurrentState == Tutorial.State.BuildLightweaver);
		m_BuildSageArrow.SetActive(Tutorial.CurrentState == Tutorial.State.BuildSage);
		m_BuildButtonArrow.SetActive(Tutorial.CurrentState == Tutorial.State.BuildLightweaver);
		m_FinishButtonArrow.SetActive(Tutorial.CurrentState == Tutorial.State.SpeedUpLightweaver);
		m_VisitButtonArrow.SetActive(Tutorial.CurrentState == Tutorial.State.VisitLighrweaver);
		m_ToMapButtonArrow.SetActive(Tutorial.CurrentState == Tutorial.State.PlayMission02 || Tutorial.CurrentState == Tutorial.State.PlayMission03);
		// The map button is enabled up to OpenFloatingIslands in enum order, and at PlayMission03
		// and WaitForSage.
		m_ToMapButton.isEnabled = (Tutorial.CurrentState <= Tutorial.State.OpenFloatingIslands) || Tutorial.CurrentState == Tutorial.State.PlayMission03 || Tutorial.CurrentState == Tutorial.State.WaitForSage;
	}
	
	public void OnInfoButtonClicked()
	{
		string message = LanguageManager.Instance.GetTextValue(m_Worker.Worker.WorkerData.InfoText);
		CloseButtons();
		Popup_OK.Show(message);
	}
	
	public void OnUpgradeButtonClicked()
	{
		CloseButtons();
		// The player's light is checked here; the confirm popup only appears when the player can
		// pay.
		if (Game.User.Light < m_Worker.Worker.UpgradeCost)
		{
			Popup_OK.Show(LanguageManager.Instance.GetTextValue("Menu.NoLight"));
		}
		else
		{
			string message = LanguageManager.Instance.GetTextValue("Worker.Upgrade.ConfirmMessage");
			message = string.Format(message, m_Worker.Worker.UpgradeCost);
			Popup_Confirm.Show(message, OnConfirmUpgradeClosed);
		}
	}
	
	public void OnWorkButtonClicked()
	{
		CloseButtons();
		if (string.IsNullOrEmpty(m_ScreenToOpen) == true)
		{
			return;
		}
		
		StartTransition(m_ScreenToOpen);
	}
	
	public void OnCancelButtonClicked()
	{
		CloseButtons();
		string message = LanguageManager.Instance.GetTextValue("Worker.Upgrade.CancelMessage");
		Popup_Confirm.Show(message, OnCancelUpgradeClosed);
	}
	
	public void OnFinishButtonClicked()
	{
		CloseButtons();
		if (Game.User.SunStones < m_Worker.Worker.FinishUpgradeCost)
		{
			Popup_OK.Show(LanguageManager.Instance.GetTextValue("Menu.NoSunstones"));
		}
		else
		{
			string message = LanguageManager.Instance.GetTextValue("Worker.Upgrade.FinishMessage");
			message = string.Format(message, m_Worker.Worker.FinishUpgradeCost);
			Popup_Confirm.Show(message, OnFinishUpgradeClosed);
		}
	}
	
	public void OnCloseButtonClicker()
	{
		// During tutorial steps other than PlayMission03 and WaitForSage the grid cannot be closed
		// this way.
		if (Tutorial.CurrentState != Tutorial.State.None && Tutorial.CurrentState != Tutorial.State.PlayMission03 && Tutorial.CurrentState != Tutorial.State.WaitForSage)
		{
			return;
		}
		
		CloseButtons();
	}
	
	public void OnConfirmUpgradeClosed(bool confirmed)
	{
		if (confirmed == false)
		{
			return;
		}
		
		m_Worker.Worker.UpgradeWorker();
		if (Tutorial.CurrentState == Tutorial.State.SpeedUpLightweaver)
		{
			// CloseButtons already hid the grid, so OpenButtons treats this as a fresh open and
			// shows the buttons for the worker's updated state.
			OpenButtons(m_Worker, null, 0, m_Worker.WorkerScreen);
		}
	}
	
	public void OnCancelUpgradeClosed(bool confirmed)
	{
		if (confirmed == false)
		{
			return;
		}
		
		m_Worker.Worker.CancelUpgrade();
	}
	
	public void OnFinishUpgradeClosed(bool confirmed)
	{
		if (confirmed == false)
		{
			return;
		}
		
		m_Worker.Worker.FinishUpgrade();
		if (Tutorial.CurrentState == Tutorial.State.VisitLighrweaver)
		{
			// Reopens the grid for the same worker after finishing, in the same way as after an
			// upgrade.
			OpenButtons(m_Worker, null, 0, m_Worker.WorkerScreen);
		}
	}
	
	public void OnMapButtonCLicked()
	{
		StartTransition("Map01_BerylShire");
	}
}
