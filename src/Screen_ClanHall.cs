/*
 * Shows the spells of each unlocked E_FireFlyClan with their details, upgrade work and the choice
 * of spells taken into flight. OnEnable shows one button per unlocked clan, picks the first and
 * calls OnWorkChanged, which refreshes the chosen clan through SelectClan and updates the three
 * work-slot indicators. The same handler then runs on each ClanHall.WorkChanged while the screen
 * is active. SelectClan fills the four spell buttons and rebuilds the flight queue, then
 * SelectSpell shows the chosen spell's level, price and upgrade state. OnUpdate keeps slot 0's
 * countdown current, and the upgrade and speed-up handlers pass the work to Game.ClanHall.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using SmartLocalization;

public class Screen_ClanHall : GUIScreen
{
  [Header("GUI - Clan leader:")]
  [SerializeField] private UILabel m_ClanLeaderLabel;
  [SerializeField] private UIGrid m_ClanButtonsGrid;
  /// <summary>
  /// Each button's GameObject name must parse, ignoring case, as an E_FireFlyClan value, because
  /// OnEnable and SelectClan take the clan from it; a name that is no clan makes Enum.Parse throw.
  /// </summary>
  [SerializeField] private List<GUISelectable> m_ClanButtons = new List<GUISelectable>();
  /// <summary>
  /// SelectClan shows only the child whose name equals the chosen clan's enum name and hides the
  /// rest.
  /// </summary>
  [SerializeField] private GameObject m_Characters;
  [SerializeField] private UI2DSprite m_Background;

  [Header("GUI - Spell buttons:")]
  [SerializeField] private GUISpell m_Spell1;
  [SerializeField] private GUISpell m_Spell2;
  [SerializeField] private GUISpell m_Spell3;
  [SerializeField] private GUISpell m_Spell4;

  [Header("GUI - Spell details:")]
  [SerializeField] private UILabel m_ItemNameLabel;
  [SerializeField] private UILabel m_ItemDescription;
  [SerializeField] private UIScrollView m_DescriptionScrollView;
  [SerializeField] private GameObject m_UpgradeGroup;
  [SerializeField] private UIGrid m_UpgradeLabelGrid;
  [SerializeField] private UILabel m_UpgradeLevelLabel;
  [SerializeField] private UILabel m_UpgradePriceLabel;
  [SerializeField] private UILabel m_UpgradeTimeLabel;
  [SerializeField] private UI2DSprite m_UpgradeSpellIcon;
  [SerializeField] private UIButton m_UpgradeButton;
  [SerializeField] private UIButton m_SpeedUpButton;
  [SerializeField] private UIButton m_SelectForFlightButton;
  [SerializeField] private UI2DSprite m_SpellDetailsBackground;

  [Header("GUI - Ready in ... notifications:")]
  [SerializeField] private UI2DSprite m_ReadyInGroup_0;
  [SerializeField] private UILabel m_ReadyInLabel_0;
  [SerializeField] private UI2DSprite m_ReadyInIcon_0;
  [SerializeField] private UI2DSprite m_ReadyInGroup_1;
  [SerializeField] private UI2DSprite m_ReadyInIcon_1;
  [SerializeField] private UI2DSprite m_ReadyInGroup_2;
  [SerializeField] private UI2DSprite m_ReadyInIcon_2;

  private E_FireFlyClan m_SelectedClan;
  private GUISelectable m_SelectedClanButton;
  private SpellData.Spell m_SelectedSpell;
  /// <summary>
  /// 0 to 3, one per spell button; reset to 0 only when a different clan is chosen.
  /// </summary>
  private int m_SelectedSpellIndex;
  /// <summary>
  /// The shown clan's spells flagged for flight, oldest first; the oldest entry is dropped when the
  /// cap is exceeded.
  /// </summary>
  private Queue<SpellData.Spell> m_SpellsSelectedForFlight = new Queue<SpellData.Spell>();

  public override string GetScreenName() { return typeof(Screen_ClanHall).Name; }

  public void OnEnable()
  {
    const bool UnlockedState = true;
    foreach (GUISelectable button in m_ClanButtons)
    {
      E_FireFlyClan buttonClan = (E_FireFlyClan)System.Enum.Parse(typeof(E_FireFlyClan), button.name, true);
      button.gameObject.SetActive(Game.Spells.IsClanUnlocked(buttonClan) == UnlockedState);
    }
    m_ClanButtonsGrid.Reposition();
    // The first unlocked button becomes the default selection, in place of the last one. If no
    // clan is unlocked it is null, and SelectClan then returns early.
    if (m_SelectedClanButton != null)
      m_SelectedClanButton.Selected = false;
    m_SelectedClanButton = m_ClanButtons.Find(button => (button.gameObject.activeSelf == UnlockedState));

    // Called once directly so the screen is filled before the event subscription takes over.
    OnWorkChanged();
    Game.ClanHall.WorkChanged += this.OnWorkChanged;
  }

  public void OnDisable()
  {
    Game.ClanHall.WorkChanged -= this.OnWorkChanged;
  }

  protected override void OnUpdate()
  {
    base.OnUpdate();

    // OnWorkChanged shows this group only while slot 0 holds work; the label shows its remaining
    // time counted from the current UTC time.
    if (m_ReadyInGroup_0.gameObject.activeSelf)
    {
      TimeSpan ts = Game.ClanHall[0].CompleteTime - DateTime.UtcNow;
      m_ReadyInLabel_0.text = MyExtensions.ToString(ts, false);
    }

    // While slot 0 upgrades the chosen spell, the level label copies the countdown and the price
    // label shows the sunstone cost of finishing now, overwriting what SelectSpell wrote.
    if (Game.ClanHall[0] != null && Game.ClanHall[0].Clan == m_SelectedClan && Game.ClanHall[0].Spell == m_SelectedSpell.SaveID)
    {
      m_UpgradeLevelLabel.text = m_ReadyInLabel_0.text;
      m_UpgradePriceLabel.text = Game.ClanHall.FinishWorkCost.ToString() + " $S";
    }
  }

  public void OnBackButtonClicked()
  {
    GUIScreen.StartTransition("Screen_StarMeadow");
  }

  public void OnClanButtonClicked()
  {
    if (m_SelectedClanButton != null)
      m_SelectedClanButton.Selected = false;
    // The clicked button is read from UIButton.current, so this handler only works as the click
    // callback of a clan button.
    SelectClan(UIButton.current.GetComponent<GUISelectable>());
  }

  private void SelectClan(GUISelectable selectedClanButton)
  {
    // Null when no clan is unlocked; the screen is then left as it was.
    if (selectedClanButton == null) return;

    m_SelectedClanButton = selectedClanButton;
    m_SelectedClanButton.Selected = true;

    E_FireFlyClan newClan = (E_FireFlyClan)System.Enum.Parse(typeof(E_FireFlyClan), m_SelectedClanButton.name, true);
    // Spell index and background reset only on a real clan change, so choosing the same clan
    // again, as OnWorkChanged does, keeps the chosen spell.
    if (newClan != m_SelectedClan)
    {
      m_SelectedClan = newClan;
      m_SelectedSpellIndex = 0;

      m_Background.sprite2D = Game.Spells.SpellBackgrounds[m_SelectedClan].ScreenBackground;
    }

    // Selet right character model
    foreach (Transform t in m_Characters.transform)
      t.gameObject.SetActive(t.name == m_SelectedClan.ToString());

    StringBuilder sb = new StringBuilder();
    // The first line is the leader's localized name, keyed by the button name; the second formats
    // Clan.Leader.Text with the clan's localized name.
    sb.Append(SmartLocalization.LanguageManager.Instance.GetTextValue("Clan." + m_SelectedClanButton.name + ".Leader"));
    sb.Append("\n");
    sb.AppendFormat(SmartLocalization.LanguageManager.Instance.GetTextValue("Clan.Leader.Text"), SmartLocalization.LanguageManager.Instance.GetTextValue("Clan." + m_SelectedClan.ToString()));
    m_ClanLeaderLabel.text = sb.ToString();

    List<SpellData.Spell> spellList = Game.Spells.GetSpells(m_SelectedClan);
    // An empty list logs an error and returns before the buttons and details are filled, so they
    // keep the previous clan's content.
    if (spellList == null || spellList.Count == 0)
    {
      Debug.LogError(m_SelectedClan.ToString() + " has no spells.");
      return;
    }

    m_SpellDetailsBackground.color = Game.Spells.SpellBackgrounds[m_SelectedClan].NormalColor;
    // The queue is rebuilt from the IsSelectedForFlight flags in list order, so after a clan
    // change the oldest entry is the flagged spell with the lowest index, not the first one
    // picked.
    m_SpellsSelectedForFlight.Clear();
    // Buttons past the end of the list get null, which SetGuiSpell assigns before returning, so
    // the button is cleared.
    SetGuiSpell(m_Spell1, ((spellList.Count > 0) ? spellList[0] : null));
    SetGuiSpell(m_Spell2, ((spellList.Count > 1) ? spellList[1] : null));
    SetGuiSpell(m_Spell3, ((spellList.Count > 2) ? spellList[2] : null));
    SetGuiSpell(m_Spell4, ((spellList.Count > 3) ? spellList[3] : null));

    SelectSpell(spellList);
  }

  private void SetGuiSpell(GUISpell guiSpell, SpellData.Spell spell)
  {
    if (guiSpell == null) return;
    guiSpell.Spell = spell;
    if (spell == null) return;

    guiSpell.SetBackgroundColors(Game.Spells.SpellBackgrounds[m_SelectedClan].NormalColor, Game.Spells.SpellBackgrounds[m_SelectedClan].SelectedColor);

    if (spell.IsSelectedForFlight)
      m_SpellsSelectedForFlight.Enqueue(spell);
  }

  private void SelectSpell()
  {
    // Fetches the list again for the current clan and resets the description's scroll position.
    SelectSpell(Game.Spells.GetSpells(m_SelectedClan));
    m_DescriptionScrollView.SetDragAmount(0.5f, 0.0f, false);
  }

  private void SelectSpell(List<SpellData.Spell> spellList)
  {
    m_Spell1.Selected = (m_SelectedSpellIndex == 0);
    m_Spell2.Selected = (m_SelectedSpellIndex == 1);
    m_Spell3.Selected = (m_SelectedSpellIndex == 2);
    m_Spell4.Selected = (m_SelectedSpellIndex == 3);

    // An index past the end of the list only moves the highlight; the previous spell's details
    // stay.
    if (spellList == null || spellList.Count <= m_SelectedSpellIndex)
      return;

    m_SelectedSpell = spellList[m_SelectedSpellIndex];
    // Hidden for a spell already flagged, since SelectSpellForFlight would queue it a second time.
    m_SelectForFlightButton.SetActiveSafe((m_SelectedSpell != null) && (!m_SelectedSpell.IsSelectedForFlight));

    if (m_SelectedSpell == null)
      return;

    // Load assets
    m_UpgradeSpellIcon.sprite2D = m_SelectedSpell.GUIImage;

    // Set the properties
    m_UpgradeGroup.gameObject.SetActive(!m_SelectedSpell.IsLocked);
    // Text keys join the clan name and the button index, so clan X's third button reads
    // Spell.X.2.Name.
    m_ItemNameLabel.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Spell." + m_SelectedClan.ToString() + "." + m_SelectedSpellIndex + ".Name");
    m_ItemDescription.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Spell." + m_SelectedClan.ToString() + "." + m_SelectedSpellIndex + ".Description");
    m_UpgradeLevelLabel.text = string.Format(
      SmartLocalization.LanguageManager.Instance.GetTextValue("Menu.Item.Level"),
      spellList[m_SelectedSpellIndex].Rank.ToString());

    // Only work in slot 0 on this spell switches to the speed-up button; work in slot 1 or 2 goes
    // to the branch below, which shows the upgrade button but disables it.
    if (Game.ClanHall[0] != null && Game.ClanHall[0].Clan == m_SelectedClan && Game.ClanHall[0].Spell == m_SelectedSpell.SaveID)
    {
      m_UpgradeButton.SetActiveSafe(false);
      m_SpeedUpButton.SetActiveSafe(true);
      m_UpgradeTimeLabel.SetActiveSafe(false);
      m_UpgradeLabelGrid.Reposition();
    }
    else
    {
      // Rank counts from 0, so with Ranks 5 upgrades are offered up to rank 3, and rank 4 shows
      // the max label.
      if (m_SelectedSpell.Rank < m_SelectedSpell.Ranks - 1)
      {
        m_SpeedUpButton.SetActiveSafe(false);
        m_UpgradeButton.SetActiveSafe(true);

        // Upgrading needs enough Light for the current rank's price, a free work slot, and no slot
        // already working on this spell.
        Boolean enabled = m_SelectedSpell.GetCurrentSpell().Price <= Game.User.Light;
        enabled &= Game.ClanHall.HasFreeSlot();
        if (enabled && Game.ClanHall[0] != null && Game.ClanHall[0].Clan == m_SelectedClan && Game.ClanHall[0].Spell == m_SelectedSpell.SaveID)
          enabled = false;
        if (enabled && Game.ClanHall[1] != null && Game.ClanHall[1].Clan == m_SelectedClan && Game.ClanHall[1].Spell == m_SelectedSpell.SaveID)
          enabled = false;
        if (enabled && Game.ClanHall[2] != null && Game.ClanHall[2].Clan == m_SelectedClan && Game.ClanHall[2].Spell == m_SelectedSpell.SaveID)
          enabled = false;
        m_UpgradeButton.isEnabled = enabled;
        m_UpgradePriceLabel.text = m_SelectedSpell.GetCurrentSpell().Price.ToString() + " $L";

        m_UpgradeTimeLabel.SetActiveSafe(true);
        m_UpgradeTimeLabel.text = MyExtensions.ToString(TimeSpan.FromSeconds(m_SelectedSpell.GetCurrentSpell().UpgradeTime), false);
        m_UpgradeLabelGrid.Reposition();
      }
      else
      {
        m_UpgradePriceLabel.text = SmartLocalization.LanguageManager.Instance.GetTextValue("General.Max");

        m_UpgradeTimeLabel.SetActiveSafe(false);
        m_UpgradeLabelGrid.Reposition();
        m_UpgradeButton.gameObject.SetActive(false);
        m_SpeedUpButton.SetActiveSafe(false);
      }
    }
  }

  public void OnSpell1Clicked()
  {
    m_SelectedSpellIndex = 0;
    SelectSpell();
  }

  public void OnSpell2Clicked()
  {
    m_SelectedSpellIndex = 1;
    SelectSpell();
  }

  public void OnSpell3Clicked()
  {
    m_SelectedSpellIndex = 2;
    SelectSpell();
  }

  public void OnSpell4Clicked()
  {
    m_SelectedSpellIndex = 3;
    SelectSpell();
  }

  public void OnUpgradeClicked()
  {
    // The hall rank caps spell upgrades: with hall rank 2, a spell at rank 7 or above gets a popup
    // and no work starts.
    if (m_SelectedSpell.Rank >= Game.ClanHall.Rank + 5)
    {
      string txt = SmartLocalization.LanguageManager.Instance.GetTextValue("Worker.ClanHall.RankTooLow");
      Popup_OK.Show(txt, null, true, true);
      return;
    }

    Game.ClanHall.StartWork(m_SelectedClan, m_SelectedSpell);
  }

  public void OnSpeedUpButtonClicked()
  {
    // When the sunstones are short, the packs are offered and OnSunstoneBought finishes the
    // work once the popup closes.
    if (Game.User.SunStones < Game.ClanHall.FinishWorkCost)
    {
      Popup_BuySunstones.Show(Game.ClanHall.FinishWorkCost, OnSunstoneBought);
      return;
    }

    Game.ClanHall.FinishWork();
  }

  public void SelectSpellForFlight()
  {
    // The spell is flagged and queued; when the queue grows past MaxSelectedSpells the oldest
    // entry loses its flag, so with a cap of 2 and A, B queued, choosing C unflags A. Only the
    // shown clan's spells are counted, as the queue is rebuilt for each clan.
    m_SelectedSpell.IsSelectedForFlight = true;

    m_SpellsSelectedForFlight.Enqueue(m_SelectedSpell);
    if (m_SpellsSelectedForFlight.Count > Game.Spells.MaxSelectedSpells)
      m_SpellsSelectedForFlight.Dequeue().IsSelectedForFlight = false;

    m_SelectForFlightButton.SetActiveSafe(false);
  }

  private void OnSunstoneBought()
  {
    Game.ClanHall.FinishWork();
  }

  private void OnWorkChanged()
  {
    // SelectClan with the current button refreshes the spell details for the changed work and
    // keeps the spell index, since the clan is the same.
    SelectClan(m_SelectedClanButton);

    ClanHall workState = Game.ClanHall;
    // Each slot's indicator shows only while that slot holds work.
    m_ReadyInGroup_0.gameObject.SetActive(workState[0] != null);
    m_ReadyInGroup_1.gameObject.SetActive(workState[1] != null);
    m_ReadyInGroup_2.gameObject.SetActive(workState[2] != null);

    UpdateIcon(m_ReadyInIcon_0, workState[0]);
    UpdateIcon(m_ReadyInIcon_1, workState[1]);
    UpdateIcon(m_ReadyInIcon_2, workState[2]);
  }

  private void UpdateIcon(UI2DSprite readyInIcon, ClanHall.WorkTask workTask)
  {
    if (readyInIcon == null) return;
    // A slot without work keeps its previous icon; OnWorkChanged hides its group.
    if (workTask == null) return;

    SpellData.Spell spell = Game.Spells.GetSpell(workTask.Clan, workTask.Spell);
    if (spell == null) return;

    readyInIcon.sprite2D = spell.GUIImage;
  }
}
