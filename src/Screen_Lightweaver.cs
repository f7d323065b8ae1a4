/*
 * Shows the player's rankable inventory items in a grid and lets them upgrade, speed up or
 * dissolve the selected item through the Lightweaver worker. OnEnable rebuilds the grid, selects
 * one entry and subscribes to the worker's WorkChanged event, which OnDisable removes again.
 * OnWorkChanged refreshes the three slot indicators and then ShowActiveItem, which decides every
 * button's visibility and enabled state from the selected item, the worker's slots and the
 * player's Light and SunStones. OnUpdate redraws the countdown for slot 0 each frame. Click
 * handlers either start or finish work on the worker, or rebuild the screen by calling OnEnable
 * after a dissolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SmartLocalization;

public class Screen_Lightweaver : GUIScreen {
    private const string ITEM_NAME = "ItemNameLabel";
    private const string ITEM_DESCRIPTION = "ItemDescription";
    private const string UPGRADE_BUTTON = "UpgradeButton";
    private const string DISSOLVE_BUTTON = "DissolveButton";
    private const string UPGRADE_SIGN = "UpgradeSign";
    private const string UPGRADE_PRICE_LABEL = "UpgradePriceLabel";
    private const string UPGRADE_PRICE_LIGHT_ICON = "UpgradePriceLightIcon";
    private const string UPGRADE_PRICE_SUNSTONE_ICON = "UpgradePriceSunStoneIcon";
    private const string READY_IN_GROUP_0 = "ElixirReadyIn0";
    private const string READY_IN_LABEL_0 = "Time_0";
    private const string READY_IN_IMAGE_0 = "ElixirIcon_0";
    private const string READY_IN_GROUP_1 = "ElixirReadyIn1";
    private const string READY_IN_IMAGE_1 = "ElixirIcon_1";
    private const string READY_IN_GROUP_2 = "ElixirReadyIn2";
    private const string READY_IN_IMAGE_2 = "ElixirIcon_2";
    
    #region Fields

    [SerializeField][Header("GUI:")]
    private UIButton m_UpgradeButton;
    [SerializeField]
    private UIButton m_DissolveButton;
    [SerializeField]
    private UILabel m_ItemName;
    [SerializeField]
    private UILabel m_ItemDescription;
    [SerializeField]
    private UIScrollView m_DescriptionScrollView;
    [SerializeField]
    private UI2DSprite m_UpgradeSign;
    [SerializeField]
    private UILabel m_UpgradePriceLabel;
    [SerializeField]
    private UILabel m_UpgradeTimeLabel;
    [SerializeField]
    private UI2DSprite m_ReadyInGroup_0;
    [SerializeField]
    private UILabel m_ReadyInLabel_0;
    [SerializeField]
    private UI2DSprite m_ReadyInIcon_0;
    [SerializeField]
    private UI2DSprite m_ReadyInGroup_1;
    [SerializeField]
    private UI2DSprite m_ReadyInIcon_1;
    [SerializeField]
    private UI2DSprite m_ReadyInGroup_2;
    [SerializeField]
    private UI2DSprite m_ReadyInIcon_2;
    [SerializeField]
    private GUIItem m_ItemPrefab;
    [SerializeField]
    private UIGrid m_Grid;

    [SerializeField]
    [Header("SpeedUp")]
    private UI2DSprite m_SpeedUpSign;
    [SerializeField]
    private UI2DSprite m_SpeedUpItemIcon;
    [SerializeField]
    private UILabel m_SpeedUpTimeLabel;
    [SerializeField]
    private UILabel m_SpeedUpPriceLabel;
    
    [SerializeField]
    [Header("Tutorial:")]
    private UI2DSprite m_TutorialArrow;
    [SerializeField]
    private string m_TutorialMission;

    /// <summary>
    /// The selected grid entry; ShowActiveItem and every click handler read it, and it is null when
    /// the inventory yields no rankable items.
    /// </summary>
    private GUIItem m_ActiveItem;

    #endregion

    #region Private methods

    public override string GetScreenName(){
      return "Screen_Lightweaver";
    }

    public void OnEnable(){
    // A dissolve calls this again while enabled, so the handler is let go before it is added.
    Game.Lightweaver.WorkChanged -= OnWorkChanged;
    Game.Lightweaver.WorkChanged += OnWorkChanged;
      // Destroy only takes effect at the end of the frame, so each old entry is detached first;
      // otherwise the grid Reposition below would still lay it out. The selection goes with them.
      m_ActiveItem = null;
      GUIItem[] itemsToClear = GetComponentsInChildren<GUIItem>();
      foreach(var item in itemsToClear)
      {
        item.transform.SetParent(null);
        Destroy(item.gameObject);

      } 

      // Only items with more than one rank are listed. The list is sorted by descending category
      // and walked backwards, so children are added in ascending category order.
      List<Item> items = Game.User.Inventory.GetItems().Where(item => item.ItemRanks.Length > 1).OrderByDescending(item => item.ItemCategory).ToList();
        
      for(int i = items.Count-1; i >= 0; i--){
        GameObject item = NGUITools.AddChild(m_Grid.gameObject, m_ItemPrefab.gameObject);
        item.SetActive(true);
        item.name = items[i].UniqueIdentifier;
        
        GUIItem view = item.GetComponent<GUIItem>();
        view.Item = items[i];
        
        // The first child created, items[Count-1] and so the lowest category, becomes the
        // selection. With an empty list nothing is selected, and ShowActiveItem only logs a
        // warning.
        if(i == items.Count-1){
          m_ActiveItem = view;
          m_ActiveItem.Selected = true;
        }
      }

      GetComponentInChildren<UIScrollView>().ResetPosition();
      m_Grid.Reposition();
      
      ShowActiveItem();

      // Brings the slot indicators in line with the worker's current state, since no WorkChanged
      // event may fire while the screen is open.
      OnWorkChanged();

      // Opening this screen during the visit step of the tutorial closes the tutorial mission.
      if(Tutorial.CurrentState == Tutorial.State.VisitLighrweaver) {
        Game.Missions.SetSavedMissionState(m_TutorialMission, MissionManager.MissionState.Closed);
      }
    }

    public void OnDisable() {
      // The unsubscribe only runs when both the Game instance and its Lightweaver are present.
      if(Singleton<Game>.Instance != null && Game.Lightweaver != null) {
        Game.Lightweaver.WorkChanged -= OnWorkChanged;
      }
    }

    protected override void OnUpdate(){
      base.OnUpdate();

      // Only slot 0 gets a live countdown; the other slots show just an icon.
      if(m_ReadyInGroup_0.gameObject.activeSelf) {
        TimeSpan ts = Game.Lightweaver[0].CompleteTime - DateTime.UtcNow;
        m_ReadyInLabel_0.text = ts.ToString(false);
      }

      if(m_SpeedUpSign.gameObject.activeSelf) {
        // This copies the label written just above, so the slot 0 block must run first in the same
        // frame. The finish cost is read again every frame.
        m_SpeedUpTimeLabel.text = m_ReadyInLabel_0.text;
        m_SpeedUpPriceLabel.text = Game.Lightweaver.FinishWorkCost.ToString() + " $S";
      }
    }

    private void OnWorkChanged() {
      Lightweaver lw = Game.Lightweaver;
      // Each slot is shown only when the worker holds a task at that index.
      m_ReadyInGroup_0.gameObject.SetActive(lw[0] != null);
      m_ReadyInGroup_1.gameObject.SetActive(lw[1] != null);
      m_ReadyInGroup_2.gameObject.SetActive(lw[2] != null);

      UpdateIcon(m_ReadyInIcon_0, lw[0]);
      UpdateIcon(m_ReadyInIcon_1, lw[1]);
      UpdateIcon(m_ReadyInIcon_2, lw[2]);

      ShowActiveItem(); //update upgrade button
    }

    public void OnItemClicked() {
      if(m_ActiveItem != null){
        m_ActiveItem.Selected = false;
      }
      
      if(UIButton.current == null){
        Debug.LogError("OnItemClicked called while button is null.");
        return;
      }
      
      // The clicked button must sit on a GUIItem's GameObject, because its item becomes the new
      // selection.
      GUIItem item = UIButton.current.GetComponent<GUIItem>();
      m_ActiveItem = item;
      m_ActiveItem.Selected = true;
      ShowActiveItem();
      
      // Moves the description's vertical scroll back to the start for the newly selected item.
      m_DescriptionScrollView.SetDragAmount(0.5f, 0.0f, false);
    }

    public void OnSpeedUpButtonClicked() {
      // With too few SunStones, a purchase popup opens and the work is finished from its callback
      // once the stones are bought.
      if(Game.User.SunStones < Game.Lightweaver.FinishWorkCost) {
        Popup_BuySunstones.Show(Game.Lightweaver.FinishWorkCost, OnSunstoneBought);
        return;
      }
      Game.Lightweaver.FinishWork();
    }

    private void OnSunstoneBought() {
      Game.Lightweaver.FinishWork();
    }

    private void ShowActiveItem(){
      if(m_ActiveItem == null){
        Debug.LogWarning("Active item is NULL");
        return;
      }
      
      // Upgrade button
      bool canUpgrade = m_ActiveItem.Item.Rank < m_ActiveItem.Item.ItemRanks.Length - 1;
      // Disable if active item is to be upgraded
      if(canUpgrade && Game.Lightweaver[0] != null && Game.Lightweaver[0].Item == m_ActiveItem.Item.UniqueIdentifier) {
        canUpgrade = false;
      }
      if (canUpgrade && Game.Lightweaver[1] != null && Game.Lightweaver[1].Item == m_ActiveItem.Item.UniqueIdentifier) {
        canUpgrade = false;
      }
      if (canUpgrade && Game.Lightweaver[2] != null && Game.Lightweaver[2].Item == m_ActiveItem.Item.UniqueIdentifier) {
        canUpgrade = false;
      }

      // Unlike canUpgrade, the sign only looks at slot 0.
      m_UpgradeSign.SetActiveSafe(
        (Game.Lightweaver[0] == null || Game.Lightweaver[0].Item != m_ActiveItem.Item.UniqueIdentifier) && // Disable if item is in work
        m_ActiveItem.Item.Rank < m_ActiveItem.Item.ItemRanks.Length - 1); // or Rank == MAX
    
      // Speedup button
      m_SpeedUpSign.SetActiveSafe(Game.Lightweaver[0] != null && Game.Lightweaver[0].Item == m_ActiveItem.Item.UniqueIdentifier);
      if (m_SpeedUpSign.gameObject.activeSelf) {
        m_SpeedUpItemIcon.sprite2D = m_ActiveItem.Item.ItemSprite;
      }
      // Visibility is set before affordability narrows canUpgrade, so an unaffordable item keeps a
      // visible but disabled button.
      m_UpgradeButton.gameObject.SetActive(canUpgrade);
      canUpgrade &= (m_ActiveItem.Item.Upgrade.Price.Light <= Game.User.Light);
      canUpgrade &= (m_ActiveItem.Item.Upgrade.Price.SunStone <= Game.User.SunStones);

      // A free worker slot is also required before the button is enabled.
      m_UpgradeButton.isEnabled = canUpgrade && Game.Lightweaver.HasFreeSlot();
      // Dissolve is offered only for unequipped items after the tutorial, and not for the item in
      // slot 0.
      m_DissolveButton.gameObject.SetActive(!Game.User.Equip.HasEquippedItem(m_ActiveItem.Item) && 
                                            Tutorial.CurrentState == Tutorial.State.Completed &&
                                            (Game.Lightweaver[0] == null || Game.Lightweaver[0].Item != m_ActiveItem.Item.UniqueIdentifier)
                                            );

      // The price shows SunStones only when the Light price is 0; otherwise it shows Light.
      m_UpgradePriceLabel.text = m_ActiveItem.Item.Upgrade.Price.Light == 0? m_ActiveItem.Item.Upgrade.Price.SunStone.ToString() + " $S" : m_ActiveItem.Item.Upgrade.Price.Light.ToString() + " $L";
      m_UpgradeTimeLabel.text = TimeSpan.FromSeconds(m_ActiveItem.Item.Upgrade.Time).ToString(false);

      // Red marks a shortfall in either currency, even the one not shown on the label.
      if (m_ActiveItem.Item.Upgrade.Price.Light > Game.User.Light || m_ActiveItem.Item.Upgrade.Price.SunStone > Game.User.SunStones) {
        m_UpgradePriceLabel.color = Color.red;   
      } else {
        m_UpgradePriceLabel.color = Color.white;
      }

      // Item name and description
      m_ItemName.text = m_ActiveItem.Item.Name.ToUpper();
      m_ItemDescription.text = m_ActiveItem.Item.Description;
    }

    public void OnBackButtonClicked(){
      StartTransition("Screen_StarMeadow");
    }

    public void OnUpgradeButtonClicked()
    {
      if(m_ActiveItem == null){
        Debug.Log("No Item selected to upgrade...");
        return;
      }
            
      // The item's current quality must be below the worker's rank, e.g. quality 2 with rank 2
      // opens the "rank too low" popup.
      if((int)m_ActiveItem.Item.CurrentRank.Quality >= Game.Lightweaver.Rank) {
        string content = LanguageManager.Instance.GetTextValue("Worker.Lightweaver.RankTooLow");
        Popup_OK.Show(content);
        return;
      }
      
      Game.Lightweaver.StartWork(Worker.Work.Upgrade, m_ActiveItem.Item);
    }

    public void OnDissolveButtonClicked() {
      if(m_ActiveItem == null) {
        return;
      }

      // This check compares against the item equipped in the same category, which repeats the
      // button's visibility rule.
      if(m_ActiveItem.Item == Game.User.Equip.GetEquippedItem(m_ActiveItem.Item.ItemCategory)) {
        Debug.LogWarning("Cannot dissolve equipped item");
        return;
      }

      string content = LanguageManager.Instance.GetTextValue("Menu.DissolveConfirm");
      // The reward is the upgrade price scaled by the ratio and cut down to a whole number by the
      // int cast, e.g. 150 Light with ratio 0.5 gives 75.
      int lightReward = (int)(m_ActiveItem.Item.Upgrade.Price.Light *  Game.ItemData.ItemDissolveRewardRatio);
      int stonesReward = (int)(m_ActiveItem.Item.Upgrade.Price.SunStone  * Game.ItemData.ItemDissolveRewardRatio);

      // A zero reward is left out of the confirmation text.
      if(lightReward != 0) {
        content += " " + lightReward + "$L";
      }
      if (stonesReward != 0) {
        content += " " + stonesReward + "$S";  
      }

      // The reward amounts are fixed when the popup opens; the item to remove is read from
      // m_ActiveItem when the player confirms.
      Popup_Confirm.Show(content, (result) => {
        if (!result) {
          return;
        }

        Game.User.GiveLight(lightReward);
        Game.User.GiveSunStones(stonesReward);

        Game.User.Inventory.RemoveItem(m_ActiveItem.Item);
        Game.User.Save();
        // Calling OnEnable rebuilds the grid without the removed item and resets the selection.
        OnEnable();
      });
    }

    #endregion

    /// <summary>
    /// If the icon, the task or the looked-up item is null, the icon keeps its previous sprite.
    /// </summary>
    private void UpdateIcon(UI2DSprite readyInIcon, Worker.WorkTask workTask) {
      if(readyInIcon == null) {
        return;
      }
      if(workTask == null) {
        return;
      }
      // The task stores only an identifier and a category, so the item is looked up in Game.Items
      // to get its sprite.
      Item item = Game.Items.Find(workTask.Item, workTask.Category);
      if(item == null) {
        return;
      }
      readyInIcon.sprite2D = item.ItemSprite;
    }
  }
