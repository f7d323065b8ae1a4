/*
 * Turns raw Unity axes and screen touches into per-frame input flags for gameplay and menus. Each
 * Update samples the named axes and compares each with the state stored on the previous frame,
 * giving a one-frame press edge, a one-frame release edge and a held level for every control.
 * Touches near the left or right screen edge act as the two mouse buttons: the left zone drives
 * ascent and the right zone drives fire. The public properties combine these flags, and most
 * gameplay ones also require Active, so callers read the values set by the most recent Update.
 */
using UnityEngine;

public class InputManager : MonoBehaviour {
	/// <summary>
	/// For each gamepad control, the Down field is true only on the frame the control becomes held,
	/// the Up field only on the frame it is let go, and the Pressed field on every frame it is
	/// held.
	/// </summary>
	protected bool _GamepadUpDown;
	protected bool _GamepadUpPressed;
	protected bool _GamepadUpUp;
	protected bool _GamepadDownDown;
	protected bool _GamepadDownPressed;
	protected bool _GamepadDownUp;
	protected bool _GamepadLeftDown;
	protected bool _GamepadLeftPressed;
	protected bool _GamepadLeftUp;
	protected bool _GamepadRightDown;
	protected bool _GamepadRightPressed;
	protected bool _GamepadRightUp;
	protected bool _GamepadFireDown;
	protected bool _GamepadFirePressed;
	protected bool _GamepadFireUp;
	protected bool _Elixir1Down;
	protected bool _Elixir1Pressed;
	protected bool _Elixir1Up;
    protected bool _Elixir2Down;
    protected bool _Elixir2Pressed;
    protected bool _Elixir2Up;

	protected bool _GamepadXbuttonDown;
	protected bool _GamepadXbuttonPressed;
	protected bool _GamepadXbuttonUp;
	protected bool _GamepadAbuttonDown;
	protected bool _GamepadAbuttonPressed;
	protected bool _GamepadAbuttonUp;
	protected bool _GamepadYbuttonDown;
	protected bool _GamepadYbuttonPressed;
	protected bool _GamepadYbuttonUp;
	protected bool _GamepadBbuttonDown;
	protected bool _GamepadBbuttonPressed;
	protected bool _GamepadBbuttonUp;

	/// <summary>
	/// Index 0 is the left screen zone and 1 the right. Unlike the gamepad fields, Pressed here is
	/// the one-frame flag for a touch that has just begun, and Down is the held level, latched from
	/// Pressed and kept until the tracked touch ends.
	/// </summary>
	protected bool[] _MouseButtonUp = new bool[2];
	protected bool[] _MouseButtonDown = new bool[2];
	protected bool[] _MouseButtonPressed = new bool[2];

	/// <summary>
	/// Two indices: First is the left side of the screen, second is the right.
	/// Indicates which touch point is on what side of the screen.
	/// The indices refer to this in Input.GetTouch().
	/// Used for correctly finding the mouse button status.
	/// </summary>
	private int m_touchIndex0 = -1;

	/// <summary>
	/// Two indices: First is the left side of the screen, second is the right.
	/// Indicates which touch point is on what side of the screen.
	/// The indices refer to this in Input.GetTouch().
	/// Used for correctly finding the mouse button status.
	/// </summary>
	private int m_touchIndex1 = -1;

    /// <summary>
    /// When false, Update clears all gameplay flags every frame and makes the player stop firing,
    /// while the four face buttons are still tracked.
    /// </summary>
    public bool Active { get; set; }
	
