/*
 * Keeps the scene's registry of actors, runs their per-frame updates, answers spatial queries over
 * them, and plays the player's fly-in and fly-out while tinting the player's equipment textures.
 * Start finds the Player, subscribes to its death, applies equipment visuals, starts the fly-in
 * coroutine and turns flight input on. Update then calls OnUpdate on every registered actor until
 * the player dies or is missing. Actors join and leave through RegisterActor and UnregisterActor,
 * which also maintain the enemy, boss and drop counters and a separate Agent list that the
 * forward-search queries scan.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public sealed class ActorManager : MonoBehaviour
{
    /// <summary>
    /// Minimum dot product between the forward axis and the normalized direction to an agent in
    /// GetNearestForwardAgents; 0.05 is about the cosine of 87 degrees, so agents almost level with
    /// the instigator are skipped.
    /// </summary>
    const float SEARCH_TRESHOLD = 0.05f;
    /// <summary>
    /// Size of the candidate buffer, so GetNearestForwardAgents returns at most this many agents
    /// whatever searchedCount is.
    /// </summary>
    const int PRIORIZED_AGENTS_SIZE = 8;

    /// <summary>
    /// Candidate entry for the nearest-agent search; its fields are mutable so the worst slot can
    /// be overwritten in place without allocating.
    /// </summary>
    private sealed class PriorizedAgent
    {
        public Agent Agent;
        public float Distance;

        public PriorizedAgent(Agent agent, float distance)
        {
            this.Agent = agent;
            this.Distance = distance;
        }

        /// <summary>
        /// Orders by ascending Distance, so after sorting the nearest candidate is first and the
        /// farthest is last.
        /// </summary>
        public static int PriorityComparer(PriorizedAgent lhs, PriorizedAgent rhs)
        {
            if(lhs.Distance == rhs.Distance)
            {
                return 0;
            }

            return lhs.Distance > rhs.Distance ? 1 : -1;
        }
    }
    
    //  EDITOR EXPOSED FIELDS:
    [SerializeField]
    Color LuciaDefaultColor;

    //  PRIVATE FIELDS:
    Player m_Player = null;
    /// <summary>
    /// Every registered actor; Update and the counters are driven from here.
    /// </summary>
    List<IActor> m_Actors = new List<IActor>(48);
    /// <summary>
    /// Result buffer that GetActorsInRadius clears and refills on each call.
    /// </summary>
    List<Actor> m_ActorsInRadius = new List<Actor>(16);
    /// <summary>
    /// Only the registered actors that are Agents, which the forward queries scan.
    /// </summary>
    List<Agent> m_Agents = new List<Agent>(48);
    /// <summary>
    /// Scratch buffer for GetNearestForwardAgents, emptied at the end of each call.
    /// </summary>
    readonly List<PriorizedAgent> m_PriorizedAgents = new List<PriorizedAgent>(PRIORIZED_AGENTS_SIZE);

    public Player Player { get { return m_Player; } }
    /// <summary>
    /// Counts agents that are enemies or bosses, so a boss is counted here and in BossCount.
    /// </summary>
    public int EnemyCount { get; private set; }
    public int DropCount { get; private set; }
    public int BossCount { get; private set; }
    /// <summary>
    /// Returns the live registry itself, not a copy.
    /// </summary>
    public List<IActor> ActiveActors { get { return m_Actors; } } 

    void Start()
    {
        m_Player = FindObjectOfType<Player>();

        // Without a player nothing else is set up, and Update stays idle because m_Player remains
        // null.
        if(m_Player == null)
        {
            Debug.LogError("ActorManager::Start() - no Player found");
            return;
        }

        m_Player.OnKilled += PlayerKilled;

        ApplyItemsVisulas();

        m_Player.OnEnter();
        StartCoroutine(FlyInPlayer());

        FlightController.InputManager.Active = true;
    }

    void Update()
    {
        if (m_Player == null)
        {
            return;
        }

        // Iterating backwards lets an actor unregister itself during its own OnUpdate without the
        // loop skipping the remaining actors.
        for (int i = m_Actors.Count - 1; i >= 0; i--)
        {
            m_Actors[i].OnUpdate();
        }
    }

    public void RegisterActor(IActor actor)
    {
        // A duplicate registration is ignored, so the counters are never incremented twice for one
        // actor.
        if (m_Actors.Contains(actor))
        {
            return;
        }

        if (actor is Agent)
        {
            var agent = actor as Agent;

            EnemyCount = agent.IsEnemy || agent.IsBoss ? EnemyCount + 1 : EnemyCount;
            BossCount = agent.IsBoss ? BossCount + 1 : BossCount;

            m_Agents.Add(agent);
        }
        if (actor is Drop)
        {
            DropCount += 1;
        }

        m_Actors.Add(actor);
    }

    public void UnregisterActor(IActor actor)
    {
        // Removing an actor that was never registered changes nothing, including the counters.
        if (!m_Actors.Contains(actor))
        {
            return;
        }

        m_Actors.Remove(actor);

        if (actor is Agent)
        {
            var agent = actor as Agent;

            EnemyCount = agent.IsEnemy || agent.IsBoss ? EnemyCount - 1 : EnemyCount;
            BossCount = agent.IsBoss ? BossCount - 1 : BossCount;

            m_Agents.Remove(agent);
        }

        if (actor is Drop)
        {
            DropCount -= 1;
        }
    }

    public void FlyOutPlayer()
    {
        // No fly-out once the player is gone or dead.
        if (m_Player == null || m_Player.IsDead)
        {
            return;
        }

        StartCoroutine(FlyOutPlayerCorutine());
    }

    /// <summary>
    /// Uses a 2D overlap test, so only objects with a 2D collider and a T component on that same
    /// GameObject are found. The returned list is the shared buffer, which the next call clears, so
    /// callers must copy it if they keep it.
    /// </summary>
    public List<Actor> GetActorsInRadius<T>(Vector2 point, float radius, Actor.ActorClan clan) where T : Actor
    {
        m_ActorsInRadius.Clear();

        var hitColliders = Physics2D.OverlapCircleAll(point, radius);

        for (int i = hitColliders.Length - 1; i >= 0; i--)
        {
            var actor = hitColliders[i].gameObject.GetComponent<T>();

            if (actor != null && actor.Clan == clan)
            {
                m_ActorsInRadius.Add(actor);
            }
        }

        return m_ActorsInRadius;
    }

    /// <summary>
    /// Returns the closest agent of the given clan that lies in the half-space in front of point
    /// (dot product with direction at least zero) and whose XY distance is within [minDistance,
    /// maxDistance]. Returns null when no agent qualifies.
    /// </summary>
    public Actor GetFirstForwardActor(Actor instigator, Vector3 point, Vector3 direction, float minDistance, float maxDistance, Actor.ActorClan clan)
    {
        if (m_Agents.Count == 0)
        {
            return null;
        }

        Actor result = null;
        for (int i = m_Agents.Count - 1; i >= 0; i--)
        {
            var agent = m_Agents[i];

            if(agent == null)
            {
                continue;
            }

            if (agent.Clan != clan)
            {
                continue;
            }

            // An agent exactly at point gives a zero vector, so its dot product is 0 and it still
            // reaches the distance check.
            var toAgent = (agent.Transform.position - point).normalized;
            var dot = Vector3.Dot(toAgent, direction);

            if (dot < 0)
            {
                continue;
            }

            if (CheckDistance(point, agent.Transform.position, minDistance, maxDistance))
            {
                // The first match is taken, and later matches replace it only if strictly closer,
                // so on a tie the agent at the higher list index wins.
                if (result == null)
                {
                    result = agent;
                }
                else if(Vector2.SqrMagnitude(result.Transform.position - point) > Vector2.SqrMagnitude(agent.Transform.position - point))
                {
                    result = agent;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Adds to toFill every living agent with the requested hostility whose position lies inside a
    /// triangle. The triangle's apex is at the instigator, and its other corners are length units
    /// along forward, rotated by plus and minus angle around z. Results are appended in reverse
    /// list order, not sorted by distance, and toFill is not cleared first. Example: angle 30 and
    /// length 10 for a friendly instigator place the corners at about (8.66, ±5) relative to it.
    /// </summary>
    public List<Agent> GetNearestForwardAgentsInConus(Actor instigator, bool hostile, ref List<Agent> toFill, float angle, float length)
    {
        // Forward depends only on clan: friendly actors look along +x and all others along -x.
        Vector3 forward = instigator.Clan == Actor.ActorClan.Friendly ? Vector3.right : -Vector3.right;

        var nearPoint = forward * length;

        Vector3 leftPoint = Quaternion.AngleAxis(angle, Vector3.forward) * nearPoint;
        Vector3 rightPoint = Quaternion.AngleAxis(angle, -Vector3.forward) * nearPoint;

        var pov = instigator.Transform.position;
        var left = pov + leftPoint;
        var right = pov + rightPoint;

        for (int i = m_Agents.Count - 1; i >= 0; i--)
        {
            var agent = m_Agents[i];

            if(agent == instigator)
            {
                continue;
            }

            if(instigator.IsHostile(agent) != hostile)
            {
                continue;
            }

            if(agent.IsDead)
            {
                continue;
            }

            if(!MathHelpers.PointInsideTriangle2D(agent.Transform.position, pov, left, right))
            {
                continue;
            }

            toFill.Add(agent);
        }

        return toFill;
    }

    /// <summary>
    /// Appends to toFill up to searchedCount of the nearest living agents with the requested
    /// hostility in front of the instigator, nearest first. At most PRIORIZED_AGENTS_SIZE can be
    /// returned.
    /// </summary>
    public List<Agent> GetNearestForwardAgents(Actor instigator, bool hostile, ref List<Agent> toFill, int searchedCount)
    {
        Vector3 forward = instigator.Clan == Actor.ActorClan.Friendly ? Vector3.right : -Vector3.right;

        for (int i = m_Agents.Count - 1; i >= 0; i--)
        {
            var agent = m_Agents[i];

            if (agent == instigator)
            {
                continue;
            }

            if (instigator.IsHostile(agent) != hostile)
            {
                continue;
            }

            if (agent.IsDead)
            {
                continue;
            }

            var toAgent = agent.Transform.position - instigator.Transform.position;
            // The Vector3 arguments convert to Vector2, so only x and y count in the facing test.
            var dot = Vector2.Dot(forward, toAgent.normalized);

            if(dot < SEARCH_TRESHOLD)
            {
                continue;
            }
            // Squared distance is enough here because candidates are only compared with each
            // other.
            var sqrDistance = toAgent.sqrMagnitude;

            //  fill up to PRIORIZED_AGENTS_SIZE elements:
            if (m_PriorizedAgents.Count < PRIORIZED_AGENTS_SIZE)
            {
                m_PriorizedAgents.Add(new PriorizedAgent(agent, sqrDistance));
            }
            //  the list is full:
            else
            {
                // Once the buffer is full, sorting puts the farthest candidate last. A new agent
                // replaces it only if closer; e.g. with a farthest squared distance of 25, an
                // agent at 16 replaces it and one at 30 is dropped.
                m_PriorizedAgents.Sort(PriorizedAgent.PriorityComparer);

                var worst = m_PriorizedAgents.Count - 1;

                if(sqrDistance < m_PriorizedAgents[worst].Distance)
                {
                    m_PriorizedAgents[worst].Agent = agent;
                    m_PriorizedAgents[worst].Distance = sqrDistance;
                }
            }
        }

        //  sort and pass the nearest searchedCount:
        m_PriorizedAgents.Sort(PriorizedAgent.PriorityComparer);
        for (int count = m_PriorizedAgents.Count, k = 0; k < count && k < searchedCount; k++)
        {
            toFill.Add(m_PriorizedAgents[k].Agent);
        }

        // Emptied so the next call, which shares this field, starts with no candidates.
        m_PriorizedAgents.Clear();

        return toFill;
    }

    /// <summary>
    /// Inclusive on both ends; Vector3 arguments lose their z when converted to Vector2.
    /// </summary>
    bool CheckDistance(Vector2 first, Vector2 second, float minDistance, float maxDistance)
    {
        var magnitude = Vector2.Distance(first, second);

        return magnitude >= minDistance && magnitude <= maxDistance;
    }

    #region INTO / OUTRO

    /// <summary>
    /// Moves the player from its current position towards Markers.PlayerStartPos over FlyInTime
    /// seconds. The loop stops once progress reaches 0.85, so the last position set is about 85% of
    /// the way along. If FlyInTime is zero, progress is NaN, the comparison fails and the loop is
    /// skipped.
    /// </summary>
    IEnumerator FlyInPlayer()
    {
        m_Player.BodyControllStollen = true;
        BackgroundInfiniteMover.Active = false;

        Vector3 startPosition = m_Player.Transform.position;
        float currentTime = 0f;
        float progress = currentTime / m_Player._Stats.FlyInTime;

        while (progress < 0.85f)
        {
            m_Player.Transform.position = Vector3.Lerp(startPosition, Markers.PlayerStartPos, progress);

            yield return null;
            currentTime += Time.deltaTime;
            progress = currentTime / m_Player._Stats.FlyInTime;
        }

        m_Player.BodyControllStollen = false;

        // The mission music starts only when a mission is set.
        if (Game.CurrentMission != null)
        {
            Singleton<AudioManager>.Instance.PlayMusicTheme(Game.CurrentMission.Music);
        }

        BackgroundInfiniteMover.Active = true;
    }
    /// <summary>
    /// Accelerates the player along +x in world space from speed 1 by 8 units per second squared
    /// until it passes MaxFlyOutSpeed. Meanwhile it moves vertically towards the start marker's
    /// height at twice that speed. The loop ends only when PlayerKilled clears m_Player.
    /// </summary>
    IEnumerator FlyOutPlayerCorutine()
    {
        BackgroundInfiniteMover.Active = false;
        m_Player.HandleColliders(false);
        m_Player.BodyControllStollen = true;

        float currentSpeed = 1;
        while(m_Player != null)
        {
            //  perform acceleration:
            if(currentSpeed < m_Player._Stats.MaxFlyOutSpeed)
            {
                currentSpeed += 8.0f * Time.deltaTime; 
            }

            // The vertical move stops within 0.1 of the marker's height; e.g. 2 units below it at
            // speed 5 and a 0.02 s frame, the player rises 0.2 that frame.
            float YOffset = Markers.PlayerStartPos.y - m_Player.Transform.position.y;
            float YMovement;
            if (Mathf.Abs(YOffset) > 0.1)
            {
                int directionCoef = YOffset > 0 ? 1 : -1;
                YMovement = directionCoef * 2 * currentSpeed * Time.deltaTime;
            }
            else
            {
                YMovement = 0;
            }

            m_Player.Transform.Translate(currentSpeed * Time.deltaTime, YMovement, 0, Space.World);
            
            yield return null;
        }
    }

    #endregion
        
    /// <summary>
    /// Clearing m_Player stops Update's actor loop and ends the fly-out coroutine on its next
    /// frame.
    /// </summary>
    void PlayerKilled(Agent.DeathType type, Agent agent)
    {
        BackgroundInfiniteMover.Active = false;

        if (m_Player != null)
        {
            m_Player.OnKilled -= PlayerKilled;
        }

        m_Player = null;
    }

    #region EFFECTS

    void ApplyItemsVisulas()
    {
        ApplyWeaponVisual();
        ApplyRobeVisuals();
        ApplyCapeVisulas();
    }

    void ApplyRobeVisuals()
    {
        // Looks up the robe renderer by the child path Root/neck under the player.
        var robe = m_Player.Transform.Find("Root/neck");
        var robeRenderer = robe.GetComponent<Renderer>();

        // Falls back to the renderer's current texture when no robe or robe texture is equipped.
        var texture = Game.User.Equip.Robe != null && Game.User.Equip.Robe.FlightTexture != null ? 
            Game.User.Equip.Robe.FlightTexture : robeRenderer.material.mainTexture ;

        // Instantiate makes a copy, so the pixel edits below do not alter the source texture
        // asset.
        var newTexture = (Instantiate(texture) as Texture2D);
        robeRenderer.material.mainTexture = newTexture;
        
        var color = Game.User.Equip.Robe != null ? Game.User.Equip.Robe.FlightColor : Color.clear;
        // Color.clear stands for no robe colour, and LuciaDefaultColor is used instead.
        color = color != Color.clear ? color : LuciaDefaultColor;
        for (int y = 0; y < newTexture.height; y++)
        {
            for (int x = 0; x < newTexture.width; x++)
            {
                Color col = newTexture.GetPixel(x, y);               
                // Nearly opaque pixels are tinted brighter, e.g. RGB (0.2, 0.2, 0.2) times 3 times
                // (1, 0.5, 0.5) gives (0.6, 0.3, 0.3). Other pixels keep their RGB and become
                // fully opaque.
                if (col.a > 0.95f)
                {
                    newTexture.SetPixel(x, y, col * 3f * color);
                }
                else
                {
                    col.a = 1;
                    newTexture.SetPixel(x, y, col);
                }
            } 
        }
        // Uploads the edited pixels to the GPU; without this the changes are not shown.
        newTexture.Apply();
    }

    void ApplyWeaponVisual()
    {
        // Without a weapon, the existing weapon sprite is left unchanged.
        if(Game.User.Equip.Weapon == null)
        {
            return;
        }

        var weaponVisual = GameObject.Find("WeaponVisual");
        var weaponRenderer = weaponVisual != null ? weaponVisual.GetComponent<SpriteRenderer>() : null;

        if (weaponRenderer != null)
        {
            weaponRenderer.sprite = Game.User.Equip.Weapon.ItemSprite;
        }
    }

    void ApplyCapeVisulas()
    {
        var hood = GameObject.Find("Hood");
        // The hood object is shown only while a cape is equipped.
        hood.SetActive(!(Game.User.Equip.Cape == null));

        if (Game.User.Equip.Cape == null)
        {
            return;
        }

        var hoodRenderer = hood.GetComponent<Renderer>();

        var texture = Game.User.Equip.Cape != null && Game.User.Equip.Cape.FlightTexture != null ?
            Game.User.Equip.Cape.FlightTexture : hoodRenderer.material.mainTexture;

        var newTexture = (Instantiate(texture) as Texture2D);
        hoodRenderer.material.mainTexture = newTexture;

        // Unlike the robe, the cape has no default colour to fall back on.
        var color = Game.User.Equip.Cape.FlightColor;
        for (int y = 0; y < newTexture.height; y++)
        {
            for (int x = 0; x < newTexture.width; x++)
            {
                Color col = newTexture.GetPixel(x, y);
                // Pure opaque black pixels are left untouched, and every other pixel is tinted.
                if (col == Color.black)
                {
                    continue;
                }
                newTexture.SetPixel(x, y, col * 3f * color);
            }
        }
        newTexture.Apply();
    }
    #endregion
}
