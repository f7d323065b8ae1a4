/*
 * Drives the main menu through TestGame's boot helpers and asserts on scene objects found by type
 * or by child path. The first test checks the HUD counters against Game.User and the settings
 * round trip. The second walks one building through a refused upgrade, a declined one, a confirmed
 * one, a cancel, and a paid finish, checking light, sunstones, rank and the saved JSON. Both tests
 * end by requiring Engine.Exceptions to be empty, so an exception logged during any frame fails
 * them.
 */
using SmartLocalization;
using UnityEngine;
using Xunit;

/// <summary>The main menu: its start (issue 4), the village buildings (J14) with the generic popups (J66), the HUD (J65).</summary>
public class MenuTests
{
    /// <summary>
    /// Reads the UILabel text at a child path under the view; a wrong path makes Find return null
    /// and the chained call throws, failing the test.
    /// </summary>
    private static string Label(Component view, string path) { return view.transform.Find(path).GetComponent<UILabel>().text; }

    [Fact]
    public void StartWithTheFirstMissionClosedOpensTheMenuOnTheStarMeadow()
    {
        TestGame.BootToMenu("BS_Story01");

        Assert.Equal("MainMenu Scene", Application.loadedLevelName);
        HUD hud = Object.FindObjectOfType<HUD>();
        Assert.NotNull(hud);
        Assert.Equal("Screen_StarMeadow", GUIScreen.ActiveScreenName);
        // Each counter must match Game.User exactly; energy is shown as current/max, so 30 and 50
        // would read "30/50".
        Assert.Equal(Game.User.Light.ToString(), Label(hud, "LightLabel"));
        Assert.Equal(Game.User.SunStones.ToString(), Label(hud, "SunstoneLabel"));
        Assert.Equal(Game.User.Energy + "/" + Game.User.MaxEnergy, Label(hud, "EnergyLabel"));

        // J65: settings from the meadow, back returns to it.
        hud.OnSettingsButtonClicked();
        // A second of frames lets the screen switch finish before the active screen name is read.
        TestGame.Run(1f);
        Assert.Equal("Screen_Settings", GUIScreen.ActiveScreenName);
        Assert.True(hud.transform.Find("BackButton").gameObject.activeSelf);
        // While settings is open only Back is shown; the button name is passed as the assertion
        // message so a failure names it.
        foreach (string button in new[] { "SettingsButton", "EquipButton", "BookButton" })
            Assert.False(hud.transform.Find(button).gameObject.activeSelf, button);
        hud.OnBackButtonClicked();
        // Waits for a meadow screen to exist again rather than for a fixed time.
        TestGame.RunUntil(() => Object.FindObjectOfType<Screen_StarMeadow>() != null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void UpgradeABuildingThroughTheConfirmPopupThenCancelAndFinish()
    {
        TestGame.BootToMenu("BS_Story01", "BS_Story03");
        Screen_StarMeadow meadow = Object.FindObjectOfType<Screen_StarMeadow>();
        GUIWorker clanHall = meadow.transform.Find("ClanHall").GetComponent<GUIWorker>();
        // Plays one building button: selecting the worker opens the meadow's ButtonsGrid,
        // UIButton.current is set as NGUI sets it during a click, the button must be active, and
        // the handler is found by name, so "UpgradeButton" calls OnUpgradeButtonClicked.
        System.Action<string> click = (button) =>
        {
            clanHall.OnWorkerClicked();
            UIButton.current = meadow.transform.Find("ButtonsGrid/" + button).GetComponent<UIButton>();
            Assert.True(UIButton.current.gameObject.activeSelf, button);
            // GetMethod without flags finds public methods only; a missing handler yields null and
            // Invoke throws.
            meadow.GetType().GetMethod("On" + button + "Clicked").Invoke(meadow, null);
        };

        // Short of light: a message, nothing taken.
        Game.User.SetLight(499);
        // The confirmed upgrade below takes 500 light, so 499 is one short and only gets the
        // localized NoLight text in an OK popup.
        click("UpgradeButton");
        Popup_OK ok = Object.FindObjectOfType<Popup_OK>();
        Assert.Equal(LanguageManager.Instance.GetTextValue("Menu.NoLight"), Label(ok, "Text"));
        ok.Close();

        // Declined, then confirmed: 500 light taken and the building saved as building.
        Game.User.SetLight(1000);
        click("UpgradeButton");
        // Declining must leave the light at 1000.
        Object.FindObjectOfType<Popup_Confirm>().Cancel();
        Assert.Equal(1000, Game.User.Light);
        click("UpgradeButton");
        Object.FindObjectOfType<Popup_Confirm>().OK();
        Assert.Equal(500, Game.User.Light);
        // The building's state is saved as JSON text under Save_ClanHallRank and checked by
        // substring.
        Assert.Contains("\"IsBuilding\":true", SecuredStorage.GetString("Save_ClanHallRank"));

        // Cancel gives half the price back.
        click("CancelButton");
        Object.FindObjectOfType<Popup_Confirm>().OK();
        // Cancelling refunds half the 500 price: 500 + 250 = 750, and the building is no longer in
        // progress.
        Assert.Equal(750, Game.User.Light);
        Assert.False(Game.ClanHall.IsBuilding);

        // Finish pays sunstones and raises the rank.
        click("UpgradeButton");
        Object.FindObjectOfType<Popup_Confirm>().OK();
        // Sunstones are set only after the upgrade starts; only a decrease from 100 is asserted,
        // not the price.
        Game.User.SetSunStones(100);
        TestGame.Run(0.5f);
        click("FinishButton");
        Object.FindObjectOfType<Popup_Confirm>().OK();
        Assert.True(Game.User.SunStones < 100);
        // One finished upgrade must leave rank 2, both in memory and in the saved JSON.
        Assert.Equal(2, Game.ClanHall.Rank);
        Assert.Contains("\"Rank\":2", SecuredStorage.GetString("Save_ClanHallRank"));

        // Info shows the building's text.
        clanHall.OnWorkerClicked();
        meadow.OnInfoButtonClicked();
        Assert.Equal(LanguageManager.Instance.GetTextValue("Worker.ClanHall.Info"), Label(Object.FindObjectOfType<Popup_OK>(), "Text"));
        TestGame.Run(0.5f);
        Assert.Empty(Engine.Exceptions);
    }
}
