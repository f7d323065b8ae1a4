/*
 * On entering, shows a message through GUIFlightMessage and then leaves at once. It shows
 * controllerMessage when any joystick names are reported, and message otherwise.
 */
using UnityEngine;

public sealed class FlightMessage : Actor
{
    [SerializeField]
    private string message;

    [SerializeField]
    private string controllerMessage;

    public override void OnEnter()
    {
        base.OnEnter();

        HandleRenderers(true);

        if (GetJoyInUse())
        {
            GUIFlightMessage.ShowMessage(controllerMessage);
        }
        else
        {
            GUIFlightMessage.ShowMessage(message);
        }
        OnLeave();
    }

    private static bool GetJoyInUse()
    {
        var names = Input.GetJoystickNames();
        // A null or empty name list means no controller is in use, so the keyboard message is
        // shown.
        return !(names == null || names.Length == 0);
    }
}
