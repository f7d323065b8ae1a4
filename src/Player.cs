/*
 * Drives the player agent each frame. Unless body control is stolen or the player is dead,
 * OnUpdate moves it from ascend and descend input with a sine sway, regenerates light charge, and
 * handles fire, elixir and spell input. Up to four spell slots are filled at Awake from the
 * current mission's two spell clans. Spells are paid from per-clan mana pools, which grow when
 * firefly drops are picked up. Picked-up followers take one of three wingman anchors and give it
 * back when they die. OnEnter and OnLeave subscribe and unsubscribe the pickup handler and enable
 * or disable the spell items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public sealed class Player : Agent {

    [System.Serializable]
    public class SpellSlot 
    {
        public Actor SpellPrefab;

        public float SpellCost = 25f;
        public float SpellCooldown = 3.0f;
    }

    [System.Serializable]
    public class PlayerStats
    {
        [Range(1f, 100f)]
        public float Nimbleness;
        public SpellSlot[] ManualSpells;

        public float FlyInTime = 1f;
        public float MaxFlyOutSpeed = 5f;

        public float LightChargeRegeneration = 1f;
        public float ManaFireflyCollection = 25f;
    }

    public PlayerStats _Stats;

    /// <summary>
    /// Cap and acceleration for ascending; each frame the acceleration is also multiplied by
    /// Nimbleness.
    /// </summary>
    public float _AccendSpeed = 4;
    public float _AccendAcceleration = 16;
    public float _DecendSpeed = 1.5f;
    public float _DecendAcceleration = 16;

    /// <summary>
    /// Amplitudes and frequency factors of the sine sway that Glide adds on top of the flight
    /// position.
    /// </summary>
    private float _GlideHeight = 0.2f;
    private float _GlideWidth = 0.2f;
    private float _GlideSpeedHorizontal = 2.5f;
    private float _GlideSpeedVertical = 1f;

    /// <summary>
    /// Input-driven position without the sway; the transform receives this plus the glide offset.
    /// </summary>
    private Vector2 _RefernecePostion;
    private float _CurrentAccendSpeed;
    private float _CurrentDecendSpeed;

    private const int SPELL_SLOTS = 4;
    public const float MAX_MANA = 100;
    public const float ELIXIR_EFFECT_DURAION = 3f;
    /// <summary>
    /// While set, OnUpdate skips all movement and input. Clearing it resyncs the reference position
    /// to the transform, so flight resumes from where the body was moved.
    /// </summary>
    private bool m_BodyControllStolled;
    public bool BodyControllStollen
    {
        get { return m_BodyControllStolled; }
        set { SetBodyControlStolen(value); }
    }

    private Vector2 _GlidePosition;
    private float _GlideFactorHorizontal = 0;
    private float _GlideFactorVectical = 0;

    public const float MAX_LIGHTCHARGE = 10f;
    /// <summary>
    /// Setting LightCharge adds the given value to the current charge and clamps the result to
    /// 0..MAX_LIGHTCHARGE instead of replacing the charge.
    /// </summary>
    private float m_LightCharge = MAX_LIGHTCHARGE;
    public float LightCharge
    {
        get { return m_LightCharge; }
        set { SetLightCharge(value); }
    }

    private float m_LastLightChargeRegenTime;

    /// <summary>
    /// One mana value per E_FireFlyClan, addressed by the enum's integer value and kept in
    /// 0..MAX_MANA by SetMana.
    /// </summary>
    private List<float> m_SpellManaPool;

    public ElixirManager ElixirManager { get; private set; }
    private ManualSpell[] m_ManualSpells;

    /// <summary>
    /// One wingman slot: a child object at a fixed offset from the player, plus the follower
    /// occupying it. The object is rebuilt on access if it has been destroyed.
    /// </summary>
    private sealed class WingmanAnchor
    {
        private GameObject m_AnchorObject;
        private Transform m_Parent;
        private Vector3 m_Offset;
        public GameObject AnchorObject
        {
            get { return CheckAnchor(); }
        }

        public bool IsFree
        {
            get { return (AssignedFollower == null); }
        }

        public Follower AssignedFollower { get; set; }

        public WingmanAnchor(Vector3 offset, Transform parent)
        {
            this.m_Offset = offset;
            this.m_Parent = parent;
            this.AssignedFollower = null;

            CreateAnchor();
        }

        private GameObject CheckAnchor() 
        {
            // Unity's overloaded null check is also true for a destroyed GameObject, so a
            // destroyed anchor is recreated with the same parent and offset.
            if (m_AnchorObject == null)
            {
                CreateAnchor();
            }

            return m_AnchorObject;
        }

        private void CreateAnchor()
        {
            m_AnchorObject = new GameObject("WingmanAnchor");
            m_AnchorObject.transform.SetParent(m_Parent);
            m_AnchorObject.transform.localPosition = m_Offset;
            m_AnchorObject.transform.localScale = Vector3.one;
            m_AnchorObject.transform.localRotation = Quaternion.identity;
        }
    }

    private const int MAX_WINGMANS = 3;
    private List<WingmanAnchor> m_WingmansPositions = new List<WingmanAnchor>(MAX_WINGMANS);

    #region Flight

    private Material m_MainSkin;

    private Coroutine m_ElixirEffectCoroutine;

    #endregion

    #region Actor Callbacks

    protected override void Awake()
    {
        // The equipped weapon prefab is set before base.Awake, and a debug override, when present,
        // replaces it.
        if (Game.User.Equip.Weapon != null && Game.User.Equip.Weapon.Prefab != null)
        {
            m_WeaponSettings.WeaponPrefab = Game.User.Equip.Weapon.Prefab;
        }
        if (FlightDebugController.LuciaWeaponOverride != null)
        {
            m_WeaponSettings.WeaponPrefab = FlightDebugController.LuciaWeaponOverride;
        }

        base.Awake();

        IsPlayer = true;
        Clan = ActorClan.Friendly;
        // Runs after base.Awake and before the spells are created.
        ApplyItemsModificators();

        this.ElixirManager = GetComponent<ElixirManager>();

        m_ManualSpells = new ManualSpell[SPELL_SLOTS];
        // The first clan fills slots 0 and 1 and the second fills slots 2 and 3; without a current
        // mission every slot stays null.
        if (Game.CurrentMission != null)
        {
            SetupSpells( Game.CurrentMission.FirstSpellClan, 0);
            SetupSpells( Game.CurrentMission.SecondSpellClan, 2);
        }
        // Entries are addressed by casting the clan to int, so the clan values are taken to run
        // from 0 to count minus 1.
        int numClans = Enum.GetValues(typeof(E_FireFlyClan)).Length;
        m_SpellManaPool = new List<float>(numClans);
        for (int i = 0; i < numClans; i++)
        {
            m_SpellManaPool.Add(0);
            Game.Spells.GetSpells((E_FireFlyClan)i);
        }

        // Reading .material gives the renderer its own material instance, so rim and color changes
        // affect only this player.
        m_MainSkin = m_MainRenderer.material;
        m_MainSkin.SetFloat("_Rim", 0);
        m_MainSkin.SetColor("_Color", Color.white);

        // Three anchors for MAX_WINGMANS, all at negative x, at upper, middle and lower heights.
        m_WingmansPositions.Add( new WingmanAnchor( new Vector3(-0.7f, +1.2f), this.Transform ) );
        m_WingmansPositions.Add( new WingmanAnchor( new Vector3(-1.2f, +0.3f), this.Transform ) );
        m_WingmansPositions.Add( new WingmanAnchor( new Vector3(-0.7f, -1.1f), this.Transform ) );
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // Flight runs before firing, elixirs and spells, and none of them runs while body control
        // is stolen or the player is dead.
        if (BodyControllStollen)
        {
            return;
        }

        if (IsDead)
        {
            return;
        }
        
        CalculateFlight();

        SolveLightRegeneration();

        SolveFiring();

        SolveElixirs();

        SolveSpellCasting();
    }
    #endregion

    #region Pooling
    public override void OnEnter()
    {
        base.OnEnter();

        HandleRenderers(true);

        float now = Time.timeSinceLevelLoad;
        m_LastLightChargeRegenTime = now;

        for (int i = 0; i < m_ManualSpells.Length; i++)
        {
            if (m_ManualSpells[i] == null)
            {
                continue;
            }
            // Backdating the last activation by the cooldown makes every spell castable at once,
            // subject to mana.
            m_ManualSpells[i].LastActivationTime = now - m_ManualSpells[i].Cooldown;
            m_ManualSpells[i].Spell.EnableItem();
        }

        // Subscribed here and removed in OnLeave, so pooled re-entries do not stack duplicate
        // handlers.
        Drop.OnPickuUp += FireFlyPickedUp;
    }

    public override void OnLeave()
    {
        Drop.OnPickuUp -= FireFlyPickedUp;
        
        // Cuts a running elixir effect short and restores the default rim and color, because the
        // coroutine's own reset at its end will not run.
        if (m_ElixirEffectCoroutine != null)
        {
            StopCoroutine(m_ElixirEffectCoroutine);
            m_ElixirEffectCoroutine = null;
            m_MainSkin.SetFloat("_Rim", 0f);
            m_MainSkin.SetColor("_Color", Color.white);
        }

        if (m_ManualSpells[0] != null) m_ManualSpells[0].Spell.DisableItem();
        if (m_ManualSpells[1] != null) m_ManualSpells[1].Spell.DisableItem();
        if (m_ManualSpells[2] != null) m_ManualSpells[2].Spell.DisableItem();
        if (m_ManualSpells[3] != null) m_ManualSpells[3].Spell.DisableItem();

        base.OnLeave();
    }

    public override void TakeDamage(float damage)
    {
        if (FlightDebugController.PlayerInvencible)
        {
            return;
        }
        base.TakeDamage(damage);
    }

    public override void Kill()
    {
        // On death the spells are deactivated, not disabled; disabling happens in OnLeave.
        for (int i = m_ManualSpells.Length -1; i >= 0; i--)
        {
            if (m_ManualSpells[i] != null)
            {
                m_ManualSpells[i].Spell.DeactivateItem();
            }
        }

        base.Kill();
    }
    #endregion

    #region Player Specific Funktionality

    public ManualSpell GetSpell( int slot )
    {
        // Returns null for an empty slot; unlike CanCastSpell it does no range check, so the
        // caller must pass 0 to 3.
        return m_ManualSpells[slot];
    }

    public bool CanCastSpell (int slot)
    {
        if (slot < 0 || slot >= SPELL_SLOTS)
        {
            return false;
        }

        ManualSpell spell = m_ManualSpells[slot];

        if (spell == null)
        {
            return false;
        }

        float now = Time.timeSinceLevelLoad;

        // Example: with cooldown 3, a last cast at 10.0 and now 12.5, the elapsed 2.5 is below 3,
        // so the spell cannot be cast even with enough mana.
        if ((now - spell.LastActivationTime) >= spell.Cooldown && m_SpellManaPool[spell.Tribe] >= spell.Cost)
        {
            return true;
        }

        return false;
    }

    public void CastSpell (int slot)
    {
        if (IsDead)
        {
            return;
        }
        if (!CanCastSpell(slot))
        {
            return;
        }

        ManualSpell spell = m_ManualSpells[slot];
        
        // Mana is deducted and the timestamp set before activation, so the cast counts even when
        // the item ignores it, as FrostWind does while still active.
        m_SpellManaPool[spell.Tribe] -= spell.Cost;

        spell.LastActivationTime = Time.timeSinceLevelLoad;
        
        spell.Spell.ActivateItem();


        if (OnCastSpell != null)
        {
            OnCastSpell(this, (E_FireFlyClan)spell.Tribe);
        }
    }

    public float GetMana (E_FireFlyClan tribe)
    {
        return m_SpellManaPool[(int)tribe];
    }

    public void SetMana (E_FireFlyClan tribe, float value)
    {
        int index = (int)tribe;
        // Adds the value instead of replacing the pool and clamps it to 0..MAX_MANA: 90 plus 25
        // gives 100, and a negative value subtracts.
        m_SpellManaPool[index] = Mathf.Clamp(m_SpellManaPool[index] + value, 0, MAX_MANA);
    }

    internal void FollowerCollected(E_FireFlyClan clan )
    {
        SetMana(clan, _Stats.ManaFireflyCollection);
    }

    #endregion

    #region Private Methods

    public class ManualSpell
    {
        /// <summary>
        /// Pairs a spell item with its clan index, mana cost, cooldown and source data; only
        /// LastActivationTime changes after creation.
        /// </summary>
        public ManualSpell (IActorItem spell, int tribe, float cost, float cooldown, SpellData.Spell referencedSpell)
        {
            this.Spell = spell;
            this.LastActivationTime = 0;
            this.Tribe = tribe;
            this.Cost = cost;
            this.Cooldown = cooldown;
            this.ReferencedSpell = referencedSpell;
        }

        private ManualSpell(){}

        public IActorItem Spell { get; private set; }
        public int Tribe { get; private set; }
        public float Cost { get; private set; }
        public float Cooldown { get; private set; }
        public float LastActivationTime { get; set; }

        public SpellData.Spell ReferencedSpell { get; private set; }
    }


    private void CalculateFlight ()
    {
        // Starts from the reference position, so the previous frame's sway does not accumulate.
        Vector2 newPosition = _RefernecePostion;
        if (FlightController.InputManager.PlayerStartAccend)
        {
            // Speed restarts from zero on each new press, so every ascent ramps up again.
            _CurrentAccendSpeed = 0;
        }
        if (FlightController.InputManager.PlayerAccend)
        {
            // Example with Nimbleness 1 and a 0.02 s frame: speed grows by 16 * 1 * 0.02 = 0.32
            // per frame and reaches the cap of 4 on the 13th frame.
            _CurrentAccendSpeed += _AccendAcceleration * _Stats.Nimbleness * Time.deltaTime;
            _CurrentAccendSpeed = Mathf.Min(_CurrentAccendSpeed, _AccendSpeed);
            newPosition.y += _CurrentAccendSpeed * Time.deltaTime;
        }
        
        if (FlightController.InputManager.PlayerStartDecend)
        {
            _CurrentDecendSpeed = 0;
        }
        if (FlightController.InputManager.PlayerDecend)
        {
            _CurrentDecendSpeed += _DecendAcceleration * _Stats.Nimbleness * Time.deltaTime;
            _CurrentDecendSpeed = Mathf.Min(_CurrentDecendSpeed, _DecendSpeed);
            newPosition.y -= _CurrentDecendSpeed * Time.deltaTime;
        }

        // Clamping happens before the sway is added, so the drawn position can lie up to the glide
        // amplitude outside the clamped area.
        FlightController.App.ClampToGameplayScreen3D( ref newPosition );

        _RefernecePostion = newPosition;

        Glide(ref newPosition);

        m_Transform.position = newPosition;
    }

    private void Glide (ref Vector2 position)
    {
        // Horizontal sway runs all the time; with the default width, x swings between -0.2 and
        // +0.2.
        _GlideFactorHorizontal += Time.deltaTime * _GlideSpeedHorizontal;
        _GlidePosition.x = Mathf.Sin(_GlideFactorHorizontal) * _GlideWidth;

        // Vertical sway only advances while descending; at other times its last offset is kept.
        if (FlightController.InputManager.PlayerDecend)
        {
            _GlideFactorVectical += Time.deltaTime * _GlideSpeedVertical;
            _GlidePosition.y = Mathf.Sin(_GlideFactorVectical * _GlideSpeedVertical) * _GlideHeight;
        }
        // On starting an ascent the vertical offset is folded into the reference position and then
        // zeroed, so the player does not jump when the sway is removed.
        if (FlightController.InputManager.PlayerStartAccend)
        {
            _RefernecePostion.y += _GlidePosition.y;
            position.y += _GlidePosition.y;
            _GlideFactorVectical = 0;
            _GlidePosition.y = 0;
        }

        position = position + _GlidePosition;
    }

    private void ApplyItemsModificators ()
    {
        BonusValues stats = Game.User.GetUserStats();

        // Bonus HP raises both the starting hit points and the current Health, and bonus rate of
        // fire is added to the weapon settings.
        m_InnerData.StartHitPoints += stats.BaseVals.HP;
        Health = m_InnerData.StartHitPoints;
        m_WeaponSettings.RateOfFire += stats.BaseVals.RateOfFire;

        if (stats.BaseVals.HPRegen > 0f) {
            StartCoroutine( RegenrateHealth(stats.BaseVals.HPRegen) );
        }
    }

    /// <summary>
    /// Adds one health each time the accumulated time exceeds delayForOneHealth; a value of 2 gives
    /// about one point every 2 s. It loops until the coroutine is stopped.
    /// </summary>
    private IEnumerator RegenrateHealth(float delayForOneHealth)
    {
        float currTime = 0f;
        while (true)
        {
            currTime += Time.deltaTime;

            if (currTime > delayForOneHealth)
            {
                Health++;
                currTime = 0f;
            }

            yield return null;
        }
    }

    private void SetBodyControlStolen (bool value)
    {
        m_BodyControllStolled = value;

        if (!value)
        {
            // Flight resumes from wherever the transform was moved while control was stolen.
            _RefernecePostion = m_Transform.position;
        }
    }

    private void SolveFiring()
    {
        //Fire
        if (FlightController.InputManager.PlayerFireDown)
        {
            // Pressing fire starts firing and releasing stops it; between those two frames the
            // weapon keeps its own firing state.
            StartFiring(0f);
        }
        if (FlightController.InputManager.PlayerFireUp)
        {
            StopFiring();
        }
    }

    private void SolveSpellCasting()
    {
        if (FlightController.InputManager.Spell1Down)
        {
            CastSpell(0);
        }
        if (FlightController.InputManager.Spell2Down)
        {
            CastSpell(1);
        }
        if (FlightController.InputManager.Spell3Down)
        {
            CastSpell(2);
        }
        if (FlightController.InputManager.Spell4Down)
        {
            CastSpell(3);
        }
    }

    private void SolveLightRegeneration()
    {
        float now = Time.timeSinceLevelLoad;
        float lightChargeDelay = _Stats.LightChargeRegeneration;
        // Adds one light charge per LightChargeRegeneration seconds; since the setter adds, growth
        // only stops at MAX_LIGHTCHARGE through the clamp.
        if ((now - m_LastLightChargeRegenTime) >= lightChargeDelay)
        {
            LightCharge = 1;
            m_LastLightChargeRegenTime = now;
        }
    }

    private void SolveElixirs()
    {
        if (this.ElixirManager == null)
        {
            return;
        }
        
        if ( FlightController.InputManager.Elixir1Down)
        {
            this.ElixirManager.ConsumeElixir(0);
        }
        if ( FlightController.InputManager.Elixir2Down)
        {
            this.ElixirManager.ConsumeElixir(1);
        }
    }

    /// <summary>
    /// Runs for ELIXIR_EFFECT_DURAION seconds in three phases. From 0 to 1.5 s the rim fades up to
    /// 1 and the color moves toward inColor; it then holds until 2.1 s and fades back to white with
    /// rim 0 by 3 s. At 0.75 s, for example, progress is 0.5, so the rim is 0.5 and the color is
    /// halfway.
    /// </summary>
    private IEnumerator DoDrinkEffect ( Color inColor)
    {
        float startTime = Time.timeSinceLevelLoad;
        // Fades from the current skin color, so a restarted effect continues from wherever the
        // interrupted one left off.
        Color startColor = m_MainSkin.GetColor("_Color");
        while ( (Time.timeSinceLevelLoad - startTime) < ELIXIR_EFFECT_DURAION)
        {
            float time = (Time.timeSinceLevelLoad - startTime); 
            float rimValue = 0f;
            Color effectColor = Color.white;
            if (time < 1.5f)
            {
                float progress = (time / 1.50f);
                rimValue = Mathf.Lerp(0f,1f,progress);
                effectColor.r = Mathf.Lerp(startColor.r, inColor.r, progress);
                effectColor.g = Mathf.Lerp(startColor.g, inColor.g, progress);
                effectColor.b = Mathf.Lerp(startColor.b, inColor.b, progress);
            }
            else if (time < 2.1f)
            {
                rimValue = 1f;
                effectColor = inColor;
            }
            else
            {
                float progress = ((time-2.10f) / 0.90f);
                rimValue = Mathf.Lerp(1f,0f,progress);
                effectColor.r = Mathf.Lerp(inColor.r, 1f, progress);
                effectColor.g = Mathf.Lerp(inColor.g, 1f, progress);
                effectColor.b = Mathf.Lerp(inColor.b, 1f, progress);
            }

            m_MainSkin.SetFloat("_Rim", rimValue);
            m_MainSkin.SetColor("_Color", effectColor);

            yield return null;
        }

        // After the loop the defaults are set exactly, since the last frame usually stops short of
        // full progress.
        m_MainSkin.SetFloat("_Rim", 0f);
        m_MainSkin.SetColor("_Color", Color.white);
        m_ElixirEffectCoroutine = null;
    }

    private void SetLightCharge(float value)
    {
        m_LightCharge = Mathf.Clamp(m_LightCharge + value ,0f, MAX_LIGHTCHARGE);
    }

    // Wingmen Handling

    private void FireFlyPickedUp ( Drop drop)
    {
        // Only firefly drops matter; any other drop type is ignored.
        DropFireFly fireflyDrop = drop as DropFireFly;
        
        if (fireflyDrop == null) {
            return;
        }
        
        // Mana is credited before the anchor check, so a pickup with all three anchors taken still
        // adds mana but attaches no follower.
        FollowerCollected(fireflyDrop.FireflyClan);

        WingmanAnchor anchor = m_WingmansPositions.Find(item => item.IsFree);
        if (anchor == null)
        {
            return;
        }

        Follower follower = fireflyDrop.Follower;
        if (follower == null)
        {
            return;
        }
        anchor.AssignedFollower = follower;
        follower.Transform.SetParent(FlightController.ActorManager.Player.Transform);
        // The follower's death is hooked so that OnFollowerKilled can free this anchor and undo
        // the parenting.
        follower.OnKilled += OnFollowerKilled;
        Transform anchorTransform = anchor.AnchorObject.transform;
        follower.Transform.position = anchorTransform.position;
        follower.Leader = this;
        follower.Anchor = anchorTransform;
        follower.Burnin(true);
    }

    private void OnFollowerKilled(Agent.DeathType type, Agent agent)
    {
        // Finds the anchor by reference to the dead agent; if none matches, only an error is
        // logged and the rest of the cleanup still runs.
        WingmanAnchor anchor = m_WingmansPositions.Find( item => ( item.AssignedFollower == agent ));
        if (anchor == null)
        {
            Debug.LogError("something went wrong - follower [" + agent.name + "] is not assigned");
        }
        else
        {
            anchor.AssignedFollower = null;
        }

        agent.OnKilled -= OnFollowerKilled;

        Follower follower = agent as Follower;
        follower.Anchor = null;
        follower.Leader = null;
        // The follower goes back under the shared actor container when one exists; otherwise it
        // stays parented to the player.
        if (FlightController.ActorContainer != null)
        {
            follower.Transform.SetParent(FlightController.ActorContainer);
        }
    }

    #endregion

    #region Items

    private void SetupSpells (E_FireFlyClan clan, int startIndex)
    {
        List<SpellData.Spell> spells = Game.Spells.GetSpells (clan);
        // Counts only spells selected for flight and places at most two per clan, at startIndex
        // and startIndex + 1.
        int activeSpellIndx = 0;
        foreach ( SpellData.Spell spell in spells)
        {
            if (!spell.IsSelectedForFlight) {
                continue;
            }

            // Each spell is instantiated as a child of the player with the player's clan, and
            // weapon spells also get the player as their owner.
            Actor spellInstance = Instantiate( spell.GetCurrentSpellGO(), m_Transform.position, Quaternion.identity ).GetComponent<Actor>();
            spellInstance.Transform.parent = m_Transform;
            spellInstance.Clan = this.Clan;            
            if (spellInstance is WeaponBase) {
                (spellInstance as WeaponBase).Owner = this;
            }
            // Cost and cooldown are copied from GetCurrentSpell here, so the slot keeps the values
            // it had at setup.
            m_ManualSpells[startIndex + activeSpellIndx] = new ManualSpell((spellInstance as IActorItem), (int)clan, spell.GetCurrentSpell().ManaCost, spell.GetCurrentSpell().Cooldown, spell);
            activeSpellIndx += 1;
            if (activeSpellIndx==2)
            {
                break;
            }
        }
    }
    #endregion

    internal void ElixirConsumed(Color color)
    {
        // A new elixir restarts the color effect from the current skin color instead of running
        // two effects at once.
        if (m_ElixirEffectCoroutine != null)
        {
            StopCoroutine(m_ElixirEffectCoroutine);
        }
        m_ElixirEffectCoroutine = StartCoroutine(DoDrinkEffect(color));
    }
}
