/*
 * Places a clan's spell panel at one of two anchors. SetSpellBar picks the first non-null panel in
 * m_ClanSpellBars whose clan matches, parents it to the anchor at zero local offset, and passes it
 * the two spell slots and the player.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiSpellBar : MonoBehaviour
{
	#region Private Attributes
	
    [SerializeField]
    private List<GuiClanSpells> m_ClanSpellBars;

    [SerializeField]
    private Transform m_LeftSpellBarPosition;

    [SerializeField]
    private Transform m_RightSpellBarPosition;
	
	#endregion
    #region Methods
    
    public void SetLeftSpellBar( E_FireFlyClan clan, int spell1, int spell2, Player player )
    {
        SetSpellBar( clan, spell1, spell2, player, m_RightSpellBarPosition );
    }

    public void SetRightSpellBar( E_FireFlyClan clan, int spell1, int spell2, Player player )
    {
        SetSpellBar( clan, spell1, spell2, player, m_LeftSpellBarPosition );
    }

    private void SetSpellBar( E_FireFlyClan clan, int spell1, int spell2, Player player, Transform center )
    {
        GuiClanSpells guiClanSpell = null;
        for( int i = 0; i < m_ClanSpellBars.Count; i++ )
        {
            if( m_ClanSpellBars[ i ] != null && m_ClanSpellBars[ i ].FireflyClan == clan )
            {
                guiClanSpell = m_ClanSpellBars[ i ];
                break;
            }
        }
        
        if( guiClanSpell == null )
        {
            return;
        }

        // A panel that is already active is left alone. Once SetSpells leaves a clan's panel
        // active, later calls for that clan neither move nor rebind it.
        if( guiClanSpell.gameObject.activeSelf )
        {
            return;
        }

        guiClanSpell.transform.parent = center;
        guiClanSpell.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
        guiClanSpell.SetSpells( spell1, spell2, player );
    }

    #endregion
}
