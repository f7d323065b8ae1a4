/*
 * Language picker with two toggles that switches the localization language and stores the choice
 * under Settings_Language. Awake marks it OK and hides the popup; nothing here sets
 * WaitingForUser.
 */
using UnityEngine;
using SmartLocalization;

public class Popup_LanguageSelect : MonoBehaviour {
	public enum State
	{
		Disabled = 0,
		WaitingForUser,
		OK
	}	
	
	public static State CheckProgress { get; private set;}	

	[SerializeField]
	private UIToggle m_EnglishLanguageToggle;
	[SerializeField]
	private UIToggle m_CzechLanguageToggle;
	[SerializeField]
	private UIButton m_ConfirmButton;
	
	void Awake()
	{
		CheckProgress = State.OK;
		this.SetActiveSafe (false);
	}
	
    public void OnToggleChanged()
    {
        // The confirm button is shown only while at least one toggle is on.
        bool languageSelected = m_EnglishLanguageToggle.value || m_CzechLanguageToggle.value;
        m_ConfirmButton.SetActiveSafe (languageSelected);
    }
    
	public void OnLanguageConfirmed()
	{
		// Czech is checked first, so it wins if both toggles are on.
		if (m_CzechLanguageToggle.value) 
		{ 
			LanguageManager.Instance.ChangeLanguage("cs-CZ");
            SecuredStorage.SetString ("Settings_Language", Constants.Language.Czech.ToString ());
		}
		else if (m_EnglishLanguageToggle.value)  
		{
			LanguageManager.Instance.ChangeLanguage("en");
			SecuredStorage.SetString ("Settings_Language", Constants.Language.English.ToString ());
		}
		this.SetActiveSafe (false);
		// Finish is called by name after 0.1 seconds, so renaming that method breaks this call
		// without a compile error.
		Invoke ("Finish", 0.1f);
	}
	
	private void Finish ()
	{
		CheckProgress = State.OK;
	}
}