	void Update ()
	{
        // The face buttons are polled before the Active check, so their stored previous state
        // stays current while inactive; a button already held when Active turns true then gives no
        // press edge.
        bool isXPressed = (Input.GetAxisRaw("Xbutton") > 0);
        _GamepadXbuttonDown = !_GamepadXbuttonPressed && isXPressed;
        _GamepadXbuttonUp = _GamepadXbuttonPressed && !isXPressed;
        _GamepadXbuttonPressed = isXPressed;

        bool isAPressed = (Input.GetAxisRaw("Abutton") > 0);
        _GamepadAbuttonDown = !_GamepadAbuttonPressed && isAPressed;
        _GamepadAbuttonUp = _GamepadAbuttonPressed && !isAPressed;
        _GamepadAbuttonPressed = isAPressed;

        bool isYPressed = (Input.GetAxisRaw("Ybutton") > 0);
        _GamepadYbuttonDown = !_GamepadYbuttonPressed && isYPressed;
        _GamepadYbuttonUp = _GamepadYbuttonPressed && !isYPressed;
        _GamepadYbuttonPressed = isYPressed;

        bool isBPressed = (Input.GetAxisRaw("Bbutton") > 0);
        _GamepadBbuttonDown = !_GamepadBbuttonPressed && isBPressed;
        _GamepadBbuttonUp = _GamepadBbuttonPressed && !isBPressed;
        _GamepadBbuttonPressed = isBPressed;

	    // Clearing the Pressed fields here means a stick or trigger still held when Active becomes
	    // true shows a Down edge on the first active frame, because the stored previous state is
	    // false.
	    if (!Active)
	    {
	        _MouseButtonUp[0] = false;
	        _MouseButtonUp[1] = false;
	        _MouseButtonPressed[0] = false;
	        _MouseButtonPressed[1] = false;
	        _MouseButtonDown[0] = false;
	        _MouseButtonDown[1] = false;
            _GamepadFireDown = false;
            _GamepadFireUp = false;
            _GamepadFirePressed = false;
            _Elixir1Down = false;
            _Elixir1Up = false;
            _Elixir1Pressed = false;
            _Elixir2Down = false;
            _Elixir2Up = false;
            _Elixir2Pressed = false;
            _GamepadUpDown = false;
            _GamepadUpUp = false;
            _GamepadUpPressed = false;
            _GamepadDownDown = false;
            _GamepadDownUp = false;
            _GamepadDownPressed = false;
            _GamepadLeftDown = false;
            _GamepadLeftUp = false;
            _GamepadLeftPressed = false;
            _GamepadRightDown = false;
            _GamepadRightUp = false;
            _GamepadRightPressed = false;

            m_touchIndex0 = -1;
            m_touchIndex1 = -1;

	        // The manager and its player are each null-checked before firing is stopped.
	        if (FlightController.ActorManager != null)
	        {
                if (FlightController.ActorManager.Player != null)
                {
                    FlightController.ActorManager.Player.StopFiring();                    
                }
	        }
	        return;
	    }

	   // Positive vertical counts as up and negative as down; each release edge fires once the
	   // axis returns through zero, so going straight from up to down gives an up release and a
	   // down press in the same frame.
	   float verticalValue = Input.GetAxisRaw("Vertical");
	   _GamepadUpDown = !_GamepadUpPressed && verticalValue > 0;
	   _GamepadUpUp = _GamepadUpPressed && verticalValue <= 0;
	   _GamepadUpPressed = verticalValue > 0;

	   _GamepadDownDown = !_GamepadDownPressed && verticalValue < 0;
	   _GamepadDownUp = _GamepadDownPressed && verticalValue >= 0;
	   _GamepadDownPressed = verticalValue < 0;

	   // Horizontal follows the same rule, with negative as left and positive as right.
	   float horizontalValue = Input.GetAxisRaw("Horizontal");
	   _GamepadLeftDown = !_GamepadLeftPressed && horizontalValue < 0;
	   _GamepadLeftUp = _GamepadLeftPressed && horizontalValue >= 0;
	   _GamepadLeftPressed = horizontalValue < 0;

	   _GamepadRightDown = !_GamepadRightPressed && horizontalValue > 0;
	   _GamepadRightUp = _GamepadRightPressed && horizontalValue <= 0;
	   _GamepadRightPressed = horizontalValue > 0;

		#region Touch input
		int touchCount = Input.touchCount;
		// note: m_touchIndex0 = 0 && m_touchIndex1 = 1 would signify that the first touch is on the left side of the screen and the second on the right
		// same goenr for m_touchIndex0 == 1 && m_touchIndex1 -- 0
		// m_touchIndex0 == 0 && m_touchIndex1 == 0 cannot obviously be possible
		if (touchCount > 1) // two touches are input: can start to check for up/down fcation
		{
			// Only the first two touches are examined. Touch 0 is checked first for each zone, so
			// if both touches are in the left zone, touch 0 is the one tracked.
			float xPos0 = Input.GetTouch(0).position.x;
			float xPos1 = Input.GetTouch(1).position.x;
			// With a screen 1000 pixels wide, a touch counts as left below x 200 and as right
			// above x 800; touches in between affect neither button.
			float leftScreenBoundary = Screen.width * 0.2f; // less than 20% of the screen width
			float rightSreenBoundary = Screen.width * 0.8f; // greater than 80% of the screen width
			if (xPos0 < leftScreenBoundary) 
			{
				m_touchIndex0 = 0;
				// A touch that ends or is canceled this frame gives the one-frame release, and one
				// in the Began phase gives the one-frame press.
				_MouseButtonUp[0] = (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled);
				_MouseButtonPressed[0] = (Input.GetTouch(0).phase == TouchPhase.Began);
			}
			else if (xPos1 < leftScreenBoundary)
			{
				m_touchIndex0 = 1;
				_MouseButtonUp[0] = (Input.GetTouch(1).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Canceled);
				_MouseButtonPressed[0] = (Input.GetTouch(1).phase == TouchPhase.Began);
			}
			else
			{
				// No touch is in this zone, so both one-frame flags for it are cleared; the held
				// flag is settled further down.
				_MouseButtonUp[0] = false;
				_MouseButtonPressed[0] = false;
			}
			if (xPos0 > rightSreenBoundary)
			{
				m_touchIndex1 = 0;
				_MouseButtonUp[1] = (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled);
				_MouseButtonPressed[1] = (Input.GetTouch(0).phase == TouchPhase.Began);
			}
			else if (xPos1 > rightSreenBoundary)
			{
				m_touchIndex1 = 1;
				_MouseButtonUp[1] = (Input.GetTouch(1).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Canceled);
				_MouseButtonPressed[1] = (Input.GetTouch(1).phase == TouchPhase.Began);
			}
			else
			{
				_MouseButtonUp[1] = false;
				_MouseButtonPressed[1] = false;
			}
		}
		else if (touchCount == 1)
		{
			// A single touch can lie in at most one zone, so the one-frame flags of the other zone
			// are cleared.
			float xPos = Input.GetTouch(0).position.x;
			float leftScreenBoundary = Screen.width * 0.2f;
			float rightSreenBoundary = Screen.width * 0.8f;
			if (xPos < leftScreenBoundary)
			{
				m_touchIndex0 = 0;
				_MouseButtonUp[0] = (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled);
				_MouseButtonPressed[0] = (Input.GetTouch(0).phase == TouchPhase.Began);
				
				_MouseButtonUp[1] = false;
				_MouseButtonPressed[1] = false;
			}
			else if (xPos > rightSreenBoundary)
			{
				m_touchIndex1 = 0;
				_MouseButtonUp[1] = (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled);
				_MouseButtonPressed[1] = (Input.GetTouch(0).phase == TouchPhase.Began);
				
				_MouseButtonUp[0] = false;
				_MouseButtonPressed[0] = false;
			}
			else
			{
				_MouseButtonUp[0] = false;
				_MouseButtonPressed[0] = false;
				_MouseButtonUp[1] = false;
				_MouseButtonPressed[1] = false;
			}
			
		}
		else
		{
			// With no touches the one-frame flags are cleared here, and the held flags are cleared
			// further down because touchCount is zero.
			_MouseButtonUp[0] = false;
			_MouseButtonPressed[0] = false;
			_MouseButtonUp[1] = false;
			_MouseButtonPressed[1] = false;
		}
		#endregion

		// Fire and both elixir axes use the same edge detection as the gamepad directions, with a
		// positive value meaning held.
		float fireValue = Input.GetAxisRaw("Fire");
		_GamepadFireDown = !_GamepadFirePressed && fireValue > 0;
		_GamepadFireUp = _GamepadFirePressed && fireValue <= 0;
		_GamepadFirePressed = fireValue > 0;
		
		float elixirValue = Input.GetAxisRaw("Elixir1");
		_Elixir1Down = !_Elixir1Pressed && elixirValue > 0;
		_Elixir1Up = _Elixir1Pressed && elixirValue <= 0;
		_Elixir1Pressed = elixirValue > 0;

        elixirValue = Input.GetAxisRaw("Elixir2");
        _Elixir2Down = !_Elixir2Pressed && elixirValue > 0;
        _Elixir2Up = _Elixir2Pressed && elixirValue <= 0;
        _Elixir2Pressed = elixirValue > 0;

	    // A touch that began this frame latches the held flag, which the blocks below then keep or
	    // clear.
	    if (_MouseButtonPressed[0] == true)
	    {
	        _MouseButtonDown[0] = true;
	    }
	    if (_MouseButtonPressed[1] == true)
	    {
	        _MouseButtonDown[1] = true;
	    }

	    // While latched, the held flag follows the touch recorded by this frame's zone check and
	    // stays true until that touch ends or is canceled. The index is reset after use, so the
	    // next frame must find the touch in the zone again; if it has slid out of the zone, the
	    // index stays at -1 and the held flag drops.
	    if (_MouseButtonDown[0] == true)
	    {
            if (touchCount > 0)
            {
                if (m_touchIndex0 == 0)
                {
                    _MouseButtonDown[0] = !(Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled);
                    m_touchIndex0 = -1;
                }
                else if (m_touchIndex0 == 1)
                {
                    _MouseButtonDown[0] = !(Input.GetTouch(1).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Canceled);
                    m_touchIndex0 = -1;
                }
                else
                {
                    _MouseButtonDown[0] = false;
                }
            }
            else
            {
                _MouseButtonDown[0] = false;
            }
	    }

		// The right zone follows the same rule with its own touch index.
		if (_MouseButtonDown[1] == true)
		{
		    if (touchCount > 0)
		    {
		        if (m_touchIndex1 == 0)
		        {
		            _MouseButtonDown[1] = !(Input.GetTouch(0).phase == TouchPhase.Ended ||
		                                    Input.GetTouch(0).phase == TouchPhase.Canceled);
		            m_touchIndex1 = -1;
		        }
		        else if (m_touchIndex1 == 1)
		        {
		            _MouseButtonDown[1] = !(Input.GetTouch(1).phase == TouchPhase.Ended ||
		                                    Input.GetTouch(1).phase == TouchPhase.Canceled);
		            m_touchIndex1 = -1;
		        }
		        else
		        {
		            _MouseButtonDown[1] = false;
		        }
		    }
		    else
		    {
		        _MouseButtonDown[1] = false;
		    }
		}
	}

