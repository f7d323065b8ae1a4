/*
 * Shows log messages in the Unity console and on an on-screen overlay. Each public method may
 * write to the console, then passes the text and a color to PrintMessage. PrintMessage adds a
 * timestamped line to the overlay Text, which the ScreenText getter builds lazily and keeps across
 * scene loads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The logging class.
/// </summary>
public class LG : MonoBehaviour
{

    /// <summary>
    /// Added only to console output, never to the overlay text.
    /// </summary>
    public static string ConsolePrefix = "## ";

    private static Text m_Text;
    private static Text ScreenText 
    {
	    get
	    {
		    // Unity's null check is also true for a destroyed Text, so a fresh container and Text
		    // are built in that case.
		    if (m_Text == null)
		    {
			    var container = new GameObject("_LG");
			    DontDestroyOnLoad(container);
			    
				var canvas = container.AddComponent<Canvas>();
				canvas.renderMode = RenderMode.ScreenSpaceOverlay;
			    
			    m_Text = new GameObject("Text")
			    {
				    transform = {parent = container.transform}
			    }.AddComponent<Text>();
				    
				m_Text.rectTransform.anchoredPosition = new Vector2(0.0f, 0.0f); 
				// Anchors span the whole canvas; the offsets inset the text 5 pixels from each
				// edge.
				m_Text.rectTransform.anchorMin = new Vector2(0.0f, 0.0f); 
				m_Text.rectTransform.anchorMax = new Vector2(1.0f, 1.0f); 
				m_Text.rectTransform.offsetMin = new Vector2(5.0f, 5.0f); 
				m_Text.rectTransform.offsetMax = new Vector2(-5.0f, -5.0f);
				m_Text.fontSize = 17;
			   
				m_Text.font = Resources.GetBuiltinResource(typeof (Font), "Arial.ttf") as Font;    
		    }

		    return m_Text;
	    }
    }

    #region Methods

    public static void Message(string message, string color = "#ffffffff", bool printToConsole = true)
    {
        if (printToConsole)
        {
            Debug.Log(ConsolePrefix + message);
        }

        PrintMessage(message, color, printToConsole);
    }

    public static void Info(string message, bool printToConsole = true)
    {
        if (printToConsole)
        {
            Debug.Log(ConsolePrefix + message);
        }

        PrintMessage(message, "silver", printToConsole);
    }

    public static void Warning(string message, bool printToConsole = true)
    {
        if (printToConsole)
        {
            Debug.LogWarning(ConsolePrefix + message);
        }

        PrintMessage(message, "yellow", printToConsole);
    }

    public static void Error(string message, bool printToConsole = true)
    {
        if (printToConsole)
        {
            Debug.LogError(ConsolePrefix + message);
        }

        PrintMessage(message, "red", printToConsole);
    }

    private static void PrintMessage(string message, string color, bool printToConsole)
    {
        // Result is the old text, a newline, a 12-hour time such as 3:07:42.125, and the message
        // in a color rich-text tag; the text starts empty, so its first line is blank.
        string newText = String.Format("{0}\n{1}: <color={2}>{3}</color>", ScreenText.text, 
                                   System.DateTime.Now.ToString("h:mm:ss.fff"), color, message);
        ScreenText.text = newText;
	    
	    // NOTE: keeping only visble part of the text in order to not slow the log down
	    while (ScreenText.preferredHeight > ScreenText.rectTransform.rect.height)
	    {
		    // Drops everything up to and including the first newline, oldest entry first; it stops
		    // once no newline is left, even if the text is still too tall.
		    int lineBreak = newText.IndexOf("\n");
		    if (lineBreak < 0)
			    break;

		    newText = newText.Substring(lineBreak + 1);
		    ScreenText.text = newText;
	    }
    }

    #endregion
}
