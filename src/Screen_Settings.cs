/*
 * Lets the player set the language, effects volume, music volume and graphics level, and shows
 * cloud load and achievements controls that depend on the service platform connection. OnEnable
 * loads the stored values into the controls. Each handler applies its change at once, except
 * graphics, and marks the settings as changed. OnDisable saves all four values to SecuredStorage
 * only when something changed, then applies graphics through a coroutine on the Game singleton.
 */
using UnityEngine;
using System.Collections;

using SmartLocalization;

public class Screen_Settings : GUIScreen
{
	[SerializeField] UIToggle m_EnglishLanguageToggle;
	[SerializeField] UIToggle m_CzechLanguageToggle;
	[SerializeField] UISlider m_EffectsVolumeSlider;
	[SerializeField] UISlider m_MusicVolumeSlider;
	[SerializeField] UIButton m_CloudLoadButton;
	[SerializeField] UILabel m_CloudLoadButtonLabel;
	[SerializeField] GameObject m_LanguageSelection;
	[SerializeField] UISlider m_GraphicsSlider;
	[SerializeField] UIButton m_AchievementsButton;

	private bool m_SettingsChanged = false;
	private Constants.Language m_SelectedLanguage = Constants.Language.English;

	public override string GetScreenName()
	{
		return "Screen_Settings";
	}

	public void OnEnable()
	{
		ServicePlatform.ConnectionStateChanged += OnServicePlatformConnectionStateChanged;

		m_EffectsVolumeSlider.value = SecuredStorage.GetFloat("Settings_EffectsVolume", AudioManager.DEFAULT_EFFECTS_VOLUME);
		m_MusicVolumeSlider.value = SecuredStorage.GetFloat("Settings_MusicVolume", AudioManager.DEFAULT_MUSIC_VOLUME);
		m_GraphicsSlider.value = SecuredStorage.GetFloat("Settings_Graphics", Constants.Settings.DEFAULT_LEVEL);
		m_SelectedLanguage = (Constants.Language)System.Enum.Parse(typeof(Constants.Language),
			SecuredStorage.GetString("Settings_Language", Constants.Language.English.ToString()));
		m_LanguageSelection.SetActiveSafe(false);
		// Resetting the flag after the slider assignments means any change callbacks those
		// assignments fire are not counted as user changes.
		m_SettingsChanged = false;

		// Runs the handler once with the current state so the label and achievements button are
		// right before any event arrives.
		OnServicePlatformConnectionStateChanged(ServicePlatform.State);
	}

	public void OnDisable()
	{
		ServicePlatform.ConnectionStateChanged -= OnServicePlatformConnectionStateChanged;

		if (!m_SettingsChanged)
		{
			return;
		}

		SecuredStorage.SetFloat("Settings_EffectsVolume", m_EffectsVolumeSlider.value);
		SecuredStorage.SetFloat("Settings_MusicVolume", m_MusicVolumeSlider.value);
		SecuredStorage.SetString("Settings_Language", m_SelectedLanguage.ToString());
		SecuredStorage.SetFloat("Settings_Graphics", m_GraphicsSlider.value);

		if (Singleton<Game>.Instance != null)
		{
			// The coroutine runs on the Game singleton because this screen's object is being
			// disabled, and Unity cannot start coroutines on inactive objects.
			Singleton<Game>.Instance.StartCoroutine(ApplyGraphicsSettings_Coroutine(m_GraphicsSlider.value));
		}
	}

	public void OnEnglishLanguageSelected()
	{
		// Toggle callbacks also fire when a toggle switches off, so only the English toggle
		// turning on changes the language.
		if (!UIToggle.current.value)
		{
			return;
		}

		if (UIToggle.current != m_EnglishLanguageToggle)
		{
			return;
		}

		LanguageManager.Instance.ChangeLanguage("en");
		m_SelectedLanguage = Constants.Language.English;
		m_SettingsChanged = true;
	}