	public bool LeftMouseDown
	{
		get
		{
			return _MouseButtonDown[0];
		}
	}

	public bool RightMouseDown
	{
		get
		{
			return _MouseButtonDown[1];
		}
	}

	public bool LeftMousePressed
	{
		get
		{
			return _MouseButtonPressed[0];
		}
	}

	public bool RightMousePressed
	{
		get
		{
			return _MouseButtonPressed[1];
		}
	}

	public bool LeftMouseUp
	{
		get
		{
			return _MouseButtonUp[0];
		}
	}

	public bool RightMouseUp
	{
		get
		{
			return _MouseButtonUp[1];
		}
	}

	/// <summary>
	/// Confirm and back are not gated by Active, so menus can read them while gameplay input is
	/// off.
	/// </summary>
	public bool GamepadConfirmDown
	{
		get
		{
			return _GamepadAbuttonDown;
		}
	}

	public bool GamepadBackDown
	{
		get
		{
			return _GamepadBbuttonDown;
		}
	}

	public bool GamepadLeftDown
	{
		get
		{
			return _GamepadLeftDown;
		}
	}

	public bool GamepadRightDown
	{
		get
		{
			return _GamepadRightDown;
		}
	}

	/// <summary>
	/// True on the frame the left zone is first touched or the stick first goes up.
	/// </summary>
	public bool PlayerStartAccend
	{
		get
		{
			return (LeftMousePressed ||  _GamepadUpDown) && Active;
		}
	}

