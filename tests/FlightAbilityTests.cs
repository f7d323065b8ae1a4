/*
 * Each test starts a flight with the statically imported FlightKit helpers and spawns enemies,
 * bullets or pickups. It then advances the game clock with TestGame.Run or RunUntil and asserts on
 * health, mana, weapon speed, HUD widgets and the lists of live objects. Fly takes an optional
 * callback, which these tests use to unlock spells, pick a mission or stock elixirs. Hits listens
 * on the static Actor.OnTakeDamage event, so later assertions can compare exact damage amounts.
 * Most tests end by requiring that Engine.Exceptions is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using Xunit;
using static FlightKit;

/// <summary>J45 (the other bullet kinds), J46, J47, J50, J53, J54, J59-J61 and the flight spell bar, then the rules they rest on.</summary>
public class FlightAbilityTests
{
    /// <summary>
    /// Sets the found parts to the required count, which these tests use as unlocking the spell; it
    /// is called inside Fly's callback, and J46 then finds the unlocked spells in the player's
    /// slots.
    /// </summary>
    static void Unlock(E_FireFlyClan clan, string spell) { SpellData.Spell s = Game.Spells.GetSpell(clan, spell); s.PartsFound = s.PartsRequired; }

    /// <summary>The damage the actor takes from now on, hit by hit (health regeneration would blur a health difference).</summary>
    static List<float> Hits(Actor actor)
    {
        var hits = new List<float>();
        // The handler stays on the static event after the test returns. The reference check keeps
        // other actors' damage out of the list, which keeps filling as frames run.
        Actor.OnTakeDamage += (a, damage) => { if (a == actor) hits.Add(damage); };
        return hits;
    }


    /// <summary>
    /// Shortcut to the gameplay HUD controller; calling its handlers stands in for pressing the
    /// on-screen buttons.
    /// </summary>
    static GuiGamePlayController Buttons { get { return GuiGamePlayController.Instance; } }

    /// <summary>Without input the player sinks to the bottom of the gameplay screen and glides there.</summary>
    static Player Settle(Player p) { TestGame.Run(2.5f); return p; }

    /// <summary>
    /// An offset from the pilot's position at the moment of the call, with z set to 0. With the
    /// pilot at (1, -3, 0), Ahead(4, 2) gives (5, -1, 0); objects placed this way do not follow the
    /// pilot afterwards.
    /// </summary>
    static Vector3 Ahead(float x, float y = 0) { return Pilot.Transform.position + new Vector3(x, y, 0); }

    #region Jobs

    [Fact]
    public void J45_BounceChainSplitAndExplosiveBulletsHitSeveral()
    {
        Fly();
        foreach (string kind in new[] { "BounceBullet", "ChainBullet" })
        {
            // Three moths at 4, 6 and 8 units ahead of the pilot, in one line along x, so one
            // bullet can pass from each to the next.
            Enemy[] row = Enumerable.Range(0, 3).Select(i => Spawn<Enemy>("Enemies/DarkMoth", Ahead(4 + 2 * i), true)).ToArray();
            // Fired from 1.2 units behind the first moth so that it reaches the row within the
            // wait below.
            Shoot(kind, Actor.ActorClan.Friendly, row[0].Transform.position - new Vector3(1.2f, 0, 0));
            // Unharmed moths have 30 health (see J45_AimedSlowingAndOrbitingBullets), so the
            // expected values mean losses of 10, then 5, then 2.5.
            TestGame.RunUntil(() => row[2].Health < 30, 2f);
            Assert.Equal(new[] { 20f, 25f, 27.5f }, row.Select(e => e.Health)); // each hop or link halves the damage
            // 30 is at least each moth's remaining health, so the row is cleared before the next
            // kind is fired at a fresh row.
            foreach (Enemy e in row) e.TakeDamage(30);
        }

        // The near moth sits 1.5 units above the hit one and the far moth 4 units above it, on
        // either side of the blast's reach.
        Enemy hit = Spawn<Enemy>("Enemies/DarkMoth", Ahead(5), true), near = Spawn<Enemy>("Enemies/DarkMoth", Ahead(5, 1.5f), true), far = Spawn<Enemy>("Enemies/DarkMoth", Ahead(5, 4), true);
        Bullet bomb = Shoot("ExplosiveBullet", Actor.ActorClan.Friendly, hit.Transform.position - new Vector3(1.2f, 0, 0), rangeDamage: 12f);
        // The expected values are a loss of 24 for the hit moth, 12 for the near one and nothing
        // for the far one. That puts the blast radius between 1.5 and 4 units.
        TestGame.RunUntil(() => near.Health < 30, 1f);
        Assert.Equal(new[] { 6f, 18f, 30f }, new[] { hit.Health, near.Health, far.Health }); // the hit, then the blast within its radius
        TestGame.Run(0.05f);
        Assert.True(bomb.IsInactive);
        // Neutral and placed 3 units below the pilot's line, away from the moths.
        Bullet stray = Shoot("ExplosiveBullet", Actor.ActorClan.Neutral, Ahead(3, -3));
        stray.Kill();
        TestGame.Run(0.3f);
        Assert.True(stray.IsInactive); // a side with no foes blasts no one, and leaves

        Enemy up = Spawn<Enemy>("Enemies/DarkMoth", new Vector3(3.4f, 1.3f, 0), true), down = Spawn<Enemy>("Enemies/DarkMoth", new Vector3(3.4f, -1.3f, 0), true);
        Shoot("SplitBullet", Actor.ActorClan.Friendly, new Vector3(-2, 0, 0), 20f); // splits after 3 units into two at ±30°
        // 20 damage split in two is 10 per half, which takes each moth from 30 to 20. From x = -2
        // the split comes at x = 1, and a half rising at tan 30° ≈ 0.58 is near y = 1.3 by x ≈
        // 3.25, close to the moths at 3.4.
        TestGame.RunUntil(() => up.Health < 30 && down.Health < 30, 1f);
        Assert.Equal(20f, up.Health);
        Assert.Equal(20f, down.Health); // each carries half the damage
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J45_APooledChainBulletHitsWithTheDamageOfEachShot()
    {
        Fly();
        Enemy moth = Spawn<Enemy>("Enemies/DarkMoth", Ahead(4), true);
        List<float> hits = Hits(moth);
        var config = ScriptableObject.CreateInstance<BulletConfig>();
        // One default bullet entry is enough for InitBulletConfig to build its pool from the
        // prefab.
        config._Bullets = new[] { new BulletConfig.BulletData() };
        config.InitBulletConfig(Resources.Load<GameObject>("Prefabs/Bullets/ChainBullet")); // a pool of three
        foreach (float damage in new[] { 5f, 5f, 5f, 8f }) // the fourth shot takes the first bullet again
        {
            // Each shot carries its own WeaponData, so the damage given here is what the reused
            // bullet should deal.
            config.SpawnBullets(moth.Transform.position - new Vector3(1.2f, 0, 0), Actor.ActorClan.Friendly, new WeaponBase.WeaponData { Damage = damage, Owner = Pilot }, null);
            // Waiting until no chain bullet is live makes each shot a separate entry in the list,
            // and it frees the pooled bullet for reuse.
            TestGame.RunUntil(() => Live<BulletChain>().Count == 0, 1f);
        }
        // If a reused bullet kept the damage of its earlier shot, the last entry would read 5
        // instead of 8.
        Assert.Equal(new[] { 5f, 5f, 5f, 8f }, hits);
    }

    [Fact]
    public void J45_AimedSlowingAndOrbitingBullets()
    {
        Player p = Settle(Fly());
        float hp = p.Health;
        // Spawned 4 ahead and 2 above the settled player, so it only hits if it steers toward the
        // player.
        Bullet aimed = Shoot("AimedBullet", Actor.ActorClan.Hostile, Ahead(4, 2));
        TestGame.RunUntil(() => p.Health < hp, 1f);
        Assert.Equal(hp - 10, p.Health);
        Assert.True(aimed.IsInactive);

        Enemy moth = Spawn<Enemy>("Enemies/DarkMoth", Ahead(5));
        Bullet slow = Shoot("SlowBullet", Actor.ActorClan.Friendly, moth.Transform.position - new Vector3(1, 0, 0));
        TestGame.RunUntil(() => slow.IsInactive, 1f);
        Assert.Equal(0.5f, moth.Weapon.Speed);
        // Still full health, so the slow bullet changes speed without dealing damage.
        Assert.Equal(30f, moth.Health);
        TestGame.Run(2f);
        // The slow has worn off by about 2 s after the hit.
        Assert.Equal(1f, moth.Weapon.Speed);

        Enemy orbiter = Spawn<Enemy>("Enemies/DarkOrbiter", Ahead(1.5f), true);
        // Single also checks that the orbiter brought exactly one charging bullet with it.
        ChargingBullet orb = Live<ChargingBullet>().Single();
        TestGame.Run(0.05f);
        // Compared to 2 decimal places: the orb circles at 1.5 units from its owner.
        Assert.Equal(1.5f, (orb.Transform.position - orbiter.Transform.position).magnitude, 2);
        List<float> hits = Hits(p);
        TestGame.RunUntil(() => hits.Count > 0, 3f);
        Assert.Equal(new[] { 10f }, hits); // BulletRotator's damage at spell power 1
        Assert.False(orb.IsInactive);
        Assert.False(orb.transform.Find("Ball").gameObject.activeSelf); // spent: it recharges in place of dying
        // The ball comes back within 1.1 s.
        TestGame.Run(1.1f);
        Assert.True(orb.transform.Find("Ball").gameObject.activeSelf);
        Assert.Equal(1.5f, (orb.Transform.position - orbiter.Transform.position).magnitude, 2);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J46_SpellsCastFromSlotsShieldBurstFreezeAndSlow()
    {
        Player p = Settle(Fly(() => { Unlock(E_FireFlyClan.Green, "TreeOfLife"); Unlock(E_FireFlyClan.Blue, "FrostWind"); Unlock(E_FireFlyClan.Blue, "SpiritOfIce"); }));
        // Slot 0 holds the Shield, and the three unlocked spells follow in the order asserted.
        Assert.Equal(new[] { "Shield", "TreeOfLife", "FrostWind", "SpiritOfIce" }, Enumerable.Range(0, 4).Select(i => p.GetSpell(i).ReferencedSpell.SaveID));
        p.SetMana(E_FireFlyClan.Green, 100); p.SetMana(E_FireFlyClan.Blue, 100);

        // Holding the Xbutton axis for a single 0.05 s step casts slot 0.
        Engine.SetAxis("Xbutton", 1); TestGame.Run(0.05f); Engine.SetAxis("Xbutton", 0);
        Shield shield = p.GetComponentInChildren<Shield>();
        Assert.False(shield.IsInactive);
        float hp = p.Health;
        // A hostile bullet 2.5 units ahead, inside the time the shield is up.
        Shoot("DarkBullet", Actor.ActorClan.Hostile, Ahead(2.5f));
        TestGame.Run(0.5f);
        Assert.Equal(hp, p.Health); // the shield took it

        // Counted before the cast, so only the bullets of the burst are compared.
        int bullets = Live<Bullet3D>().Count;
        Buttons.OnSecondSpell();
        TestGame.Run(0.6f); // the tree fades in, then bursts
        Assert.Equal(bullets + 3, Live<Bullet3D>().Count);
        // The Shield costs 25 (SpellBar_ShowsTheClanManaAndTheSpellCooldown leaves 25 of 50 after
        // it) and the tree 40, so 35 green mana remain.
        Assert.Equal(100 - 25 - 40, p.GetMana(E_FireFlyClan.Green));

        // Spawned 6 ahead, where FrostWind's cone is expected to reach it.
        Enemy moth = Spawn<Enemy>("Enemies/DarkMoth", Ahead(6));
        Buttons.OnThirdSpell();
        TestGame.Run(1.1f);
        Assert.Equal(0f, moth.Weapon.Speed); // FrostWind froze what is in its cone
        Buttons.OnFourthSpell();
        TestGame.Run(0.6f);
        Assert.Equal(0.5f, moth.Weapon.Speed); // SpiritOfIce slows every hostile agent
        // The two blue casts cost 30 and 50 together, leaving 20 of 100.
        Assert.Equal(100 - 30 - 50, p.GetMana(E_FireFlyClan.Blue));
        // Both blue casts are counted once each.
        Assert.Equal(2, FlightController.ScoreManager.GetBlueSpellCasts());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J47_EnemyBeamMagicWeaponSpawnersAndFlyBy()
    {
        Player p = Settle(Fly());
        Enemy eye = Spawn<Enemy>("Enemies/DarkEye", Ahead(6), true);
        GameObject ray = eye.transform.Find("Beam/Ray").gameObject;
        // The eye shows Recharge before its ray appears; the two waits follow that order.
        TestGame.RunUntil(() => eye.transform.Find("Beam/Recharge").gameObject.activeSelf, 1f);
        TestGame.RunUntil(() => ray.activeSelf, 1f);
        // The moth sits between the player and the eye, in the path of the beam.
        Enemy moth = Spawn<Enemy>("Enemies/DarkMoth", Ahead(3), true);
        // Stopped so that its own bullets add nothing to the player's hits.
        moth.StopFiring();
        List<float> hits = Hits(p);
        TestGame.Run(0.5f);
        // 20 a second over 0.5 s is 10; the range allows for the step size of the frames.
        Assert.InRange(hits.Sum(), 9f, 11f); // 20 per second along the beam
        Assert.Equal(moth.m_InnerData.StartHitPoints, moth.Health); // on the beam's own side
        eye.TakeDamage(eye.Health);
        moth.TakeDamage(moth.Health);
        // Checked with no frame run: killing the eye turns its ray off at once.
        Assert.False(ray.activeSelf);

        Enemy mage = Spawn<Enemy>("Enemies/DarkMage", Ahead(6, 3), true);
        // The mage is firing as soon as it is spawned.
        Assert.True(mage.Weapon.IsFiring());
        hits = Hits(p);
        TestGame.RunUntil(() => hits.Count > 0, 2f);
        Assert.Equal(new[] { 6f }, hits); // 4 + 1 per spell power 2, aimed at the player
        mage.OnLeave(); mage.OnEnter(); mage.Resume(); // as a pooled agent enters again, not frozen
        hits = Hits(p);
        TestGame.RunUntil(() => hits.Count > 0, 2f);
        Assert.Equal(new[] { 6f }, hits);
        mage.TakeDamage(mage.Health);

        Spawn<Enemy>("Enemies/DarkNest", Ahead(8, 3), true);
        // Within 2.5 s the nest must have produced two spawnlings and one VoidHole.
        TestGame.RunUntil(() => Live<Enemy>().Count(e => e.name.StartsWith("DarkSpawnling")) == 2 && Live<VoidHole>().Count == 1, 2.5f);

        Spawn<SimpleAgent>("Allies/FlyBySquad", Ahead(8));
        // The squad brings its three fireflies in within 2 s.
        TestGame.RunUntil(() => Live<SimpleAgent>().Count(a => a.name.StartsWith("FlyByFirefly")) == 3, 2f);
        TestGame.RunUntil(() => Live<SimpleAgent>().Any(a => a.name.StartsWith("FlyByFirefly") && a.Weapon.IsFiring()), 2f);
        Assert.All(Live<SimpleAgent>().Where(a => a.name.StartsWith("FlyByFirefly")), a => Assert.Equal(Actor.ActorClan.Friendly, a.Clan));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J47_AFlyByEndsWhenItsAgentsHaveLeftAndFliesAndFiresAgain()
    {
        Settle(Fly());
        SimpleAgent squad = Spawn<SimpleAgent>("Allies/FlyBySquad", Ahead(8));
        TestGame.RunUntil(() => Live<SimpleAgent>().Count(a => a.name.StartsWith("FlyByFirefly")) == 3, 2f);
        List<SimpleAgent> flyers = Live<SimpleAgent>().Where(a => a.name.StartsWith("FlyByFirefly")).ToList();
        // Waits up to 20 s for every firefly to leave and go inactive.
        TestGame.RunUntil(() => flyers.All(a => a.IsInactive), 20f);
        squad.OnLeave(); squad.OnEnter(); // the squad enters again
        var fired = new HashSet<SimpleAgent>();
        // Casts are gathered across frames because the fireflies fire at different moments. The
        // count reaches 3 only if the same agents from before all fly and fire again.
        TestGame.RunUntil(() => { fired.UnionWith(flyers.Where(a => !a.IsInactive && a.Weapon.IsFiring())); return fired.Count == 3; }, 10f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J50_ShadorArrivesInTheSeventhStoryMissionWithItsHealthBar()
    {
        Fly(() => Game.CurrentMission = Resources.Load<MissionConfig>("Missions/BS_Story07"));
        // The boss name is hidden before any boss is present.
        Assert.False(Gui<UILabel>("HUD/Boss/Name").gameObject.activeInHierarchy);
        TestGame.RunUntil(() => FlightController.ActorManager.BossCount == 1, 4f);
        Shador boss = Live<Shador>().Single();
        // One step lets the HUD pick up the new boss before its labels are read.
        TestGame.Run(0.05f);
        Assert.Equal("Shador", Gui<UILabel>("HUD/Boss/Name").text);
        Assert.Equal("300/300", Gui<UILabel>("HUD/Boss/HealthBar/Label").text);
        TestGame.RunUntil(() => boss.MovementController.IsInactive, 5f);
        // The boss stops just short of the marker, less than 0.2 units to its left.
        Assert.True(boss.Transform.position.x < Markers.BossPosition.x && boss.Transform.position.x > Markers.BossPosition.x - 0.2f);
        // Each tentacle passes its 50 to the boss (see
        // Shador_TentaclesShieldTheBossAndPassTheirDamage), so 300 falls to 150. The unshielded
        // boss then takes the last 150 directly, reaching 0.
        foreach (SimpleAgent tentacle in boss.GetComponentsInChildren<SimpleAgent>()) tentacle.TakeDamage(50);
        boss.TakeDamage(150);
        TestGame.Run(0.5f);
        Assert.True(boss.IsDead);
        Assert.Equal("0/300", Gui<UILabel>("HUD/Boss/HealthBar/Label").text);
        // The name panel hides on its own within 5 s of the death.
        TestGame.RunUntil(() => !Gui<UILabel>("HUD/Boss/Name").gameObject.activeInHierarchy, 5f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J53_AFireflyPickupBecomesAFollowerThatFiresAndGivesMana()
    {
        Player p = Fly();
        // Placed on the player so that it is picked up in the next step.
        Place("DropFireFly", p.Transform.position);
        TestGame.Run(0.05f);
        Follower f = Live<Follower>().Single();
        // One pickup gives 25 green mana.
        Assert.Equal(25f, p.GetMana(E_FireFlyClan.Green));
        // The follower becomes a child of the player's transform and so moves with it.
        Assert.Same(p.Transform, f.Transform.parent);
        Assert.Equal(Actor.ActorClan.Friendly, f.Weapon.Clan);
        TestGame.Run(0.6f);
        Assert.True(f.Weapon.IsFiring());
        TestGame.Run(0.5f);
        // 1.15 s after pickup, one 5-mana tick has landed on top of the 25.
        Assert.Equal(30f, p.GetMana(E_FireFlyClan.Green)); // 5 every second
        // Within 1 unit of its anchor at (-0.7, 1.2) from the player.
        Assert.True((f.Transform.position - (p.Transform.position + new Vector3(-0.7f, 1.2f, 0))).magnitude < 1f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J54_ElixirsHealAndRegenerateWithACooldown()
    {
        Item health = null, mana = null;
        Player p = Fly(() =>
        {
            health = Game.User.Inventory.GetItem("HealthElixir", Item.Category.Elixir); health.Count = 2;
            mana = Game.User.Inventory.GetItem("ManaElixir", Item.Category.Elixir); mana.Count = 1;
            // Selecting both elixirs puts the health elixir on Elixir1 and the mana elixir on the
            // second button.
            Game.CurrentMission.SelectedElixirs.AddRange(new[] { health, mana });
        });
        // 70 damage leaves room for the full 30-point heal.
        p.TakeDamage(70);
        float hp = p.Health;
        Engine.SetAxis("Elixir1", 1); TestGame.Run(0.05f); Engine.SetAxis("Elixir1", 0);
        Assert.Equal(hp + 30, p.Health);
        Assert.Equal(1, health.Count);
        TestGame.Run(0.1f);
        Assert.Equal("5", Gui<UILabel>("HUD/Elixir1/Button/Label").text);
        Assert.False(Gui<UIButton>("HUD/Elixir1/Button").isEnabled);
        Assert.NotEqual(Color.white, p.transform.Find("Root").GetComponent<Renderer>().material.GetColor("_Color")); // the drink tint
        Buttons.OnConsumeFirstElixirPressed();
        Assert.Equal(hp + 30, p.Health); // cooling down

        Buttons.OnCosumeSecondElixirPressed();
        TestGame.Run(3.5f);
        Assert.Equal(20f, p.GetMana(E_FireFlyClan.Green)); // 5 a second, ticks at 0..3 s
        Assert.Equal(0, mana.Count);
        TestGame.Run(1.5f);
        Assert.True(Gui<UIButton>("HUD/Elixir1/Button").isEnabled);
        hp = p.Health;
        Buttons.OnConsumeFirstElixirPressed();
        // The heal is capped at the starting hit points.
        Assert.Equal(Mathf.Min(hp + 30, p.m_InnerData.StartHitPoints), p.Health);
        // The tint is gone once the drink is over.
        Assert.Equal(Color.white, p.transform.Find("Root").GetComponent<Renderer>().material.GetColor("_Color"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J59_PauseStopsTimeAndModifiersMultiply()
    {
        Player p = Fly();
        // A one-step press of Cancel pauses the flight by setting timeScale to 0.
        Engine.SetAxis("Cancel", 1); TestGame.Run(0.05f); Engine.SetAxis("Cancel", 0);
        Assert.Equal(0f, Time.timeScale);
        Vector3 at = p.Transform.position;
        Engine.SetAxis("Vertical", 1); TestGame.Run(0.5f); Engine.SetAxis("Vertical", 0);
        // With timeScale at 0 the scaled deltaTime is 0, so held input moves nothing.
        Assert.Equal(at, p.Transform.position);
        // The back button ends the pause and sets the scale back to 1.
        Buttons.OnBackButtonPressed();
        Assert.Equal(1f, Time.timeScale);

        FlightController.TimeModifier half = FlightController.AddTimeModifier(0.5f, false, false), fifth = FlightController.AddTimeModifier(0.2f, false, false);
        // Modifiers multiply: 0.5 × 0.2 = 0.1. Removing one leaves the other's factor, and
        // removing both gives back 1.
        Assert.Equal(0.1f, Time.timeScale, 4);
        FlightController.RemoveTimeModifier(half);
        Assert.Equal(0.2f, Time.timeScale, 4);
        FlightController.RemoveTimeModifier(fifth);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void J60_AWaveHintIsAnnouncedAndTheControllerTextWithAJoystick()
    {
        Fly(() => Game.CurrentMission = Resources.Load<MissionConfig>("Missions/BS_Story07"));
        // The mission's hint is announced in the current language within 2 s.
        TestGame.RunUntil(() => Gui<UILabel>("HUD/EventAnnouncer").text == LanguageManager.Instance.GetTextValue("Hint.Shador"), 2f);
        // A joystick name makes the hint use its controller text.
        Engine.SetJoystickNames("Pad");
        Spawn<FlightMessage>("Messages/ShadorHint", Ahead(10));
        TestGame.RunUntil(() => Gui<UILabel>("HUD/EventAnnouncer").text == "Shoot Shador's tentacles first with the fire button!", 3f);
        // Called with no names, it leaves no joystick connected for the rest of the run.
        Engine.SetJoystickNames();
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void J61_TheBackgroundScrollsSteadilyRecyclesTilesAndTreesPass()
    {
        Fly();
        Transform layer = UnityEngine.Object.FindObjectOfType<BackgroundInfiniteMover>().transform;
        float x0 = layer.position.x;
        TestGame.Run(1f);
        float x1 = layer.position.x;
        TestGame.Run(1f);
        // At speed 1 the layer moves 1 unit left per second, checked to one decimal place.
        Assert.Equal(-1f, x1 - x0, 1);
        Assert.Equal(-1f, layer.position.x - x1, 1); // steady, at speed 1
        layer.GetComponent<BackgroundInfiniteMover>().speed = 10;
        TestGame.RunUntil(() => layer.Find("Tile0").localPosition.x == 40f, 2.5f); // moved past the last tile after one tile width
        // About 2 units were covered in the first two seconds. At 10 a second the layer nears -20
        // after about 1.8 s more, inside the 2.5 s limit.
        Assert.InRange(layer.position.x, -20.4f, -19.9f);

        SingleTree tree = UnityEngine.Object.FindObjectOfType<SingleTree>();
        float tx = tree.transform.position.x;
        TestGame.Run(0.5f);
        // Trees pass at 3 a second, so they move 1.5 units in 0.5 s.
        Assert.InRange(tree.transform.position.x - tx, -1.65f, -1.45f); // at 3 a second
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SpellBar_ShowsTheClanManaAndTheSpellCooldown()
    {
        Player p = Fly();
        var green = Gui<GuiClanSpells>("HUD/SpellBar/Right/Green"); // the first clan's bar goes to the right anchor
        Assert.True(green.gameObject.activeSelf);
        Assert.False(Gui<Transform>("HUD/SpellBar/Left/Blue").gameObject.activeSelf); // no blue spell selected
        // With no mana the spell group is hidden.
        Assert.False(green.transform.Find("Group").gameObject.activeSelf);
        Assert.False(green.transform.Find("Group/Spell2").gameObject.activeSelf);
        UIButton cast = green.transform.Find("Group/Spell1").GetComponent<UIButton>();
        Assert.Equal("ShieldOn", cast.normalSprite2D.name);
        // The cast button stays disabled while the clan has no mana.
        Assert.False(cast.isEnabled);

        p.SetMana(E_FireFlyClan.Green, 50);
        TestGame.Run(1f);
        Assert.True(green.transform.Find("Group").gameObject.activeSelf);
        // 50 of the 100 maximum fills half the mana sprite.
        Assert.Equal(0.5f, green.transform.Find("Group/Mana").GetComponent<UI2DSprite>().fillAmount, 1);
        Assert.True(cast.isEnabled);
        // Set as the clicked button, as a real click would, before the handler runs.
        UIButton.current = cast;
        Buttons.OnFirstSpell();
        TestGame.Run(1.5f);
        Assert.False(cast.isEnabled);
        // Half of the timer has passed after 1.5 s, which puts the Shield's cooldown at about 3 s;
        // by 3.1 s it is over.
        Assert.Equal(0.5f, green.transform.Find("Group/Spell1/Timer").GetComponent<UI2DSprite>().fillAmount, 1);
        TestGame.Run(1.6f);
        Assert.True(cast.isEnabled); // 25 mana left, cooldown over
        Assert.Equal(1f, green.transform.Find("Group/Spell1/Timer").GetComponent<UI2DSprite>().fillAmount);
    }

    #endregion

    #region Rules

    [Fact]
    public void Spells_NeedTheClanManaAndTheCooldown()
    {
        Player p = Fly(() => Unlock(E_FireFlyClan.Green, "SunRay"));
        // SunRay lands in slot 1 and is a ManualWeapon.
        Assert.IsAssignableFrom<ManualWeapon>(p.GetSpell(1).Spell);
        int bullets = Live<Bullet3D>().Count;
        Buttons.OnSecondSpell();
        TestGame.Run(0.6f);
        Assert.Equal(bullets, Live<Bullet3D>().Count); // no mana
        p.SetMana(E_FireFlyClan.Green, 40);
        Buttons.OnSecondSpell();
        TestGame.Run(0.6f);
        Assert.Equal(bullets + 5, Live<Bullet3D>().Count); // one stack of the SunRay, then it stops
        // The cast costs 35 of the 40.
        Assert.Equal(5f, p.GetMana(E_FireFlyClan.Green));
        p.SetMana(E_FireFlyClan.Green, 95);
        Assert.False(p.CanCastSpell(1)); // cooling down for 6 s
        // 5.5 s plus the 0.6 s above passes the 6 s cooldown.
        TestGame.Run(5.5f);
        Assert.True(p.CanCastSpell(1));
        // Slot 4 cannot be cast.
        Assert.False(p.CanCastSpell(4));
        p.SetMana(E_FireFlyClan.Green, 10);
        // SetMana adds to the current mana rather than replacing it: 95 + 10 = 105, capped at 100.
        Assert.Equal(100f, p.GetMana(E_FireFlyClan.Green)); // capped
        // Only the cast that had mana is counted.
        Assert.Equal(1, FlightController.ScoreManager.GetGreenSpellCasts());
    }

    [Fact]
    public void Agents_FreezeAndSlowThenResume_ImmuneOnesAbsorbTheSlow()
    {
        Fly();
        Enemy moth = Spawn<Enemy>("Enemies/DarkMoth", Ahead(6));
        // Frozen for 1 s: neither the moth nor its weapon moves.
        moth.FreezeAgent(1f);
        Vector3 at = moth.Transform.position;
        TestGame.Run(0.5f);
        Assert.Equal(at, moth.Transform.position);
        Assert.Equal(0f, moth.Weapon.Speed);
        TestGame.Run(0.6f);
        // After 1.1 s the freeze has ended, so the moth moves again at full weapon speed.
        Assert.NotEqual(at, moth.Transform.position);
        Assert.Equal(1f, moth.Weapon.Speed);

        moth.AdjustSpeed(0.5f, Agent.PERMANENT);
        TestGame.Run(3f);
        Assert.Equal(0.5f, moth.Weapon.Speed); // permanent until Resume
        moth.Resume();
        Assert.Equal(1f, moth.Weapon.Speed);

        Enemy immune = Spawn<Enemy>("Enemies/DarkMoth", Ahead(4, 2), true);
        // Resume first, so the moth starts unaffected before the immunity flag is set.
        immune.Resume();
        immune.m_InnerData.ImmuneAgainstSlowDown = true;
        // Fired from half a unit behind the immune moth, so it hits within the 0.1 s run.
        Bullet slow = Shoot("SlowBullet", Actor.ActorClan.Friendly, immune.Transform.position - new Vector3(0.5f, 0, 0));
        TestGame.Run(0.1f);
        Assert.Equal(1f, immune.Weapon.Speed);
        Assert.False(slow.IsInactive);
    }

    [Fact]
    public void Shador_TentaclesShieldTheBossAndPassTheirDamage()
    {
        Fly();
        Shador boss = Spawn<Shador>("Enemies/Shador", Ahead(12), true);
        SimpleAgent[] tentacles = boss.GetComponentsInChildren<SimpleAgent>();
        Assert.Equal(3, tentacles.Length);
        boss.TakeDamage(100);
        Assert.Equal(300f, boss.Health); // shielded
        tentacles[0].TakeDamage(20);
        // Damage to a tentacle passes to the boss: 20 takes it from 300 to 280.
        Assert.Equal(280f, boss.Health);
        tentacles[0].TakeDamage(30);
        Assert.Equal(250f, boss.Health);
        // After 50 in total the tentacle is down and its graphic is hidden.
        Assert.False(tentacles[0].transform.Find("Graphic").gameObject.activeSelf);
        TestGame.RunUntil(() => Live<Enemy>().Any(e => e.name.StartsWith("DarkSpawnling")), 2f); // the mouth opens and spawns
        boss.TakeDamage(100);
        // The two tentacles still standing keep the boss shielded.
        Assert.Equal(250f, boss.Health);
        tentacles[1].TakeDamage(50); tentacles[2].TakeDamage(50);
        // 250 - 50 - 50 = 150, with every tentacle down.
        Assert.Equal(150f, boss.Health);
        TestGame.RunUntil(() => Live<BulletAimed>().Any(), 1f); // the eyes fire in the last phase
        boss.TakeDamage(100);
        // With no tentacles left, the hit lands directly: 150 - 100 = 50.
        Assert.Equal(50f, boss.Health);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void Followers_TakeTheThreeAnchorsAndADeadOneFreesItsAnchor()
    {
        Player p = Fly();
        for (int i = 0; i < 4; i++) Place("DropFireFly", p.Transform.position);
        TestGame.Run(0.05f);
        List<Follower> followers = Live<Follower>();
        Assert.Equal(3, followers.Count); // the fourth firefly only gives its mana
        // Four pickups at 25 each give 100 green mana.
        Assert.Equal(100f, p.GetMana(E_FireFlyClan.Green));
        // The highest follower is the one on the top anchor.
        Follower dead = followers.OrderByDescending(f => f.Transform.position.y).First();
        dead.TakeDamage(dead.Health);
        // On death the follower leaves the player and moves under the actor container.
        Assert.Same(FlightController.ActorContainer, dead.Transform.parent);
        TestGame.Run(1.1f);
        // It goes inactive within 1.1 s of its death.
        Assert.True(dead.IsInactive);
        Place("DropFireFly", p.Transform.position);
        TestGame.Run(0.05f);
        // The one follower not in the earlier list is the new one, so the dead follower's anchor
        // must be free again.
        Follower next = Live<Follower>().Single(f => !followers.Contains(f));
        Assert.True(next.Transform.position.y > p.Transform.position.y + 0.5f); // the top anchor again
        Assert.Empty(Engine.Exceptions);
    }

    #endregion
}
