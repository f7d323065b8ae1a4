/*
 * A timed elixir for the player. Player must be set before ActivateItem runs. Activation adds HP
 * once, raises the weapon's damage by a flat bonus plus a percentage of the weapon settings'
 * damage, turns EffectDuration into an end time, and starts ticking. Update ticks once per second
 * of level time, setting light charge and per-clan mana from EffectValues. When the tick time
 * passes the end time, Update removes the damage bonus and deactivates.
 */
using UnityEngine;


public class ElixirEffect : MonoBehaviour, IActorItem
{
    [HideInInspector]
    public BonusValues EffectValues;
    public float EffectDuration;

    [SerializeField]
    private AudioClip m_ElixirSound;

    private float m_NextEffectApplication = 0;

    private WeaponBase m_Weapon;


    private bool m_Active = false;
    /// <summary>
    /// Keeps the exact bonus that was added, so the same amount is subtracted when the effect ends.
    /// </summary>
    private BonusValues m_AppliedEffect = new BonusValues();

    #region IActorItem Members

    void IActorItem.ActivateItem()
    {
        if (Player == null)
        {
            return;
        }
        if (EffectValues == null)
        {
            return;
        }

        Player.Health += EffectValues.BaseVals.HP;

        m_AppliedEffect.Damage.All = EffectValues.Damage.All;
        // A flat bonus of 5, plus 25 percent of a weapon damage of 40, gives 5 + 10 = 15.
        m_AppliedEffect.Damage.All += Player.m_WeaponSettings.Damage * EffectValues.DamagePercent.All * .01f;

        if (this.Player.Weapon != null)
        {
            Player.Weapon.m_WeaponData.Damage += m_AppliedEffect.Damage.All;
        }

        // The first tick happens as soon as level time passes the activation time.
        m_NextEffectApplication = Time.timeSinceLevelLoad;
        // EffectDuration now holds an end time: a duration of 10 activated at time 30 becomes 40.
        this.EffectDuration += Time.timeSinceLevelLoad;
        AudioManager.Instance.PlayOneShot(m_ElixirSound);
        m_Active = true;
    }

    void IActorItem.DeactivateItem()
    {
        // Deactivation only stops ticking; the damage bonus is removed in Update.
        m_Active = false;
    }

    void IActorItem.EnableItem()
    {
    }

    void IActorItem.DisableItem()
    {
    }

    #endregion

    #region Properties

    public Player Player { get; set; }

    #endregion

    void Update()
    {
        if (m_Active == false)
        {
            return;
        }
        if (Time.timeSinceLevelLoad > m_NextEffectApplication)
        {
            // The tick time advances by 1 second, so at most one tick happens per frame.
            m_NextEffectApplication++;
            this.TickEffect();
        }
        // With an end time of 40 starting from 30, ticks run until the tick time reaches 41, which
        // gives 11 ticks.
        if (m_NextEffectApplication > this.EffectDuration)
        {
            if (Player.Weapon != null)
            {
                Player.Weapon.m_WeaponData.Damage -= m_AppliedEffect.Damage.All;
            }
            (this as IActorItem).DeactivateItem();
        }
    }

    void TickEffect()
    {
        // The light charge is assigned, not added, on every tick.
        this.Player.LightCharge = EffectValues.BaseVals.LightCharge;
        this.Player.SetMana(E_FireFlyClan.Blue, EffectValues.SpellRegen.All + EffectValues.SpellRegen.BlueClan);
        this.Player.SetMana(E_FireFlyClan.Cyan, EffectValues.SpellRegen.All + EffectValues.SpellRegen.CyanClan);
        this.Player.SetMana(E_FireFlyClan.Green, EffectValues.SpellRegen.All + EffectValues.SpellRegen.GreenClan);
        this.Player.SetMana(E_FireFlyClan.Purple, EffectValues.SpellRegen.All + EffectValues.SpellRegen.PrupleClan);
        this.Player.SetMana(E_FireFlyClan.Red, EffectValues.SpellRegen.All + EffectValues.SpellRegen.RedClan);
        this.Player.SetMana(E_FireFlyClan.Yellow, EffectValues.SpellRegen.All + EffectValues.SpellRegen.YellowClan);
    }
}
