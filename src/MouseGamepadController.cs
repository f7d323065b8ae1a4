/*
 * Moves an on-screen cursor object with a gamepad's left stick, scrolls UI scroll views with the
 * right stick, and turns D-pad presses into arrow-key messages for UI key navigation. Each Update
 * reads the axes and zeroes those inside the dead zones. It then moves and clamps the cursor and
 * raycasts for the topmost UI widget under it, setting hover or normal button states and
 * UICamera.selectedObject. Update and UpdateItemUnderCursor share m_ItemUnderCursor, m_ScrollView
 * and m_KeyNavigation: hovering an item picks up its scroll view and key navigation, and stick
 * movement drops the key navigation. The static ConfirmButton and BackButton report single-frame
 * presses, and ResetInput clears them on creation, enable, disable, destruction and while Enabled
 * is off.
 */
using System;

using UnityEngine;

/// <summary>
/// Set up a game object that will virtually emulate mouse, 
/// allowing the user to control the UI via a game controller.
/// </summary>
public sealed class MouseGamepadController : MonoBehaviour
{
    /// <summary>
    /// Multiplies stick deflection into world units of cursor movement per second.
    /// </summary>
    [Range(0f, 10f)]
    [SerializeField]
    private float Sensitivity;

    /// <summary>
    /// Determines whether the cursor should be hidden when there is no input at all.
    /// </summary>
    [SerializeField]
    private bool HideCursor;

    /// <summary>
    /// Time after which the cursor will be hidden due to no input.
    /// </summary>
    [SerializeField]
    [Range(0f, 60f)]
    private float CursorHideDelay;

    /// <summary>
    /// The reprezentation of the cursor.
    /// </summary>
    [SerializeField]
    [Space(10f)]
    private GameObject Cursor;
    /// <summary>
    /// Dead zone compared against the raw stick value times Sensitivity; e.g. Sensitivity 5 and 0.6
    /// here ignore deflections below 0.12.
    /// </summary>
    public float Deadzobe;

    /// <summary>
    /// The current and previous frame's hovered widget, used to swap hover and normal states.
    /// </summary>
    private GameObject m_ItemUnderCursor, m_LastItemUnderCursor;
    private UIScrollView m_ScrollView;
    private UIKeyNavigation m_KeyNavigation;
    /// <summary>
    /// Set when an arrow key is sent, and handled on the following Update so the new selection can
    /// be highlighted.
    /// </summary>
    private bool m_KeyNavigationChanged;
    /// <summary>
    /// Starting at float.MinValue puts the hide deadline in the past, so with HideCursor on, the
    /// cursor starts hidden until the stick moves.
    /// </summary>
    private float m_LastMovementTime = float.MinValue;
    /// <summary>
    /// Previous frame's button states, used to detect the frame a button is first pressed.
    /// </summary>
    private bool m_LastSubmit, m_LastBack;
    /// <summary>
    /// Previous frame's D-pad values, so holding the pad sends only one key.
    /// </summary>
    private float m_LastDpadX, m_LastDpadY;
    /// <summary>
    /// Scale from right-stick movement to scroll-view offset.
    /// </summary>
    public float ScrollviewSensitivity = 100;

    /// <summary>
    /// Indicates whether the confirmation button is pressed.
    /// </summary>
    /// <remarks>True only if the confirm button was released in the last press check.</remarks>
    public static bool ConfirmButton { get; private set; }

    /// <summary>
    /// Indicates whether the back button is pressed.
    /// </summary>
    /// <remarks>True only if the back button was released in the last press check.</remarks>
    public static bool BackButton { get; private set; }

    /// <summary>
    /// Static and shared by every instance; as an auto property it starts false, so the cursor
    /// stays inactive until something enables it.
    /// </summary>
    internal static bool Enabled { get; set; }

    #region Internals

    private string old_uicamera = string.Empty;
    private string old_cursor = string.Empty;
    private string old_dpad = string.Empty;

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// A missing cursor is only logged; Update then returns early every frame.
    /// </summary>
    private void Awake()
    {
        if (Cursor == null)
        {
            Debug.LogError("Cursor is set to null.");
        }

        ResetInput();
    }

    /// <summary>
    /// Clearing on each lifecycle change keeps the static button flags from staying true while no
    /// instance updates them.
    /// </summary>
    private void OnDestroy()
    {
        ResetInput();
    }

    private void OnEnable()
    {
        ResetInput();
    }

    private void OnDisable()
    {
        ResetInput();
    }