	public bool PlayerAccend
	{
		get
		{
            return (LeftMouseDown || _GamepadUpPressed) && Active;
		}
	}

	/// <summary>
	/// True on every active frame in which neither the left zone nor up is held, so while Active it
	/// is exactly the opposite of PlayerAccend.
	/// </summary>
	public bool PlayerDecend
	{
		get
		{
			return !LeftMouseDown && !_GamepadUpPressed && Active;
		}
	}

	public bool PlayerStartDecend
	{
		get
		{
            // True when the left touch or up is released this frame, provided no left-zone touch
            // has just begun and up is not held.
            return (LeftMouseUp || _GamepadUpUp) && !LeftMousePressed && !_GamepadUpPressed && Active;
		}
	}

	public bool PlayerFireDown
	{
		get
		{
			// Fire comes from the Fire axis or the right screen zone; the Down, Up and Pressed
			// variants use the matching edge or held flag of each.
			return (_GamepadFireDown || RightMousePressed) && Active;
		}
	}

	public bool PlayerFireUp
	{
		get
		{
			return (_GamepadFireUp || RightMouseUp) && Active;
		}
	}

	public bool PlayerFirePressed
	{
		get
		{
			return (_GamepadFirePressed || RightMouseDown) && Active;
		}
	}

	public bool Elixir1Down
	{
		get
		{
			return _Elixir1Down && Active;
		}
	}

    public bool Elixir2Down
    {
        get
        {
            return _Elixir2Down && Active;
        }
    }

	/// <summary>
	/// Spells 1 to 4 use the X, A, Y and B press edges; A and B are also the confirm and back
	/// buttons, so one press sets both.
	/// </summary>
	public bool Spell1Down
	{
		get
		{
			return _GamepadXbuttonDown && Active;
		}
	}
		
	public bool Spell2Down
	{
		get
		{
			return _GamepadAbuttonDown && Active;
		}
	}
		
	public bool Spell3Down
	{
		get
		{
			return _GamepadYbuttonDown && Active;
		}
	}
		
	public bool Spell4Down
	{
		get
		{
			return _GamepadBbuttonDown && Active;
		}
	}
}
