/*
 * Drives the game through the test host to check the first mission's Flight Scene end to end. Each
 * test boots a fresh flight through FlightKit.Fly, then advances time with TestGame.Run,
 * TestGame.RunUntil or single Engine.Frame calls while setting input axes and touches, and asserts
 * on the actors, managers and GUI that FlightController exposes. Static events such as
 * WaveFinished, MissionSucceed and MissionFailed feed local flags, so a test sees only what
 * happens after it subscribes. The Jobs region checks single features, Flights flies whole
 * missions won and lost, and Rules pins down damage, collision, loot, wave and objective logic
 * with hand-placed actors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using Xunit;
using static FlightKit;

/// <summary>J42-J45, J48, J49, J51, J52, J55-J58: the first mission flown in the Flight Scene, then the rules they rest on.</summary>
public class FlightTests
{
    /// <summary>
    /// Deals exactly the agent's current health in one TakeDamage call, so the kill goes through
    /// the normal damage path; J55 shows that path also scores damage dealt.
    /// </summary>
    static void Hit(Agent agent) { agent.TakeDamage(agent.Health); }

    #region Jobs

    [Fact]
    public void J42_StartUpBuildsTheSceneAndFliesThePlayerIn()
    {
        // With flyIn false, Fly returns as soon as a Pilot exists while the fly-in still holds the
        // body, so the assertions below can watch the entry.
        Player p = Fly(flyIn: false);
        Assert.True(p.BodyControllStollen);
        foreach (string c in new[] { "Paths", "Actors", "Bullets", "Drops" }) Assert.NotNull(GameObject.Find(c));
        Assert.Equal(5f, FlightController.App.ScreenHeight3D);
        Assert.True(FlightController.InputManager.Active);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<BackgroundInfiniteMover>());
        // The hood is active exactly when a cape is equipped, whichever save the boot made.
        Assert.Equal(Game.User.Equip.Cape != null, p.transform.Find("Hood").gameObject.activeSelf);
        float x = p.Transform.position.x;
        // The fly-in must move the player rightward and hand back control within 3 s, ending
        // within 1.2 units of the start marker in x.
        TestGame.RunUntil(() => !p.BodyControllStollen, 3f);
        Assert.True(p.Transform.position.x > x && Mathf.Abs(p.Transform.position.x - Markers.PlayerStartPos.x) < 1.2f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J43_VerticalClimbsAndReleaseSinks()
    {
        Player p = Fly();
        float y = p.Transform.position.y;
        // Half a second of climbing must lift the player over half a unit, and the same time
        // released must sink it at least 0.2, so with no input the player falls rather than
        // hovers.
        Engine.SetAxis("Vertical", 1); TestGame.Run(0.5f);
        Assert.True(p.Transform.position.y > y + 0.5f);
        y = p.Transform.position.y;
        Engine.SetAxis("Vertical", 0); TestGame.Run(0.5f);
        Assert.True(p.Transform.position.y < y - 0.2f);
        // Four seconds at full climb ends pinned at the upper clamp, so the range checks the clamp
        // and not the climb speed.
        Engine.SetAxis("Vertical", 1); TestGame.Run(4f);
        Assert.InRange(p.Transform.position.y, 4f, 4.5f + 0.21f); // clamped to the inner screen, plus the glide wobble
        Engine.SetAxis("Vertical", 0);
    }

    [Fact]
    public void J44_FireSpendsLightChargeEveryReload()
    {
        Player p = Fly();
        Engine.SetAxis("Fire", 1); TestGame.Run(0.05f); // the player reads the input a frame later
        Assert.Equal(9f, p.LightCharge);
        Assert.Single(Live<Bullet3D>());
        // Held for another 0.9 s, the weapon refires on each reload, giving 4 or 5 live bullets in
        // total depending on where the last reload falls against the frame steps.
        TestGame.Run(0.9f);
        Assert.InRange(Live<Bullet3D>().Count, 4, 5);
        Engine.SetAxis("Fire", 0); TestGame.Run(0.1f);
        float charge = p.LightCharge;
        TestGame.Run(0.5f);
        Assert.True(p.LightCharge > charge); // regenerates one every LightChargeRegeneration seconds
        // With charge forced negative, a press must add no bullet; earlier bullets may go inactive
        // meanwhile and drop out of Live, hence <= rather than ==.
        p.LightCharge = -10;
        int before = Live<Bullet3D>().Count;
        Engine.SetAxis("Fire", 1); TestGame.Run(0.05f); Engine.SetAxis("Fire", 0);
        Assert.True(Live<Bullet3D>().Count <= before);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J44_ATouchAtTheRightEdgeFiresOnItsFirstFrameAndHoldsAsTheFireButtonStarts()
    {
        Player p = Fly();
        InputManager input = FlightController.InputManager;
        var flags = new List<(bool, bool)>();
        // One touch at x 1200 is fed for three frames, first Began and then the same held phase
        // twice, recording PlayerFireDown and PlayerFirePressed after each frame.
        foreach (TouchPhase phase in new[] { TouchPhase.Began, (TouchPhase)2, (TouchPhase)2 }) // then held still
        {
            Engine.SetTouches(new Touch { position = new Vector2(1200, 300), phase = phase });
            Engine.Frame(Host.Program.FRAME);
            flags.Add((input.PlayerFireDown, input.PlayerFirePressed));
        }
        // Down is true only on the touch's first frame, while Pressed stays true as long as the
        // touch is held.
        Assert.Equal(new[] { (true, true), (false, true), (false, true) }, flags);
        Assert.Equal(9f, p.LightCharge); // one shot, not one a frame
        // Ending the touch and then clearing all touches must stop the weapon.
        Engine.SetTouches(new Touch { position = new Vector2(1200, 300), phase = TouchPhase.Ended });
        Engine.Frame(Host.Program.FRAME);
        Engine.SetTouches(); TestGame.Run(0.05f);
        Assert.False(p.Weapon.IsFiring());

        // The fire button handler starts firing within the same call, with no frame in between.
        GuiGamePlayController.Instance.OnFireButtonPressed();
        Assert.True(p.Weapon.IsFiring());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J45_BulletsHitHostilesAndReturnToTheirPool()
    {
        Player p = Fly();
        Enemy e = Spawn<Enemy>("Enemies/DarkMoth", p.Transform.position + new Vector3(4, 0, 0));
        // The shot starts one unit left of the moth, so the light bullet reaches it well within
        // the one second RunUntil allows.
        Bullet3D light = (Bullet3D)Shoot("LightBullet", Actor.ActorClan.Friendly, e.Transform.position - new Vector3(1, 0, 0));
        TestGame.RunUntil(() => e.Health < 30, 1f);
        // Waiting for the first drop below 30 and then finding exactly 20 fits one hit of Shoot's
        // default 10 damage, with crit 0 ruling out the 1.5x case.
        Assert.Equal(20f, e.Health);
        // On impact the bullet shows its Explosion child; within 0.3 s it goes inactive with the
        // child hidden again, which is its return to the pool.
        Assert.True(light.transform.Find("Explosion").gameObject.activeSelf);
        TestGame.Run(0.3f);
        Assert.True(light.IsInactive);
        Assert.False(light.transform.Find("Explosion").gameObject.activeSelf);

        float hp = p.Health;
        // A hostile dark bullet one unit to the player's right, with damage 7, must take exactly 7
        // health and be spent.
        Bullet dark = Shoot("DarkBullet", Actor.ActorClan.Hostile, p.Transform.position + new Vector3(1, 0, 0), 7f);
        TestGame.RunUntil(() => p.Health < hp, 1f);
        Assert.Equal(hp - 7f, p.Health);
        Assert.True(dark.IsInactive);
    }

    [Fact]
    public void J48_WavesSpawnOnTimeAndFinish()
    {
        Fly(flyIn: false);
        bool finished = false;
        WaveController.WaveFinished += () => finished = true;
        // The first wave's single DarkFirefly must appear between 2 and 2.2 s after the level
        // loaded, carrying wave index 0.
        TestGame.RunUntil(() => FlightController.ActorManager.EnemyCount == 1, 3f);
        Assert.InRange(Time.timeSinceLevelLoad, 2f, 2.2f);
        Enemy first = Live<Enemy>().Single();
        Assert.Equal(0, first.WaveIndex);
        Assert.StartsWith("DarkFirefly", first.name);
        // The next wave brings two DarkMoths with wave index 1 within five more seconds.
        TestGame.RunUntil(() => Live<Enemy>().Count(e => e.name.StartsWith("DarkMoth")) == 2, 5f);
        Assert.Equal(1, Live<Enemy>().First(e => e.name.StartsWith("DarkMoth")).WaveIndex);
        // When WaveFinished fires, level time has passed the wave's _TotalTime and no enemy is
        // left.
        TestGame.RunUntil(() => finished, 20f);
        Assert.True(Time.timeSinceLevelLoad > Game.CurrentMission.Wave._TotalTime);
        Assert.Equal(0, FlightController.ActorManager.EnemyCount);
    }

    [Fact]
    public void J49_EnemiesDriftAlongTheirPathAndLeave()
    {
        Fly();
        // A firefly placed at x 8, y 1 drifts left at 3 units a second while its path wobbles it
        // in y.
        Enemy e = Spawn<Enemy>("Enemies/DarkFirefly", new Vector3(8, 1, 0));
        var ys = new List<float>();
        float t0 = Time.time;
        // Seventy frames of Host.Program.FRAME each; x must match 8 − 3 × elapsed within 0.1, and
        // y must have swung above 1.4 and below 0.8 around its start of 1.
        for (int i = 0; i < 70; i++) { Engine.Frame(Host.Program.FRAME); ys.Add(e.Transform.position.y); }
        Assert.InRange(e.Transform.position.x, 8 - 3 * (Time.time - t0) - 0.1f, 8 - 3 * (Time.time - t0) + 0.1f);
        Assert.True(ys.Max() > 1.4f && ys.Min() < 0.8f);
        // When the firefly goes inactive, it must already be past the left edge at -ScreenWidth3D.
        TestGame.RunUntil(() => e.IsInactive, 10f);
        Assert.True(e.Transform.position.x < -FlightController.App.ScreenWidth3D);
    }

    [Fact]
    public void J51_KillsDropGuaranteedAndWaveLoot()
    {
        Fly();
        var killed = new List<Enemy>();
        // These enemies come from the mission's own waves, not from Spawn, so their loot lists are
        // intact; each index-0 enemy is killed as soon as it is seen, until three have died.
        while (killed.Count < 3)
        {
            TestGame.RunUntil(() => Live<Enemy>().Any(e => e.WaveIndex == 0), 5f);
            Enemy e = Live<Enemy>().First(x => x.WaveIndex == 0);
            Hit(e); killed.Add(e);
        }
        List<Drop> drops = Live<Drop>();
        Assert.Contains(drops, d => d is DropLight);  // the guarantee reaches 100% by the second kill
        Assert.Contains(drops, d => d is DropHealth); // the wave's loot at its last kill
        // Every drop is parented under DropContainer, and ActorManager's count matches the live
        // drops.
        Assert.All(drops, d => Assert.Equal(FlightController.DropContainer, d.Transform.parent));
        Assert.Equal(drops.Count, FlightController.ActorManager.DropCount);
    }

    [Fact]
    public void J52_PickupsHealChargeAndCount()
    {
        Player p = Fly();
        // After 30 damage, a health drop placed on the player must heal exactly 20, add 5 score
        // and go inactive within 0.1 s.
        p.TakeDamage(30);
        float hp = p.Health;
        int score = FlightController.ScoreManager.GetTotalScore();
        Drop health = Place("DropHealth", p.Transform.position);
        TestGame.Run(0.1f);
        Assert.True(health.IsInactive);
        Assert.Equal(hp + 20, p.Health);
        Assert.Equal(score + 5, FlightController.ScoreManager.GetTotalScore());

        Place("DropLight", p.Transform.position); TestGame.Run(0.1f);
        Assert.Equal(5, FlightController.PickupManager.PickedUpLight);

        p.LightCharge = -10;
        // Starting at -10 and ending between 5 and 6 puts the pickup's gain at 15 to 16 charge
        // across the 0.1 s step.
        Place("DropLightcharge", p.Transform.position); TestGame.Run(0.1f);
        Assert.InRange(p.LightCharge, 5f, 6f);
        // All three drops were consumed, so none are left counted.
        Assert.Equal(0, FlightController.ActorManager.DropCount);
    }

    [Fact]
    public void J55_KillsAndDamageScore_CombosMultiplyKillsWithinOneAndAHalfSeconds()
    {
        Fly();
        var texts = new List<string>();
        ScoreManager s = FlightController.ScoreManager;
        s.OnEventHappend += texts.Add;
        // Seven fireflies, stacked in y from -3 to 3, are killed with no frame run between kills,
        // so all fall inside one combo window.
        for (int i = 0; i < 7; i++) Hit(Spawn<Enemy>("Enemies/DarkFirefly", new Vector3(6, -3 + i, 0)));
        // Worked: the kill multipliers run 1, 2, 3, 5, 5, 5, 7, summing to 28, and 28 × 10 gives
        // 280 firefly score; adding 14 damage-dealt points, 2 per kill, gives the 294 total.
        Assert.Equal(10 * (1 + 2 + 3 + 5 + 5 + 5 + 7), s.GetScoreForAction(ScoreManager.ActionType.DarkFireflyDefeat));
        Assert.Equal(7 * 2, s.GetScoreForAction(ScoreManager.ActionType.DamageDealt));
        Assert.Equal(294, s.GetTotalScore());
        Assert.Equal(29, s.GetLightReward());
        Assert.Equal(7, s.GetKilledCount());
        // One announcement for each step up in the multiplier, to 2, 3, 5 and 7, read through
        // LanguageManager so the check holds in any language.
        Assert.Equal(new[] { "DoubleHit", "TripleHit", "FeelTheLight", "Divine" }.Select(k => LanguageManager.Instance.GetTextValue("ScoreManager." + k)), texts);
        // After 1.6 s, past the 1.5 s window, the next kill scores at multiplier 1: 280 + 10 =
        // 290.
        TestGame.Run(1.6f);
        Hit(Spawn<Enemy>("Enemies/DarkFirefly", new Vector3(6, 0, 0)));
        Assert.Equal(290, s.GetScoreForAction(ScoreManager.ActionType.DarkFireflyDefeat));
    }

    [Fact]
    public void J56_ObjectivesComeFromTheMissionAndResolveAtTheEnd()
    {
        Fly(flyIn: false);
        ObjectiveManager om = FlightController.ObjectiveManager;
        // Assert.Same proves the manager holds the mission's own objective instances, not copies.
        Assert.Same(Game.CurrentMission.PrimaryObjective.Objective, om.PrimaryObjective);
        Assert.Same(Game.CurrentMission.SecondaryObjective1.Objective, om.SecondaryObjective1);
        Assert.Equal(MissionObjective.ObjectiveState.InProgess, om.PrimaryObjective.Evaluate());
        int succeed = 0, secondaryFailed = 0;
        ObjectiveManager.MissionSucceed += () => succeed++;
        om.SecondaryObjectiveFailed += () => secondaryFailed++;
        // With no input at all, the mission must succeed within 25 s.
        TestGame.RunUntil(() => succeed > 0, 25f);
        Assert.Equal(1, secondaryFailed); // no enemy killed; no damage taken, so DontTakeDamage succeeds
        Assert.Equal(MissionObjective.ObjectiveState.Succeed, om.SecondaryObjective2.Evaluate());
        // After success, the player flies out rightward by more than one unit in a second.
        float x = Pilot.Transform.position.x;
        TestGame.Run(1f);
        Assert.True(Pilot.Transform.position.x > x + 1f); // flies out
    }

    [Fact]
    public void J57_QuitShowsTheScoreAtOnceAndCloseReturnsToTheMenu()
    {
        Fly();
        GuiGamePlayController gui = GuiGamePlayController.Instance;
        // Cancel opens the pause screen, and OnBackButtonPressed closes it again.
        Engine.SetAxis("Cancel", 1); TestGame.Run(0.05f); Engine.SetAxis("Cancel", 0);
        Assert.True(Gui<UIWidget>("Screen_Pause").gameObject.activeSelf);
        gui.OnBackButtonPressed();
        Assert.False(Gui<UIWidget>("Screen_Pause").gameObject.activeSelf);

        bool failed = false;
        ObjectiveManager.MissionFailed += () => failed = true;
        // Quitting through ReturnToMainMenu counts as a mission failure, hides the HUD and shows
        // the score screen within one short step.
        gui.ReturnToMainMenu();
        TestGame.Run(0.05f);
        Assert.True(failed);
        Assert.False(Gui<UIPanel>("HUD").gameObject.activeSelf);
        Assert.True(Gui<UIWidget>("Screen_Score").gameObject.activeSelf);
        // Closing the score screen leaves a result with something to claim and no death recorded,
        // then the main menu loads.
        gui.CloseScoreScreen();
        Assert.True(Game.MissionResult.HasSomethingToClaim);
        Assert.False(Game.MissionResult.PlayerDead);
        TestGame.RunUntil(() => Application.loadedLevelName == "MainMenu Scene", 5f);
    }

    [Fact]
    public void J58_HudShowsTimerScoreHealthChargeAndObjective()
    {
        Player p = Fly();
        // The timer reads 0:08 at the start and 0:06 two seconds later, so it counts down.
        Assert.Equal("0:08", Gui<UILabel>("HUD/Timer").text);
        // Damage, a charge change and a kill give each HUD element a changed value to show.
        p.TakeDamage(15);
        p.LightCharge = -5;
        Hit(Spawn<Enemy>("Enemies/DarkFirefly", new Vector3(5, 0, 0)));
        TestGame.Run(2f);
        Assert.Equal("0:06", Gui<UILabel>("HUD/Timer").text);
        Assert.Equal(FlightController.ScoreManager.GetTotalScore().ToString(), Gui<UILabel>("HUD/Score").text);
        Assert.Equal(p.Health + "/" + p.m_InnerData.StartHitPoints, Gui<UILabel>("HUD/HealthBar/Label").text);
        // Both bars fill by ratio, health over StartHitPoints and charge over MAX_LIGHTCHARGE,
        // checked to 2 and 1 decimal places.
        Assert.Equal(p.Health / p.m_InnerData.StartHitPoints, Gui<UI2DSprite>("HUD/HealthBar").fillAmount, 2);
        Assert.Equal(p.LightCharge / Player.MAX_LIGHTCHARGE, Gui<UI2DSprite>("HUD/LightChargeBar").fillAmount, 1);
        Assert.Equal(LanguageManager.Instance.GetTextValue("MissionObjective.Survive"), Gui<UILabel>("HUD/PrimaryObjective").text);
        Assert.False(Gui<UIButton>("HUD/Elixir1/Button").gameObject.activeInHierarchy); // no elixir selected
        // Raising the score event directly must show its text in the announcer within a frame and
        // clear it to empty within 1.5 s.
        FlightController.ScoreManager.OnEventHappend("Hello");
        TestGame.Run(0.05f);
        Assert.Equal("Hello", Gui<UILabel>("HUD/EventAnnouncer").text);
        TestGame.Run(1.5f);
        Assert.Equal("", Gui<UILabel>("HUD/EventAnnouncer").text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J58_TheHudWakesWithNoMissionChosen()
    {
        // prepare runs while the Loading Scene shows, so the mission is already null when the
        // Flight Scene builds; the HUD must then start without throwing.
        Fly(() => Game.CurrentMission = null);
        TestGame.Run(0.5f);
        Assert.Empty(Engine.Exceptions);
    }

    #endregion

    #region Flights

    [Fact]
    public void FlightWon_EnemiesShotDropPickedObjectivesMet()
    {
        Player p = Fly();
        bool succeed = false;
        ObjectiveManager.MissionSucceed += () => succeed = true;
        int picked = 0;
        Drop.OnPickuUp += d => picked++;
        // A per-frame autopilot: it steers toward a nearby drop until one is picked up, otherwise
        // toward the nearest enemy ahead, climbing when the target is above and sinking otherwise;
        // it fires while any enemy ahead is within 0.6 in y. The predicate returns succeed, so the
        // loop ends on mission success.
        TestGame.RunUntil(() =>
        {
            float x = p.Transform.position.x, y = p.Transform.position.y;
            List<Enemy> ahead = Live<Enemy>().Where(e => e.Transform.position.x > x + 1).OrderBy(e => e.Transform.position.x).ToList();
            // A drop qualifies only before the first pickup, and only within 4 units ahead and 2
            // units in y; the Actor cast lets ?? fall back from a Drop to an Enemy.
            Actor target = Live<Drop>().FirstOrDefault(d => picked == 0 && d.Transform.position.x > x && d.Transform.position.x < x + 4 && Mathf.Abs(d.Transform.position.y - y) < 2) ?? (Actor)ahead.FirstOrDefault();
            Engine.SetAxis("Vertical", target != null && target.Transform.position.y > y ? 1 : 0);
            Engine.SetAxis("Fire", ahead.Any(e => Mathf.Abs(e.Transform.position.y - y) < 0.6f) ? 1 : 0);
            return succeed;
        }, 30f);
        Engine.SetAxis("Fire", 0); Engine.SetAxis("Vertical", 0);
        Assert.Equal(5, FlightController.ScoreManager.GetKilledCount());
        Assert.True(picked > 0);
        Assert.Equal(MissionObjective.ObjectiveState.Succeed, FlightController.ObjectiveManager.SecondaryObjective1.Evaluate());
        TestGame.RunUntil(() => Gui<UIWidget>("Screen_Score").gameObject.activeSelf, 2f);
        GuiGamePlayController.Instance.CloseScoreScreen();
        // The MissionResult written on close must match the managers' kill count, score light and
        // collected light.
        MissionResult r = Game.MissionResult;
        Assert.Equal(5, r.EnemiesKilled);
        Assert.Equal(FlightController.ScoreManager.GetLightReward(), r.LightForScore);
        Assert.Equal(FlightController.PickupManager.PickedUpLight, r.CollectedLight);
        Assert.False(r.PlayerDead);
        Assert.NotNull(r.PickedItems);
        TestGame.RunUntil(() => Application.loadedLevelName == "MainMenu Scene", 5f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FlightLost_PlayerDiesAndTheFirstMissionReloads()
    {
        Player p = Fly();
        bool failed = false;
        ObjectiveManager.MissionFailed += () => failed = true;
        // Killing the player must fail the mission within one short step, clear
        // ActorManager.Player and fail the primary objective.
        Hit(p);
        TestGame.Run(0.05f);
        Assert.True(p.IsDead);
        Assert.True(failed);
        Assert.True(FlightController.ObjectiveManager.PlayerDead);
        Assert.Null(FlightController.ActorManager.Player);
        Assert.Equal(MissionObjective.ObjectiveState.Failed, FlightController.ObjectiveManager.PrimaryObjective.Evaluate());
        TestGame.RunUntil(() => Application.loadedLevelName == "Loading Scene", 2f); // first run: flown again, no score
        TestGame.RunUntil(() => Application.loadedLevelName == "Flight Scene" && Pilot != null, 5f);
        Assert.Empty(Engine.Exceptions);
    }

    #endregion

    #region Rules

    [Fact]
    public void Damage_WeaponOwnerAndItemsAddUp_CritsMultiplyByOneAndAHalf()
    {
        Player p = Fly();
        BonusValues stats = Game.User.GetUserStats();
        // Expected damage: base 10 plus the weapon setting and the flat All and Normal stats, then
        // raised by their percentage sum. For example, 10 + 2 + 1 = 13 at 10% gives 14.3.
        float damage = 10 + p.m_WeaponSettings.Damage + stats.Damage.All + stats.Damage.Normal;
        damage += damage * (stats.DamagePercent.All + stats.DamagePercent.Normal) * 0.01f;
        Enemy e = Spawn<Enemy>("Enemies/DarkMoth", p.Transform.position + new Vector3(2.5f, 0, 0));
        // At 1000 health one shot can't kill the moth, so the health lost is the hit's full
        // damage.
        e.m_InnerData.StartHitPoints = 1000;
        e.Health = 1000;
        Engine.SetAxis("Fire", 1); TestGame.Run(0.05f); Engine.SetAxis("Fire", 0);
        TestGame.RunUntil(() => e.Health < 1000, 1f);
        // The player's crit chance is whatever the save gives, so both the plain hit and the 1.5x
        // crit are accepted.
        Assert.Contains(1000 - e.Health, new[] { damage, damage * 1.5f });

        float hp = e.Health;
        // Crit 100 forces a crit: 10 × 1.5 = 15.
        Shoot("LightBullet", Actor.ActorClan.Friendly, e.Transform.position - new Vector3(1, 0, 0), 10f, 100f);
        TestGame.RunUntil(() => e.Health < hp, 1f);
        Assert.Equal(15f, hp - e.Health); // a sure crit
    }

    [Fact]
    public void Collisions_OnlyHostileSidesCount()
    {
        Player p = Fly();
        Enemy e = Spawn<Enemy>("Enemies/DarkMoth", p.Transform.position + new Vector3(3, 0, 0));
        float hp = p.Health, ehp = e.Health;
        // Each bullet starts on an actor of its own side, so it overlaps a non-hostile actor
        // first.
        Bullet own = Shoot("DarkBullet", Actor.ActorClan.Friendly, p.Transform.position);  // friendly through the player
        Bullet theirs = Shoot("DarkBullet", Actor.ActorClan.Hostile, e.Transform.position); // hostile through the enemy
        Drop drop = Place("DropLight", e.Transform.position + new Vector3(-0.3f, 0, 0));    // drops ignore all but the player
        TestGame.Run(0.1f);
        Assert.Equal(hp, p.Health);
        Assert.Equal(ehp, e.Health);
        Assert.False(own.IsInactive || theirs.IsInactive || drop.IsInactive);
        // The friendly bullet is spent only once it meets the hostile moth.
        TestGame.RunUntil(() => e.Health < ehp, 1f); // the friendly one reaches the enemy
        Assert.True(own.IsInactive);
        Assert.False(e.IsHostile(drop) || p.IsHostile(drop));
    }

    [Fact]
    public void Loot_ChancesRollEachEntryAndTheGuaranteeGrowsPerKill()
    {
        Fly();
        LootController loot = FlightController.LootController;
        // With the guarantee at 0, the first kill drops only from the rolled entries: chance 0
        // never drops the health item, and chance 100 always drops the light charge.
        loot.SetGuaranteePercentage(0);
        Enemy e = Spawn<Enemy>("Enemies/DarkFirefly", new Vector3(4, 0, 0));
        e.m_InnerData.DropInfo.Add(new DropData { Chance = 0, LootItems = new List<Drop> { Resources.Load<Drop>("Prefabs/Drops/DropHealth") } });
        e.m_InnerData.DropInfo.Add(new DropData { Chance = 100, LootItems = new List<Drop> { Resources.Load<Drop>("Prefabs/Drops/DropLightcharge") } });
        e.m_InnerData.GuaranteeDrops.Add(Resources.Load<Drop>("Prefabs/Drops/DropLight"));
        Hit(e);
        Assert.Equal(new[] { "DropLightcharge" }, Live<Drop>().Select(d => d.name.Replace("(Clone)", "")));

        loot.SetGuaranteePercentage(50); // 50 now, 100 at the next kill: the guarantee drops then
        Enemy g = Spawn<Enemy>("Enemies/DarkFirefly", new Vector3(4, 2, 0));
        g.m_InnerData.GuaranteeDrops.Add(Resources.Load<Drop>("Prefabs/Drops/DropLight"));
        Hit(g);
        // Exactly one DropLight: the guarantee reached 100 on this kill, and the first kill left
        // none.
        Assert.Single(Live<Drop>(), d => d is DropLight);
    }

    [Fact]
    public void Loot_AWaveWithoutItsOwnLootDropsTheDefaultLootAtItsLastKill()
    {
        // The default loot is added while loading, so it is in place before any wave starts.
        Fly(() => Game.CurrentMission.Wave.DefaultWaveLoot.Add(new DropData { Chance = 100, LootItems = new List<Drop> { Resources.Load<Drop>("Prefabs/Drops/DropFireFly") } }));
        for (int i = 0; i < 2; i++) // the first mission's two moths have no wave loot of their own
        {
            TestGame.RunUntil(() => Live<Enemy>().Any(e => e.WaveIndex == 1), 10f);
            // Each moth is hit as soon as one with index 1 is alive; the second kill is the wave's
            // last, which must drop the default loot exactly once.
            Hit(Live<Enemy>().First(e => e.WaveIndex == 1));
        }
        Assert.Single(Live<Drop>(), d => d is DropFireFly);
    }

    [Fact]
    public void Waves_AMissionWithoutAWaveConfigFliesWithNoWaves()
    {
        // Both the mission's wave and the WaveController prefab's own _WaveConfig are cleared, so
        // the controller is left with no config at all.
        Fly(() => { Game.CurrentMission.Wave = null; Resources.Load<GameObject>("Scenes/Flight Scene/WaveController").GetComponent<WaveController>()._WaveConfig = null; });
        TestGame.Run(3f);
        Assert.Equal(0, FlightController.ActorManager.EnemyCount);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void Objectives_EachTypeResolvesAsItsRuleSays()
    {
        Player p = Fly();
        Enemy moth = Spawn<Enemy>("Enemies/DarkMoth", new Vector3(6, 0, 0)), fly = Spawn<Enemy>("Enemies/DarkFirefly", new Vector3(6, 2, 0));
        Drop light = Place("DropLight", new Vector3(6, -3, 0));
        var S = MissionObjective.ObjectiveState.Succeed; var F = MissionObjective.ObjectiveState.Failed; var I = MissionObjective.ObjectiveState.InProgess;
        // New creates the objective, lets set fill its fields, then calls Reset, the same call
        // used below before each reuse.
        T New<T>(Action<T> set = null) where T : MissionObjective { var o = ScriptableObject.CreateInstance<T>(); set?.Invoke(o); o.Reset(); return o; }
        // Finish marks the mission over before evaluating; as collect shows, a count that is
        // already met still reads InProgess until then.
        MissionObjective.ObjectiveState Finish(MissionObjective o) { o.MissionFinished = true; return o.Evaluate(); }

        Assert.Equal(S, New<MissionObjective_Allways>().Evaluate());
        Assert.Equal(F, New<MissionObjective_Never>().Evaluate());

        var collect = New<MissionObjective_Collect>(o => { o.Count = 2; o.Drop = Resources.Load<Drop>("Prefabs/Drops/DropLight"); });
        collect.DropCollected(light); collect.DropCollected(light);
        Assert.Equal(I, collect.Evaluate());
        Assert.Equal(S, Finish(collect));
        var few = New<MissionObjective_Collect>(o => { o.Count = 2; o.Drop = Resources.Load<Drop>("Prefabs/Drops/DropLight"); });
        few.DropCollected(light);
        Assert.Equal(F, Finish(few));

        var noDamage = New<MissionObjective_DontTakeDamage>();
        // Damage to an enemy leaves DontTakeDamage intact; only damage to the player fails it.
        noDamage.ActorDamaged(moth, 5);
        Assert.Equal(S, Finish(noDamage));
        noDamage.Reset(); noDamage.ActorDamaged(p, 5);
        Assert.Equal(F, Finish(noDamage));

        var any = New<MissionObjective_KillAnyEnemies>(o => o.Count = 2);
        // The player's death doesn't count toward the two kills, so moth plus player fails while
        // moth plus firefly succeeds.
        any.ActorKilled(moth); any.ActorKilled(p);
        Assert.Equal(F, Finish(any));
        any.Reset(); any.ActorKilled(moth); any.ActorKilled(fly);
        Assert.Equal(S, Finish(any));

        // Only kills of the DarkMoth prefab count, so a firefly kill leaves it at 0 of 1.
        var kill = New<MissionObjective_KillSpecific>(o => { o.Count = 1; o.ActorPrefab = Resources.Load<Enemy>("Prefabs/Enemies/DarkMoth"); });
        kill.ActorKilled(fly);
        Assert.Equal(F, Finish(kill));
        kill.Reset(); kill.ActorKilled(moth);
        Assert.Equal(S, Finish(kill));

        var protect = New<MissionObjective_ProtectSpecific>(o => { o.Count = 1; o.ActorPrefab = Resources.Load<Enemy>("Prefabs/Enemies/DarkMoth"); });
        protect.ActorKilled(fly);
        Assert.Equal(S, Finish(protect));
        protect.Reset(); protect.ActorKilled(moth);
        Assert.Equal(F, Finish(protect));
        // With MissionQuit set, protection fails without MissionFinished and without any kill.
        protect.Reset(); protect.MissionQuit = true;
        Assert.Equal(F, protect.Evaluate());

        var survive = New<MissionObjective_Survive>();
        Assert.Equal(S, Finish(survive));
        survive.Reset(); survive.ActorKilled(p);
        Assert.Equal(F, Finish(survive));
        var timed = New<MissionObjective_SurviveForTimePeriod>(o => o.TimePeriod = 2);
        Assert.Equal(I, timed.Evaluate());
        // Worked: 61 frames at 1/30 s is about 2.03 s, just past TimePeriod 2.
        for (int frame = 0; frame < 61; frame++) timed.Update(); // 1/30 s a frame
        Assert.Equal(S, timed.Evaluate());
        timed.Reset(); timed.ActorKilled(p);
        Assert.Equal(F, Finish(timed));

        // ForceSucceed gives Succeed without MissionFinished being set.
        survive.Reset(); survive.ForceSucceed = true;
        Assert.Equal(S, survive.Evaluate());
    }

    #endregion
}
