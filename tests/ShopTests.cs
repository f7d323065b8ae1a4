/*
 * Drives the Sage's shop screen by calling its public click handlers directly and checks the pack
 * rows, labels, popups and balances that result. Each test boots a fresh menu through OpenShop. It
 * switches tabs with Tab and buys with Buy, which also checks the confirmation question before
 * answering it. Results are then read from Game.User, the store inventory and SecuredStorage.
 * Handlers read the sender from UIButton.current, so every simulated click sets it first. Every
 * test ends by requiring Engine.Exceptions to be empty.
 */
using System.Linq;
using SmartLocalization;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>The Sage's shop (issue 5): browsing (J23), the store (J24), sunstone packs (J25), pack details (J26), the HUD shortcut (J27).</summary>
public class ShopTests
{
    /// <summary>
    /// Expected texts are resolved through the localization manager, so the assertions follow
    /// whichever language is loaded.
    /// </summary>
    private static string Text(string key) { return LanguageManager.Instance.GetTextValue(key); }
    /// <summary>
    /// Reads the UILabel at a child path under view. If the path does not exist, Transform.Find
    /// returns null and the GetComponent call throws.
    /// </summary>
    private static string Label(Component view, string path) { return view.transform.Find(path).GetComponent<UILabel>().text; }
    /// <summary>
    /// Reads the "Text" label of the first object of type T that Unity finds, so it expects just
    /// one such popup to be open.
    /// </summary>
    private static string PopupText<T>() where T : Component { return Label(Object.FindObjectOfType<T>(), "Text"); }

    /// <summary>Boots into the menu with the tutorial done and the Sage built to its top rank (saved rank 2; at rank 1 its buttons open only once BS_Story07 unlocks the next upgrade), and opens the shop from its building.</summary>
    private static Screen_Sage OpenShop(params string[] closedMissions)
    {
        // The setup callback writes the saved Sage rank before the game boots. The five tutorial
        // missions are always passed as closed, and any extra IDs are appended after them.
        TestGame.BootToMenu(() => SecuredStorage.SetString("Save_SageRank", "{\"Rank\":2}"),
            new[] { Tutorial.Story1, Tutorial.Story2, Tutorial.VisitLightweaverMission, Tutorial.Story3, Tutorial.VisitSageMission }.Concat(closedMissions).ToArray());
        // The shop is reached through its building, and the opened Screen_Sage is returned for the
        // tests to drive.
        return TestGame.Open<Screen_Sage>("Sage");
    }

    /// <summary>
    /// Every pack row is a child of RightSide/Items, and all the helpers below read rows from here.
    /// </summary>
    private static Transform Items(Screen_Sage shop) { return shop.transform.Find("RightSide/Items"); }

