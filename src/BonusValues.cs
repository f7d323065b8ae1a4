/*
 * Serializable container of additive stat bonuses, split into base stats, flat and percent weapon
 * damage, and flat, percent and regeneration spell values per clan. The + operators combine two
 * bonus sets field by field, so totals can be folded together. GetDisplayValues turns the nonzero
 * fields into key and text pairs, and ToString gives a multi-line dump. When either operand of a +
 * is null, the other operand is returned as the same object rather than a copy, so changing a sum
 * can change an input.
 */
using System.Text;
using System;
using System.Collections.Generic;


/// <summary>
/// Marked Serializable so it can be stored inside serialized assets and components, along with its
/// nested groups, which carry the same attribute.
/// </summary>
[Serializable]
public class BonusValues
{
    public BonusValues()
    {
    }

    /// <summary>
    /// Core stats: HP is a whole number, and the rest are floats.
    /// </summary>
    [Serializable]
    public class BaseValues
    {
        public BaseValues()
        {
        }

        public int HP;
        public float HPRegen;
        public float CriticalChance;
        public float RateOfFire;
        public float LightCharge;


        /// <summary>
        /// Lists nonzero HP, HPRegen, CriticalChance and LightCharge, one "Name:value" line each,
        /// so an all-zero set yields an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            if (HP != 0)
                builder.Append("HP:").Append(HP).Append("\n");

            if (HPRegen != 0f)
                builder.Append("HPRegen:").Append(HPRegen).Append("\n");

            if (CriticalChance != 0f)
                builder.Append("CriticalChance:").Append(CriticalChance).Append("\n");

            if (LightCharge != 0f)
                builder.Append("LightCharge:").Append(LightCharge).Append("\n");



            return builder.ToString();
        }