	public void OnCzechLanguageSelected()
	{
		if (!UIToggle.current.value)
		{
			return;
		}

		// Ignores callbacks that come from any toggle other than the Czech one.
		if (UIToggle.current != m_CzechLanguageToggle)
		{
			return;
		}

		LanguageManager.Instance.ChangeLanguage("cs-CZ");
		m_SelectedLanguage = Constants.Language.Czech;
		m_SettingsChanged = true;
	}

	public void OnEffectsVolumeChanged()
	{
		AudioManager.Instance.EffectsVolume = UIProgressBar.current.value;
		m_SettingsChanged = true;
	}

	public void OnMusicVolumeChanged()
	{
		AudioManager.Instance.MusicVolume = UIProgressBar.current.value;
		m_SettingsChanged = true;
	}

	public void OnGraphicsChanged()
	{
		float sliderValue = UIProgressBar.current.value;

		// Snaps the slider to three steps: below 0.25 becomes 0, above 0.75 becomes 1, and
		// anything else becomes 0.5, so 0.6 becomes 0.5. The level is applied only in OnDisable.
		if (sliderValue < 0.25f)
		{
			UIProgressBar.current.value = 0f;
		}
		else if (sliderValue > 0.75f)
		{
			UIProgressBar.current.value = 1f;
		}
		else
		{
			UIProgressBar.current.value = 0.5f;
		}

		m_SettingsChanged = true;
	}

	public void OnCloudLoadButtonClicked()
	{
		// The first press connects; once connected, the same button loads the cloud save.
		if (!ServicePlatform.IsConnected)
		{
			ServicePlatform.Connect();
		}
		else
		{
			ServiceCloud.Load();
		}
	}

	public void OnAchievementsButtonClicked()
	{
		ServiceAchievements.ShowUI();
	}
	
	private void OnServicePlatformConnectionStateChanged(ServicePlatform.E_ConnectionState state)
	{
		if (state == ServicePlatform.E_ConnectionState.CONSTATE_CONNECTED)
		{
			m_CloudLoadButtonLabel.text = LanguageManager.Instance.GetTextValue("Options.RestoreProgress");
		}
		else if (state == ServicePlatform.E_ConnectionState.CONSTATE_DISCONNECTED)
		{
			m_CloudLoadButtonLabel.text = LanguageManager.Instance.GetTextValue("Options.ConnectToGP");
		}

		// While connecting, the label is hidden and keeps its previous text; the achievements
		// button is shown only when connected.
		m_CloudLoadButtonLabel.enabled = (state != ServicePlatform.E_ConnectionState.CONSTATE_CONNECTING);
		m_AchievementsButton.gameObject.SetActive(ServicePlatform.IsConnected);
	}
	
	private IEnumerator ApplyGraphicsSettings_Coroutine(float value)
	{
		Popup_OK.Show(LanguageManager.Instance.GetTextValue("Info.Loading"), null, interruptable: false, inAnimation: false);

		// Waiting one frame lets the loading popup draw before the quality change, which may take
		// a while.
		yield return null;

		ApplyGraphicsSettings(value);

		Popup_OK.Hide();
	}

	/// <summary>
	/// Uses the same thresholds as OnGraphicsChanged: 0 selects quality level 0 with
	/// CUSTOM_LIGHT_MODEL off, 0.5 selects level 1 and 1 selects level 2, both with the keyword on.
	/// </summary>
	internal static void ApplyGraphicsSettings(float value)
	{
		if (value < 0.25f)
		{
			QualitySettings.SetQualityLevel(0);
			Shader.DisableKeyword("CUSTOM_LIGHT_MODEL");
		}
		else if (value > 0.75f)
		{
			QualitySettings.SetQualityLevel(2);
			Shader.EnableKeyword("CUSTOM_LIGHT_MODEL");
		}
		else
		{
			QualitySettings.SetQualityLevel(1);
			Shader.EnableKeyword("CUSTOM_LIGHT_MODEL");
		}
	}
}