    private static string[] Shown(Screen_Sage shop)
    {
        // Lists only the active rows, in hierarchy order, and leaves out VIPGuide, which is not a
        // pack. Assertions therefore check the order as well as the set.
        return Items(shop).Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name != "VIPGuide").Select(t => t.name).ToArray();
    }

    private static void Tab(Screen_Sage shop, string button)
    {
        // The tab name builds both the button path and the handler name. For example, "Sunstone"
        // gives Buttons/SunstoneButton and OnSunstonePacksButtonClicked. GetMethod without binding
        // flags finds public methods only. A name with no such handler makes Invoke throw on the
        // null MethodInfo.
        UIButton.current = shop.transform.Find("Buttons/" + button + "Button").GetComponent<UIButton>();
        shop.GetType().GetMethod("On" + button + "PacksButtonClicked").Invoke(shop, null);
    }

    /// <summary>Clicks a pack's buy button and answers the confirmation.</summary>
    private static void Buy(Screen_Sage shop, string packID, bool confirm = true)
    {
        // OnInvokeClicked tells which pack to buy from the sender, so the row's InvokeButton is
        // set as UIButton.current first.
        UIButton.current = Items(shop).Find(packID + "/InvokeButton").GetComponent<UIButton>();
        shop.OnInvokeClicked();
        // The expected question is formatted with the pack's localized Name, looked up by ID
        // across all five pack lists. First throws if the ID is in none of them.
        Assert.Equal(string.Format(Text("Shop.BuyQuestion"), Text(new[] { Game.ShopData.PermanentPacks, Game.ShopData.SunstonePacks, Game.ShopData.LightPacks, Game.ShopData.SetPacks, Game.ShopData.VIPPacks }.SelectMany(l => l).First(p => p.ID == packID).Name)), PopupText<Popup_Confirm>());
        if (confirm) Object.FindObjectOfType<Popup_Confirm>().OK(); else Object.FindObjectOfType<Popup_Confirm>().Cancel();
    }

    [Fact]
    public void J23_BrowseTheTabsWithTheirPacksAndPrices()
    {
        Screen_Sage shop = OpenShop();
        // Confirms the shop screen is the active one before its rows are read.
        Assert.Equal("Screen_Sage", GUIScreen.ActiveScreenName);
        // No VIP: permanent packs first, priced in sunstones through the store, no count.
        Assert.Equal(new[] { "DoubleLight", "UnlimitedEnergy", "DoubleLightUnlimitedEnergy" }, Shown(shop));
        // Permanent packs are sold for sunstones through the store: the button shows the "$S"
        // amount and the PackCount label stays hidden.
        Assert.Equal("150 $S", Label(Items(shop), "DoubleLight/InvokeButton/InvokeButtonLabel"));
        Assert.Equal(Text("Shop.DoubleLight"), Label(Items(shop), "DoubleLight/PackNameLabel"));
        Assert.False(Items(shop).Find("DoubleLight/PackCount").gameObject.activeSelf);
        // VIPGuide sits as the last child of Items, after all the pack rows.
        Assert.Equal("VIPGuide", Items(shop).GetChild(Items(shop).childCount - 1).name);

        Tab(shop, "Sunstone");
        Assert.Equal(new[] { "Sunstone160", "Sunstone600" }, Shown(shop));
        // Sunstone packs carry a money price on the button and show their amount in PackCount.
        Assert.Equal("$3.99", Label(Items(shop), "Sunstone160/InvokeButton/InvokeButtonLabel"));
        Assert.Equal("160", Label(Items(shop), "Sunstone160/PackCount"));

        Tab(shop, "Light");
        Assert.Equal(new[] { "Light5000", "Light10000" }, Shown(shop));
        // Counts are formatted with a thousands separator, so 5000 shows as "5,000".
        Assert.Equal("5,000", Label(Items(shop), "Light5000/PackCount"));

        Tab(shop, "Set");
        // Set packs are priced through the Shop.SunstonePrice format, here with 30.
        Assert.Equal(string.Format(Text("Shop.SunstonePrice"), 30), Label(Items(shop), "StarterSet/InvokeButton/InvokeButtonLabel"));

        // VIP: the membership, and its details with the sunstone bonus.
        UIButton.current = Items(shop).Find("VIPGuide").GetComponent<UIButton>();
        // Clicking the guide narrows the list to the VIP row alone.
        shop.OnVIPGuideClicked();
        Assert.Equal(new[] { "VIP" }, Shown(shop));
        Assert.Equal("+ 500 $S", Label(shop, "VIPDetails/SunstoneAmount"));
        // With the VIP details open, the right side is hidden, and closing the details brings it
        // back.
        Assert.False(shop.transform.Find("RightSide").gameObject.activeSelf);
        shop.OnVipDetailsClicked();
        Assert.True(shop.transform.Find("RightSide").gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J24_BuyThroughTheStoreCancelledUnpaidThenPaidAndWithSunstones()
    {
        Screen_Sage shop = OpenShop();
        Tab(shop, "Sunstone");
        int sunstones = Game.User.SunStones;
        // MarketPays is not yet set, so the store does not pay: the test expects the cancelled
        // popup and no change in sunstones.
        Buy(shop, "Sunstone160");
        Assert.Equal(Text("Shop.OnPurchaseCancelled"), PopupText<Popup_OK>());
        Assert.Equal(sunstones, Game.User.SunStones);

        // Once the market pays, the same purchase ends in the purchased popup and adds exactly
        // 160.
        SoomlaStore.MarketPays = true;
        Buy(shop, "Sunstone160");
        Assert.Equal(string.Format(Text("Shop.OnPurchased"), Text("Shop.Sunstone.160")), PopupText<Popup_OK>());
        Assert.Equal(sunstones + 160, Game.User.SunStones);

        // A light pack priced in sunstones by the store: the store takes 70, the pack gives its light.
        Tab(shop, "Light");
        int light = Game.User.Light;
        Buy(shop, "Light5000");
        // Worked numbers: the balance went up by 160, then the store took 70, so it ends at the
        // start plus 90.
        Assert.Equal(sunstones + 90, Game.User.SunStones);
        Assert.Equal(light + 5000, Game.User.Light);

        // The VIP membership: perks on, and the shop now lands on the VIP sunstone packs.
        shop.OnVIPPacksButtonClicked();
        // The VIP tab was opened just before, so the VIP row is present to be bought.
        Buy(shop, "VIP");
        Assert.True(Game.User.DoubleLight && Game.User.NoEnergy);
        // The membership is recorded as a balance of 1 on the vip_membership item in the store
        // inventory.
        Assert.Equal(1, StoreInventory.GetItemBalance("vip_membership"));
        Tab(shop, "Sunstone");
        // With the membership owned, the Sunstone tab lists the VIP packs instead of the normal
        // ones, and the VIP tab button is hidden.
        Assert.Equal(new[] { "SunstoneVIP200", "SunstoneVIP700" }, Shown(shop));
        Assert.False(shop.transform.Find("Buttons/VIPButton").gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J25_BuyASetPackWithSunstones()
    {
        Screen_Sage shop = OpenShop();
        // 29 is one below the set's price of 30, which makes the purchase fail.
        Game.User.SetSunStones(29);
        Tab(shop, "Set");
        Buy(shop, "StarterSet");
        // This refusal message is a literal English string, not a localization key.
        Assert.Equal("Not enough sunstones", PopupText<Popup_OK>());
        Assert.Equal(29, Game.User.SunStones);

        Game.User.SetSunStones(40);
        int light = Game.User.Light;
        Buy(shop, "StarterSet");
        Assert.Equal(string.Format(Text("Shop.OnPurchased"), Text("Shop.Set.Starter")), PopupText<Popup_OK>());
        // Worked numbers: 40 minus the price of 30 leaves 10, and the set adds 500 light.
        Assert.Equal(10, Game.User.SunStones);
        Assert.Equal(light + 500, Game.User.Light);
        // Bought set IDs are saved as a JSON array. Once StarterSet is bought its row is hidden,
        // and only MoonSet remains on the tab.
        Assert.Equal("[\"StarterSet\"]", SecuredStorage.GetString("Save_PurchasedPacks"));
        Assert.Equal(new[] { "MoonSet" }, Shown(shop));

        // Kept after a restart: the set's items are in the inventory.
        TestGame.Boot(TestGame.Save, TestGame.Cloud);
        TestGame.RunUntil(() => Game.User != null && Game.User.Inventory.GetItems().Count > 0);
        Assert.Equal(10, Game.User.SunStones);
        Assert.Contains(Game.User.Inventory.GetItems(), i => i.UniqueIdentifier == "Lumina");
        Assert.Contains(Game.User.Inventory.GetItems(), i => i.UniqueIdentifier == "StarCape");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J26_PackDetailsShowTheSetAndBuyIt()
    {
        Screen_Sage shop = OpenShop();
        Tab(shop, "Set");
        // The click is on the row itself, not its buy button; this opens the details screen
        // instead of buying.
        UIButton.current = Items(shop).Find("StarterSet").GetComponent<UIButton>();
        shop.OnShopItemClicked();
        // The details screen is waited for, not assumed to exist right after the click.
        TestGame.RunUntil(() => Object.FindObjectOfType<Screen_ShopPackDetails>() != null);
        Screen_ShopPackDetails details = Object.FindObjectOfType<Screen_ShopPackDetails>();
        Assert.Equal(Text("Shop.Set.Starter"), Label(details, "PackName"));
        Assert.Equal("+ 500 $L", Label(details, "PackLight"));
        // Only the Head and Weapon slots are active for this set, and Head holds the StarCape
        // item.
        Assert.Equal(new[] { "Head", "Weapon" }, details.transform.Find("Items").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Assert.Equal("StarCape", details.transform.Find("Items/Head").GetComponent<GUIItem>().Item.UniqueIdentifier);
        Assert.False(details.transform.Find("Lucia/HeadBgr").gameObject.activeSelf);
        Assert.False(details.transform.Find("NoBrainerLabels/Energy").gameObject.activeSelf);

        // Exactly the price of 30, so a successful purchase leaves 0.
        Game.User.SetSunStones(30);
        UIButton.current = details.transform.Find("BuyButton").GetComponent<UIButton>();
        // Buying from the details screen returns to the shop, and the confirmation is answered
        // there.
        details.OnBuyButtonClicked();
        Assert.Equal("Screen_Sage", GUIScreen.ActiveScreenName);
        Object.FindObjectOfType<Popup_Confirm>().OK();
        Assert.Equal(0, Game.User.SunStones);
        Assert.Contains("StarterSet", ShopData.GetPurchasedPackIDs());
        // The game runs for a further second after the purchase so that anything it triggers has
        // run before exceptions are checked.
        TestGame.Run(1f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J27_TheHudSunstoneButtonOpensTheShop()
    {
        // On the shop screen the HUD's sunstone button is hidden. Going back to the star meadow
        // shows and enables it.
        OpenShop();
        HUD hud = Object.FindObjectOfType<HUD>();
        Assert.False(hud.transform.Find("SunstoneButton").gameObject.activeSelf);
        hud.OnBackButtonClicked();
        TestGame.RunUntil(() => Object.FindObjectOfType<Screen_StarMeadow>() != null);
        // An extra second lets the screen change settle before the button's state is checked.
        TestGame.Run(1f);
        UIButton.current = hud.transform.Find("SunstoneButton").GetComponent<UIButton>();
        Assert.True(UIButton.current.gameObject.activeSelf && UIButton.current.isEnabled);
        hud.OnSunstoneButtonClicked();
        TestGame.RunUntil(() => Object.FindObjectOfType<Screen_Sage>() != null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnEmptyTabFallsBackToTheSunstoneTabEvenWhenThatIsEmptyToo()
    {
        Screen_Sage shop = OpenShop();
        // The sales of every light and sunstone pack are over.
        foreach (ShopData.ShopPack pack in Game.ShopData.LightPacks.Concat(Game.ShopData.SunstonePacks))
            pack.Condition.LockDate = "2000-01-01";
        // Every light and sunstone pack now has a past lock date. The empty Light tab falls back
        // to the Sunstone tab, which is marked selected even though it is empty too.
        Tab(shop, "Light");
        Assert.Empty(Shown(shop));
        // GUISelectable.Selected marks which tab button is the current one.
        Assert.True(shop.transform.Find("Buttons/SunstoneButton").GetComponent<GUISelectable>().Selected);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PurchaseConditionsLocksUnlocksAndOwnedPerksFilterThePacks()
    {
        Screen_Sage shop = OpenShop();
        // Condition: a pack unlocked by a mission shows only once that mission is closed; a past lock date hides one.
        Tab(shop, "Light");
        // Light20000 stays hidden until BS_Story07 is closed.
        Assert.DoesNotContain("Light20000", Shown(shop));
        Game.Missions.SetSavedMissionState("BS_Story07", MissionManager.MissionState.Closed);
        // LightPacks[0] is the first light pack, Light5000 per J23, so after this only Light10000
        // and Light20000 are listed.
        Game.ShopData.LightPacks[0].Condition.LockDate = "2000-01-01";
        // The tab is clicked again so the list is rebuilt against the changed conditions.
        Tab(shop, "Light");
        Assert.Equal(new[] { "Light10000", "Light20000" }, Shown(shop));

        // LockedBy (any balance): owning double light hides its pack; UnlockedBy (all balances) shows VIP packs.
        StoreInventory.GiveItem("double_light", 1);
        // Owning any balance of double_light hides the DoubleLight pack on its own.
        Tab(shop, "Permanent");
        Assert.Equal(new[] { "UnlimitedEnergy", "DoubleLightUnlimitedEnergy" }, Shown(shop));
        // Both perks owned: the combo pack is hidden, and with it the permanent tab.
        Game.User.DoubleLight = Game.User.NoEnergy = true;
        // With both perks owned, the combo pack is hidden too, which leaves the Permanent tab with
        // nothing to show.
        StoreInventory.GiveItem("unlimited_energy", 1);
        Tab(shop, "Permanent");
        // The empty Permanent tab falls back to the Sunstone tab, and its button is hidden.
        Assert.Equal(new[] { "Sunstone160", "Sunstone600" }, Shown(shop));
        Assert.False(shop.transform.Find("Buttons/PermanentButton").gameObject.activeSelf);
        StoreInventory.GiveItem("vip_membership", 1);
        // A vip_membership balance satisfies the VIP packs' unlock, so the VIP sunstone packs
        // replace the normal ones.
        Tab(shop, "Sunstone");
        Assert.Equal(new[] { "SunstoneVIP200", "SunstoneVIP700" }, Shown(shop));

        // Insufficient funds in the store's currency: "can't afford", nothing taken.
        Game.User.SetSunStones(89);
        Tab(shop, "Light");
        // 89 is below Light10000's sunstone price: the test expects the can't-afford popup and the
        // balance left at 89.
        Buy(shop, "Light10000");
        Assert.Equal(Text("Menu.CantAfford"), PopupText<Popup_OK>());
        Assert.Equal(89, Game.User.SunStones);
        Assert.Empty(Engine.Exceptions);
    }
}
