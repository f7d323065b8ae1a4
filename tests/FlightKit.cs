using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>What the flight tests share: a flight booted through the host, and actors placed as the game's own code places them.</summary>
public static class FlightKit
{
    public static Player Pilot { get { return FlightController.ActorManager.Player; } }

    /// <summary>Boots a new save into its first flight; prepare runs while the Loading Scene shows, before the Flight Scene is
    /// built; with flyIn, runs until the player has control.</summary>
    public static Player Fly(Action prepare = null, bool flyIn = true)
    {
        TestGame.Boot();
        if (prepare != null)
        {
            TestGame.RunUntil(() => Application.loadedLevelName == "Loading Scene");
            prepare();
        }
        TestGame.RunUntil(() => Application.loadedLevelName == "Flight Scene" && FlightController.ActorManager != null && Pilot != null);
        if (flyIn) TestGame.RunUntil(() => !Pilot.BodyControllStollen);
        return Pilot;
    }

    /// <summary>Spawns a prefab as a wave does (no wave index); an agent's loot lists are emptied unless keepLoot; frozen ones
    /// hold still and hold fire.</summary>
    public static T Spawn<T>(string prefab, Vector3 at, bool frozen = false, bool keepLoot = false) where T : Actor
    {
        var wave = new WaveConfig.WaveData { _ActorPrefab = Resources.Load<GameObject>("Prefabs/" + prefab), _PathPrefab = Resources.Load<GameObject>("Prefabs/Paths/Wobble"), Index = -1 };
        wave.PreCachePrefabs(FlightController.ActorContainer);
        T actor = wave._ActorPrefabs[0].GetComponent<T>();
        if (actor is Agent a && !keepLoot) { a.m_InnerData.GuaranteeDrops.Clear(); a.m_InnerData.DropInfo.Clear(); }
        int stack = 0;
        WaveConfig.Spawn(wave, at, ref stack, out bool done);
        if (frozen) (actor as Agent).FreezeAgent(60);
        return actor;
    }

    /// <summary>Fires one bullet of the prefab from a fresh BulletConfig, as a weapon's FireConfig does.</summary>
    public static Bullet Shoot(string bullet, Actor.ActorClan clan, Vector3 at, float damage = 10f, float crit = 0f, float rangeDamage = 10f)
    {
        var config = ScriptableObject.CreateInstance<BulletConfig>();
        config._Bullets = new[] { new BulletConfig.BulletData() };
        config.InitBulletConfig(Resources.Load<GameObject>("Prefabs/Bullets/" + bullet));
        config.SpawnBullets(at, clan, new WeaponBase.WeaponData { Damage = damage, RangeDamage = rangeDamage, CriticalChance = crit, Owner = Pilot }, null);
        return Live<Bullet>().First(b => b.name.StartsWith(bullet) && (b.Transform.position - at).magnitude < 0.5f);
    }

    /// <summary>Places a pooled drop, as LootController does.</summary>
    public static Drop Place(string drop, Vector3 at)
    {
        var d = UnityEngine.Object.Instantiate(Resources.Load<Drop>("Prefabs/Drops/" + drop));
        d.Transform.position = at;
        d.OnEnter();
        return d;
    }

    public static List<T> Live<T>() where T : Actor
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().Where(a => !a.IsInactive && !(a is Agent g && g.IsDead)).ToList();
    }

    public static T Gui<T>(string path) where T : Component
    {
        return GameObject.Find("GuiGamePlayController").transform.Find(path).GetComponent<T>();
    }
}
