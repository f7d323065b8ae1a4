/*
 * Hides itself unless on initial load; a tap or confirm closes it and checks mission events.
 */
using UnityEngine;

public class Screen_Intro : View
{
	protected override void OnConfirm()
	{
		OnIntroTapped();
	}

	public void Awake()
	{
		if(!Singleton<Game>.Instance.IsInitLoad)
			gameObject.SetActive(false);
	}

	public void OnIntroTapped()
	{
		gameObject.SetActive(false);
		Game.Missions.CheckEvents();
	}
}