    private void Update()
    {
        if (Cursor == null)
        {
            return;
        }

        // While disabled, the cursor is hidden and button states are cleared every frame.
        if (!Enabled)
        {
            Cursor.SetActive(false);
            ResetInput();
            return;
        }

        float horizontal = Input.GetAxis("Horizontal") * Time.deltaTime * Sensitivity;
        float vertical = Input.GetAxis("Vertical") * Time.deltaTime * Sensitivity;
        // The right-stick axes are used for scrolling, not for moving the cursor.
        float pitch = Input.GetAxis("Axis 3") * Time.deltaTime * Sensitivity;
        float yaw = Input.GetAxis("Axis 4") * Time.deltaTime * Sensitivity;

        // The A and B buttons are read as axes; any positive value counts as pressed.
        bool abutton = Input.GetAxis("Abutton") > 0;
        bool bbutton = Input.GetAxis("Bbutton") > 0;

        float dpadX = Input.GetAxis("DpadX");
        float dpadY = Input.GetAxis("DpadY");

        // Scaled by frame time because the stick values above already include Time.deltaTime.
        float scaledDeadzone = this.Deadzobe * Time.deltaTime;

        if (Mathf.Abs(horizontal) < scaledDeadzone)
        {
            horizontal = 0;
        }

        if (Mathf.Abs(vertical) < scaledDeadzone)
        {
            vertical = 0;
        }

        if (Mathf.Abs(pitch) < scaledDeadzone)
        {
            pitch = 0;
        }

        if (Mathf.Abs(yaw) < scaledDeadzone)
        {
            yaw = 0;
        }

        // The D-pad uses a fixed 0.15 threshold that is not scaled by frame time.
        if (Mathf.Abs(dpadX) < 0.15)
        {
            dpadX = 0;
        }

        if (Mathf.Abs(dpadY) < 0.15)
        {
            dpadY = 0;
        }

        if (horizontal != 0 || vertical != 0)
        {
            m_LastMovementTime = Time.realtimeSinceStartup;
            // Moving the stick drops key navigation, so the next D-pad press searches for it
            // again.
            m_KeyNavigation = null;

            var cursorPos = this.Cursor.transform.position;
            cursorPos.x += horizontal;
            cursorPos.y += vertical;

            // Projects the top-right pixel to world space and clamps the cursor to plus and minus
            // those coordinates, which are symmetric about the world origin.
            var cameraProjection = UICamera.mainCamera.ScreenToWorldPoint(new Vector3(UICamera.mainCamera.pixelWidth, UICamera.mainCamera.pixelHeight));
            cursorPos.x = Mathf.Clamp(cursorPos.x, -cameraProjection.x, cameraProjection.x);
            cursorPos.y = Mathf.Clamp(cursorPos.y, -cameraProjection.y, cameraProjection.y);

            this.Cursor.transform.position = cursorPos;
        }
        if (pitch != 0 || yaw != 0)
        {
            // Refreshed first so the scroll view belongs to the item currently under the cursor.
            UpdateItemUnderCursor();

            m_LastMovementTime = Time.realtimeSinceStartup;
            if(m_ScrollView != null)
            {
               
                // Axes the scroll view cannot move along are zeroed, and the horizontal stick is
                // negated before scaling.
                pitch = m_ScrollView.canMoveVertically ? pitch : 0;
                yaw = m_ScrollView.canMoveHorizontally ? yaw : 0;
                var offset = new Vector3(-yaw * ScrollviewSensitivity, pitch * ScrollviewSensitivity);
                m_ScrollView.MoveRelative(offset);
                m_ScrollView.RestrictWithinBounds(true, m_ScrollView.canMoveHorizontally, m_ScrollView.canMoveVertically);
            }
        }
       
        // Refreshed every frame while visible, so hover follows items that move under a still
        // cursor.
        if (Cursor.activeSelf)
        UpdateItemUnderCursor();

        if (Mathf.Abs(dpadX) > 0.15f || Mathf.Abs(dpadY) > 0.15f)
        {
            // Any UIKeyNavigation in the scene is selected when none is held or the held one is
            // inactive.
            if (m_KeyNavigation == null || !m_KeyNavigation.gameObject.activeInHierarchy)
            {
                m_KeyNavigation = FindObjectOfType<UIKeyNavigation>();
                if (m_KeyNavigation != null)
                {
                    UICamera.selectedObject = m_KeyNavigation.gameObject;
                }
            }

            // Zeroing the movement time puts the hide deadline at CursorHideDelay seconds after
            // startup, so with HideCursor on the D-pad usually hides the cursor.
            m_LastMovementTime = 0;
        }

        // True only on the frame the button goes from not pressed to pressed.
        ConfirmButton = abutton && !m_LastSubmit;
        m_LastSubmit = abutton;

        BackButton = bbutton && !m_LastBack;
        m_LastBack = bbutton;

        // Visible while HideCursor is off or within CursorHideDelay seconds of the last stick
        // movement.
        Cursor.SetActiveSafe(!HideCursor || Time.realtimeSinceStartup < (m_LastMovementTime + CursorHideDelay));

        //if there is no mouse -> cursor to navigate disable hovered item under the cursor
        if (m_ItemUnderCursor != null && !Cursor.activeSelf)
        {
            // A hidden cursor releases its hovered button back to the normal state.
            var buttonColor = m_ItemUnderCursor.GetComponent<UIButton>();
            if (buttonColor != null)
            {
                buttonColor.SetState(UIButtonColor.State.Normal, immediate: false);
            }
            m_ItemUnderCursor = null;
        }

        if (m_KeyNavigationChanged)
        {
            m_KeyNavigationChanged = false;
            // The stick or the cursor may have dropped the key navigation since the key was sent.
            var buttonColor = m_KeyNavigation == null ? null : m_KeyNavigation.GetComponent<UIButtonColor>();
            if (buttonColor != null)
            {
                buttonColor.SetState(UIButtonColor.State.Normal, immediate: false);
            }

            // revalidate key naviagation
            m_KeyNavigation = UICamera.selectedObject == null
                ? null : UICamera.selectedObject.GetComponent<UIKeyNavigation>();

            buttonColor = UICamera.selectedObject == null ? null : UICamera.selectedObject.GetComponent<UIButtonColor>();
            if (buttonColor != null)
            {
                buttonColor.SetState(UIButtonColor.State.Hover, immediate: false);
            }
        }

        if (m_KeyNavigation != null)
        {
            var dpadKeyCode = KeyCode.None;
            // Fires only on the frame the pad leaves the dead zone, and horizontal takes priority
            // over vertical.
            if (dpadX > 0.15 && m_LastDpadX == 0f)
            {
                dpadKeyCode = KeyCode.RightArrow;
            }
            else if (dpadX < -0.15 && m_LastDpadX == 0f)
            {
                dpadKeyCode = KeyCode.LeftArrow;
            }
            else if (dpadY > 0.15 && m_LastDpadY == 0f)
            {
                dpadKeyCode = KeyCode.UpArrow;
            }
            else if (dpadY < -0.15 && m_LastDpadY == 0f)
            {
                dpadKeyCode = KeyCode.DownArrow;
            }

            if (dpadKeyCode != KeyCode.None)
            {
                m_KeyNavigationChanged = true;
                m_KeyNavigation.SendMessage("OnKey", dpadKeyCode);
            }
        }

        // Stored after the dead-zone step, so a press reads as new only after the value returned
        // to zero.
        m_LastDpadX = dpadX;
        m_LastDpadY = dpadY;
    }

