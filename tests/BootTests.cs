/*
 * Boots the game and runs frames until the Flight Scene has finished loading. Then it reads back
 * what the first run stored in SecuredStorage: a non-empty first-run entry, English as the
 * language, and a value holding the quoted key "Rank" for each of six workers.
 */
using UnityEngine;
using Xunit;

/// <summary>J1: the boot, from the StartGame Scene into the first flight or the main menu.</summary>
public class BootTests
{
    [Fact]
    public void FirstRunSavesTheProfileAndFliesTheFirstMission()
    {
        TestGame.Boot();
        // The null check comes first so that the condition can be tested on frames before any
        // loading operation exists.
        TestGame.RunUntil(() => Application.loadedLevelName == "Flight Scene" && Game.Instance.LoadingOperation != null && Game.Instance.LoadingOperation.isDone);

        Assert.NotEqual("", SecuredStorage.GetString("Save_FirstRun"));
        Assert.Equal("English", SecuredStorage.GetString("Settings_Language"));
        foreach (string worker in new[] { "Herbalist", "Lightweaver", "ClanHall", "CrystalVault", "FenreNex", "Sage" })
            Assert.Contains("\"Rank\"", SecuredStorage.GetString("Save_" + worker + "Rank"));
        Assert.Equal("BS_Story01", Game.CurrentMission.name);
        Assert.Empty(Engine.Exceptions);
    }
}
