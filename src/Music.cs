/*
 * Asset that pairs music themes with audio clips in a designer-edited list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Music : ScriptableObject
{
	public enum MusicTheme
	{
		None,
		MainMenu,
		LoadingScreen,
		GreenShire,
		MissionFailed
	}
	
	[Serializable]
	public class ThemeSong
	{
		public MusicTheme Theme;
		public AudioClip Music;
	}

	public List<ThemeSong> Songs;
}