    #endregion

    /// <summary>
    /// Casts a 3D ray from z = -1 along +z for 10 units and picks the hit widget with the highest
    /// raycastDepth. Hits without a UIWidget are ignored. Example: widgets at depths 3 and 7
    /// resolve to the one at 7.
    /// </summary>
    private void UpdateItemUnderCursor()
    {
        const float distance = 10f;
        Vector3 cursorPos = new Vector3(this.Cursor.transform.position.x, this.Cursor.transform.position.y, -1f);

        m_LastItemUnderCursor = m_ItemUnderCursor;

        var hits = Physics.RaycastAll(cursorPos, Vector3.forward, distance);

        GameObject itemUnderCursor = null;
        // Starting at int.MinValue lets any widget win the first comparison.
        int itemUnderCursorDepth = int.MinValue;

        foreach (var raycast in hits)
        {
            UIWidget uiwidget = raycast.collider.GetComponent<UIWidget>();
            if (uiwidget == null)
            {
                continue;
            }

            if (uiwidget.raycastDepth > itemUnderCursorDepth)
            {
                itemUnderCursor = uiwidget.gameObject;
                itemUnderCursorDepth = uiwidget.raycastDepth;
            }
        }

        // Selection, hover states, scroll view and key navigation change only when the hovered
        // item changes.
        if (m_ItemUnderCursor != itemUnderCursor)
        {
            m_ItemUnderCursor = itemUnderCursor;
            UICamera.selectedObject = m_ItemUnderCursor;

            if (m_ItemUnderCursor != null && m_ItemUnderCursor != m_LastItemUnderCursor)
            {
                var buttonColor = m_ItemUnderCursor.GetComponent<UIButton>();
                if (buttonColor != null)
                {
                    buttonColor.SetState(UIButtonColor.State.Hover, immediate: false);
                }
            }

            if (m_LastItemUnderCursor != null && m_LastItemUnderCursor != m_ItemUnderCursor)
            {
                var buttonColor = m_LastItemUnderCursor.GetComponent<UIButton>();
                if (buttonColor != null)
                {
                    buttonColor.SetState(UIButtonColor.State.Normal, immediate: false);
                }
            }

            if (m_ItemUnderCursor != null)
            {
                var scrollView = m_ItemUnderCursor.GetComponent<UIDragScrollView>();
                // An item without a drag scroll view or key navigation clears the matching field.
                m_ScrollView = scrollView == null ? null : scrollView.scrollView;
                m_KeyNavigation = m_ItemUnderCursor.GetComponent<UIKeyNavigation>();
            }
            else
            {
                // With nothing under the cursor, m_KeyNavigation is kept and only the scroll view
                // is cleared.
                m_ScrollView = null;
            }
        }
    }

  

    /// <summary>
    /// Resets the confirm and back button states.
    /// </summary>
    private void ResetInput()
    {
        ConfirmButton = false;
        BackButton = false;

        // The stored previous states are cleared too, so a button still held after a reset reads
        // as a new press.
        m_LastSubmit = false;
        m_LastBack = false;
    }
}