        /// <summary>
        /// Each field is summed separately: HP 10 and 5 with CriticalChance 0.1 and 0.05 gives HP
        /// 15 and CriticalChance 0.15.
        /// </summary>
        public static BaseValues operator +(BaseValues first, BaseValues second)
        {
            BaseValues retVal = new BaseValues();

            // Two nulls give a fresh all-zero set, so a sum is never null.
            if (first == null && second == null)
            {
                return retVal;
            }
            else if (first == null)
            {
                return second;
            }
            else if (second == null)
            {
                return first;
            }

            retVal.HP = first.HP + second.HP;
            retVal.HPRegen = first.HPRegen + second.HPRegen;
            retVal.CriticalChance = first.CriticalChance + second.CriticalChance;
            retVal.RateOfFire = first.RateOfFire + second.RateOfFire;
            retVal.LightCharge = first.LightCharge + second.LightCharge;

            return retVal;
        }
    }

    /// <summary>
    /// Damage bonuses split by damage kind plus an All value; BonusValues holds one instance for
    /// flat amounts and one for percentages.
    /// </summary>
    [Serializable]
    public class DamageSpecificValues
    {
        public DamageSpecificValues()
        {
        }

        /// <summary>
        /// All is a separate field, and this type never merges it into Normal or Explosive.
        /// </summary>
        public float All;
        public float Normal;
        public float Explosive;

        /// <summary>
        /// Uses the same nonzero-only line format as BaseValues.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            if (All != 0f)
                builder.Append("All:").Append(All).Append("\n");

            if (Normal != 0f)
                builder.Append("Normal:").Append(Normal).Append("\n");

            if (Explosive != 0f)
                builder.Append("Explosive:").Append(Explosive).Append("\n");


            return builder.ToString();
        }

        /// <summary>
        /// Follows the same null rules as the BaseValues sum, adding All, Normal and Explosive one
        /// by one.
        /// </summary>
        public static DamageSpecificValues operator +(DamageSpecificValues first, DamageSpecificValues second)
        {
            DamageSpecificValues retVal = new DamageSpecificValues();

            if (first == null && second == null)
            {
                return retVal;
            }
            else if (first == null)
            {
                return second;
            }
            else if (second == null)
            {
                return first;
            }

            retVal.All = first.All + second.All;
            retVal.Normal = first.Normal + second.Normal;
            retVal.Explosive = first.Explosive + second.Explosive;

            return retVal;
        }
    }

    /// <summary>
    /// Per-clan values plus an All entry, used for spell damage, spell damage percent and spell
    /// regeneration.
    /// </summary>
    [Serializable]
    public class ClanSpecificValues
    {
        public ClanSpecificValues()
        {
        }

        /// <summary>
        /// All is kept apart from the per-clan fields; neither ToString nor the sum folds it into
        /// them.
        /// </summary>
        public float All;
        public float RedClan;
        public float GreenClan;
        public float BlueClan;
        public float PrupleClan;
        public float CyanClan;
        public float YellowClan;

        /// <summary>
        /// Writes every nonzero field, including All, in declaration order.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            if (All != 0f)
                builder.Append("All:").Append(All).Append("\n");

            if (RedClan != 0f)
                builder.Append("RedClan:").Append(RedClan).Append("\n");

            if (GreenClan != 0f)
                builder.Append("GreenClan:").Append(GreenClan).Append("\n");

            if (BlueClan != 0f)
                builder.Append("BlueClan:").Append(BlueClan).Append("\n");

            if (PrupleClan != 0f)
                builder.Append("PrupleClan:").Append(PrupleClan).Append("\n");

            if (CyanClan != 0f)
                builder.Append("CyanClan:").Append(CyanClan).Append("\n");

            if (YellowClan != 0f)
                builder.Append("YellowClan:").Append(YellowClan).Append("\n");


            return builder.ToString();
        }

        /// <summary>
        /// Adds all seven fields pairwise under the same null rules as the other sums.
        /// </summary>
        public static ClanSpecificValues operator +(ClanSpecificValues first, ClanSpecificValues second)
        {
            ClanSpecificValues retVal = new ClanSpecificValues();

            if (first == null && second == null)
            {
                return retVal;
            }
            else if (first == null)
            {
                return second;
            }
            else if (second == null)
            {
                return first;
            }

            retVal.All = first.All + second.All;
            retVal.RedClan = first.RedClan + second.RedClan;
            retVal.GreenClan = first.GreenClan + second.GreenClan;
            retVal.BlueClan = first.BlueClan + second.BlueClan;
            retVal.PrupleClan = first.PrupleClan + second.PrupleClan;
            retVal.CyanClan = first.CyanClan + second.CyanClan;
            retVal.YellowClan = first.YellowClan + second.YellowClan;

            return retVal;
        }
    }

    /// <summary>
    /// Each group starts as an empty set rather than null, so the field reads in GetDisplayValues
    /// and ToString work on a new instance.
    /// </summary>
    public BaseValues BaseVals = new BaseValues();
    public DamageSpecificValues Damage = new DamageSpecificValues();
    public DamageSpecificValues DamagePercent = new DamageSpecificValues();
    public ClanSpecificValues SpellDamage = new ClanSpecificValues();
    public ClanSpecificValues SpellDamagePercent = new ClanSpecificValues();
    public ClanSpecificValues SpellRegen = new ClanSpecificValues();

    /// <summary>
    /// Builds the list in a fixed order: base, flat damage, percent damage, spell damage, spell
    /// damage percent, spell regen. It skips zero values so only active bonuses show, and an
    /// all-zero set gives an empty list.
    /// </summary>
    public List<DisplayBonusValue> GetDisplayValues()
    {
        List<DisplayBonusValue> retVal = new List<DisplayBonusValue>();

        // The text is a key string, not final wording, and the value is the number's default
        // ToString.
        if (BaseVals.HP != 0)
            retVal.Add(new DisplayBonusValue("Stat.Base.ExtraHP", BaseVals.HP.ToString() ));
        if (BaseVals.HPRegen != 0)
            retVal.Add(new DisplayBonusValue("Stat.Base.HPRegen", BaseVals.HPRegen.ToString() ));
        if (BaseVals.CriticalChance != 0)
            retVal.Add(new DisplayBonusValue("Stat.Base.CriticalChance", BaseVals.CriticalChance.ToString() ));
        if (BaseVals.RateOfFire != 0)
            retVal.Add(new DisplayBonusValue("Stat.Base.RateOfFire", BaseVals.RateOfFire.ToString() ));

        if (Damage.All != 0)
            retVal.Add(new DisplayBonusValue("Stat.Damage.All", Damage.All.ToString() ));
        if (Damage.Normal != 0)
            retVal.Add(new DisplayBonusValue("Stat.Damage.Normal", Damage.Normal.ToString() ));
        if (Damage.Explosive != 0)
            retVal.Add(new DisplayBonusValue("Stat.Damage.Explosive", Damage.Explosive.ToString() ));

        // Percent entries reuse the flat entry's key and differ only by the value text. "+#;-#"
        // rounds to a whole number and always shows the sign, so 12.4 becomes "+12%" and -3
        // becomes "-3%".
        if (DamagePercent.All != 0)
            retVal.Add(new DisplayBonusValue("Stat.Damage.All", DamagePercent.All.ToString("+#;-#") + "%"));
        if (DamagePercent.Normal != 0)
            retVal.Add(new DisplayBonusValue("Stat.Damage.Normal", DamagePercent.Normal.ToString("+#;-#") + "%"));
        if (DamagePercent.Explosive != 0)
            retVal.Add(new DisplayBonusValue("Stat.Damage.Explosive", DamagePercent.Explosive.ToString("+#;-#") + "%"));

        // The clan fields follow the All entry in declaration order, each behind its own nonzero
        // check.
        if (SpellDamage.All != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellDamage.All", SpellDamage.All.ToString() ));
        if (SpellDamage.RedClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellDamage.RedClan", SpellDamage.RedClan.ToString() ));
        if (SpellDamage.GreenClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellDamage.GreenClan", SpellDamage.GreenClan.ToString() ));
        if (SpellDamage.BlueClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellDamage.BlueClan", SpellDamage.BlueClan.ToString() ));
        if (SpellDamage.PrupleClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellDamage.PrupleClan", SpellDamage.PrupleClan.ToString() ));
        if (SpellDamage.CyanClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellDamage.CyanClan", SpellDamage.CyanClan.ToString() ));
        if (SpellDamage.YellowClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellDamage.YellowClan", SpellDamage.YellowClan.ToString() ));


        // As with weapon damage, percent spell damage shares its keys with the flat spell damage
        // entries above.
        if (SpellDamagePercent.All != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellDamage.All", SpellDamagePercent.All.ToString("+#;-#") + "%"));
        if (SpellDamagePercent.RedClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellDamage.RedClan", SpellDamagePercent.RedClan.ToString("+#;-#") + "%"));
        if (SpellDamagePercent.GreenClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellDamage.GreenClan", SpellDamagePercent.GreenClan.ToString("+#;-#") + "%"));
        if (SpellDamagePercent.BlueClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellDamage.BlueClan", SpellDamagePercent.BlueClan.ToString("+#;-#") + "%"));
        if (SpellDamagePercent.PrupleClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellDamage.PrupleClan", SpellDamagePercent.PrupleClan.ToString("+#;-#") + "%"));
        if (SpellDamagePercent.CyanClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellDamage.CyanClan", SpellDamagePercent.CyanClan.ToString("+#;-#") + "%"));
        if (SpellDamagePercent.YellowClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellDamage.YellowClan", SpellDamagePercent.YellowClan.ToString("+#;-#") + "%"));

        // Regeneration values use the default number format, so positive values show no plus sign.
        if (SpellRegen.All != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellRegen.All", SpellRegen.All.ToString()));
        if (SpellRegen.RedClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellRegen.RedClan", SpellRegen.RedClan.ToString()));
        if (SpellRegen.GreenClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellRegen.GreenClan", SpellRegen.GreenClan.ToString()));
        if (SpellRegen.BlueClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellRegen.BlueClan", SpellRegen.BlueClan.ToString()));
        if (SpellRegen.PrupleClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellRegen.PrupleClan", SpellRegen.PrupleClan.ToString()));
        if (SpellRegen.CyanClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellRegen.CyanClan", SpellRegen.CyanClan.ToString()));
        if (SpellRegen.YellowClan != 0)
            retVal.Add(new DisplayBonusValue("Stat.SpellRegen.YellowClan", SpellRegen.YellowClan.ToString()));

        

        return retVal;
    }

    /// <summary>
    /// Every group gets a dashed header even when it has no values, so the headers always appear in
    /// the same order.
    /// </summary>
    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("---Base--------------------\n");
        // Append(object) calls the nested type's ToString override.
        builder.Append(BaseVals);
        builder.Append("---Damage------------------\n");
        builder.Append(Damage);
        builder.Append("---DamagePercent-----------\n");
        builder.Append(DamagePercent);
        builder.Append("---SpellDamage-------------\n");
        builder.Append(SpellDamage);
        builder.Append("---SpellDamagePercent------\n");
        builder.Append(SpellDamagePercent);
        builder.Append("---SpellRegen--------------\n");
        builder.Append(SpellRegen);

        return builder.ToString();
    }

    /// <summary>
    /// Combines two full bonus sets by handing each of the six groups to that group's own +
    /// operator.
    /// </summary>
    public static BonusValues operator +(BonusValues first, BonusValues second)
    {
        BonusValues retVal = new BonusValues();

        // When both operands are null a new empty set is returned, so the outer sum is never null
        // either.
        if (first == null && second == null)
        {
            return retVal;
        }
        else if (first == null)
        {
            return second;
        }
        else if (second == null)
        {
            return first;
        }

        // A group field that is null on one side is handled by the group operator, which returns
        // the other side's group.
        retVal.BaseVals = first.BaseVals + second.BaseVals;
        retVal.Damage = first.Damage + second.Damage;
        retVal.DamagePercent = first.DamagePercent + second.DamagePercent;
        retVal.SpellDamage = first.SpellDamage + second.SpellDamage;
        retVal.SpellDamagePercent = first.SpellDamagePercent + second.SpellDamagePercent;
        retVal.SpellRegen = first.SpellRegen + second.SpellRegen;

        return retVal;
    }
}
