/*
 * Drives one clan's spell panel: a mana bar plus up to two spell buttons, each with a radial
 * cooldown timer and a rotating spark. SetSpells must run first to bind the player and the spell
 * slots, and until then Update does nothing. After that, each frame Update eases the mana bar
 * toward this clan's mana and refreshes both slots through UpdateGUISpell, which reads cast
 * readiness and cooldown progress from the player.
 */
using UnityEngine;

public class GuiClanSpells : MonoBehaviour
{
	#region Public Attributes
	
    [SerializeField]
    public E_FireFlyClan FireflyClan;
	
	#endregion
	
	#region Private Attributes
	
    [SerializeField]
    private UI2DSprite m_SpellBarMana;
    
    [SerializeField]
    private UIButton m_SpellButton1;
    
    [SerializeField]
    private UI2DSprite m_SpellTimer1;
    
    [SerializeField]
    private Transform m_SpellSpark1;
    
    [SerializeField]
    private UIButton m_SpellButton2;
    
    [SerializeField]
    private UI2DSprite m_SpellTimer2;
    
    [SerializeField]
    private Transform m_SpellSpark2;
    
    [SerializeField]
    private GameObject m_Group;
    
    private int m_Spell1Index;
    private int m_Spell2Index;
    private Player m_Player;
    
    private float m_ManaChargeVelocity;
    
    #endregion
    
    #region Private Methods
    
    /// <summary>
    /// Hides the mana group until Update sees mana above zero. Any slot whose spell is null has its
    /// button and timer hidden. The panel stays active only if at least one slot has a spell.
    /// </summary>
    public void SetSpells( int spell1Index, int spell2Index, Player player )
    {
        m_Player = player;
        m_Group.SetActive( false );
        
        m_Spell1Index = spell1Index;
        m_Spell2Index = spell2Index;

        Player.ManualSpell spell1 = m_Player.GetSpell( spell1Index );
        Player.ManualSpell spell2 = m_Player.GetSpell( spell2Index );

        if( spell1 != null )
        {
            m_SpellButton1.disabledSprite2D = spell1.ReferencedSpell.ButtonImageDisabled;
            m_SpellButton1.normalSprite2D   = spell1.ReferencedSpell.ButtonImageEnabled;
        }
        else
        {
            m_SpellTimer1 .SetActiveSafe( false );
            m_SpellButton1.SetActiveSafe( false );
        }

        if( spell2 != null )
        {
            m_SpellButton2.disabledSprite2D = spell2.ReferencedSpell.ButtonImageDisabled;
            m_SpellButton2.normalSprite2D = spell2.ReferencedSpell.ButtonImageEnabled;
        }
        else
        {
            m_SpellTimer2 .SetActiveSafe( false );
            m_SpellButton2.SetActiveSafe( false );
        }

        gameObject.SetActive( spell1 != null || spell2 != null );
    }

    public void Update()
    {
        if( m_Player == null )
        {
            return;
        }
        
        float manaTotal = m_Player.GetMana( FireflyClan );

        // Once shown, the group is hidden again only by a later SetSpells call.
        if( m_Group.activeSelf == false && manaTotal > 0.0f )
        {
            m_Group.SetActive( true );
        }
        
        // Mana is read on a 0–100 scale, so 50 mana targets a half-filled bar. The smoothing time
        // scales with frame time, which is about 0.22 s at 60 fps.
        m_SpellBarMana.fillAmount = Mathf.SmoothDamp( m_SpellBarMana.fillAmount, manaTotal / 100.0f, ref m_ManaChargeVelocity, 13.0f * Time.deltaTime );

        UpdateGUISpell( m_SpellButton1, m_SpellTimer1, m_SpellSpark1, m_Spell1Index );
        UpdateGUISpell( m_SpellButton2, m_SpellTimer2, m_SpellSpark2, m_Spell2Index );
    }

    private void UpdateGUISpell( UIButton button, UI2DSprite timer, Transform spark, int slot )
    {
        // Slots hidden by SetSpells are skipped.
        if( button.gameObject.activeSelf == false )
        {
            return;
        }

        button.isEnabled = m_Player.CanCastSpell( slot );

        Player.ManualSpell spell = m_Player.GetSpell( slot );
        float spellCooldown = spell.Cooldown;
        float spellActivationTime = Time.timeSinceLevelLoad - spell.LastActivationTime;

        // This is the fraction of the cooldown that has elapsed, capped at 1. With a 10 s cooldown
        // cast 4 s ago it is 0.4, so the timer fills 40% and the spark turns 144°. Both stay at
        // full once the cooldown is over.
        spellActivationTime = Mathf.Min( spellActivationTime / spellCooldown, 1.0f );
        spark .rotation =  Quaternion.AngleAxis( spellActivationTime * 360.0f, Vector3.back );
        timer.fillAmount = spellActivationTime;
    }

	#endregion
}
