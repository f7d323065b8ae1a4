/*
 * Shows the message attached to a clicked star in a pop-up window and reacts when that window is
 * closed. Awake finds the window's widgets by their child object names and hides the window.
 * OnStarClicked marks the star's message as read, fills in the caption, text and image, and places
 * the text below the image. OnMessageClosed hides the window, grants the message's reward, moves
 * to the message's target screen if it names one, and saves all messages. The star chosen on click
 * is kept in m_ActiveStar so that the close handler can reach the same message.
 */
using UnityEngine;
using SmartLocalization;

public class Screen_Fenrenex : GUIScreen
{
	private const string MESSAGE_WINDOW = "MessageWindow";
	private const string CAPTION_LABEL = "CaptionLabel";
	private const string MESSAGE_IMAGE = "MessageImage";
	private const string MESSAGE_TEXT = "MessageText";
	
	private GameObject m_MessageWindow;
	private UILabel m_CaptionLabel;
	private UI2DSprite m_MessageImage;
	private UILabel m_MessageText;
	private UIScrollView m_ScrollView;
	
	private GUIStar m_ActiveStar;
	
	public override string GetScreenName()
	{
		return "Screen_Fenrenex";
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// Passing true includes inactive children, so the message window is found even though it
		// starts hidden.
		var widgets = GetComponentsInChildren<UIWidget>(true);
		foreach (var widget in widgets)
		{
			switch (widget.name)
			{
			case MESSAGE_WINDOW:
				m_MessageWindow = widget.gameObject;
				break;
			case CAPTION_LABEL:
				m_CaptionLabel = widget as UILabel;
				break;
			case MESSAGE_IMAGE:
				m_MessageImage = widget as UI2DSprite;
				break;
			case MESSAGE_TEXT:
				m_MessageText = widget as UILabel;
				break;
			}
		}
		
		// Takes the first scroll view under this screen; indexing throws if there is none.
		m_ScrollView = GetComponentsInChildren<UIScrollView>(true)[0];
		
		m_MessageWindow.SetActive(false);
	}
	
	public void OnBackButtonClicked()
	{
		StartTransition("Screen_StarMeadow");
	}
	
	public void OnStarClicked()
	{
		// The star component sits on the parent of the clicked button, not on the button itself.
		m_ActiveStar = UIButton.current.transform.parent.GetComponent<GUIStar>();
		if (m_ActiveStar == null)
		{
			return;
		}
		
		m_ActiveStar.Message.IsRead = true;
		m_ActiveStar.UpdateStar();
		
		m_ScrollView.ResetPosition();
		
		m_MessageWindow.SetActive(true);
		m_CaptionLabel.text = LanguageManager.Instance.GetTextValue(m_ActiveStar.Message.Caption).ToUpper();
		m_MessageText.text = LanguageManager.Instance.GetTextValue(m_ActiveStar.Message.Text);
		
		m_MessageImage.sprite2D = m_ActiveStar.Message.Image;
		m_MessageImage.SetDimensions((int)m_ActiveStar.Message.ImageSize.x, (int)m_ActiveStar.Message.ImageSize.y);
		
		Vector3 textPosition = m_MessageText.transform.localPosition;
		// Puts the text top 5 units below the image bottom: an image 200 units tall gives y =
		// -205.
		textPosition.y = -m_MessageImage.localSize.y - 5;
		m_MessageText.transform.localPosition = textPosition;
		
		// Reset again after the image and text have changed the content size, so scrolling starts
		// from the top of the new layout.
		m_ScrollView.ResetPosition();
	}
	
	public void OnMessageClosed()
	{
		m_MessageWindow.SetActive(false);
		if (m_ActiveStar == null)
		{
			return;
		}
		
		var message = m_ActiveStar.Message;
		if (message == null)
		{
			return;
		}
		
		message.GiveReward();
		
		// The reward and the save still happen when no screen is named.
		if (string.IsNullOrEmpty(message.ScreenToOpen) == false)
		{
			StartTransition(message.ScreenToOpen);
		}
		
		Game.Messages.Save();
	}
}
