/*
 * Base for views that check back and confirm input every frame from the flight input manager and
 * the mouse/gamepad controller, then call the OnBack, OnConfirm and OnUpdate hooks.
 */
using UnityEngine;

public abstract class View : MonoBehaviour
{
	protected void Update()
	{
		if (FlightController.InputManager != null)
		{
			if (FlightController.InputManager.GamepadBackDown)
			{
				OnBack();
			}
			if (FlightController.InputManager.GamepadConfirmDown)
			{
				OnConfirm();
			}
		}
		
		// This is checked separately from the flight input, so one frame in which both sources
		// report a press calls OnBack twice.
		if (MouseGamepadController.BackButton)
		{
			OnBack();
		}
		if (MouseGamepadController.ConfirmButton)
		{
			OnConfirm();
		}
		
		// Subclasses put per-frame work here instead of overriding Update.
		OnUpdate();
	}
	
	protected virtual void OnUpdate()
	{
	}
	
	protected virtual void OnBack()
	{
	}
	
	protected virtual void OnConfirm()
	{
	}
}
