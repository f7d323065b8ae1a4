using UnityEngine;

public class App : MonoBehaviour
{
    private float _ScreenWidth3D;								// 3D : In local coordinates, half of screen width.
    private float _ScreenHeigth3D;								// 3D : In local coordinates, half of screen height.
    private Rect _GamplayScreen3D;                             // 3D : In local coordinates, screen size for gampeplay objects.
    private Rect _GamplayScreenInner3D;						// 3D : In local coordinates, screen size for gampeplay objects.
    public Vector2 _GameplayBorderOuter3D = Vector2.zero;
    public Vector2 _GameplayBorderInner3D = Vector2.zero;								//  3D : space around screen where gameplay objects can freely move (in local coords)

    void Awake()
    {
        _ScreenHeigth3D = Camera.main.GetComponent<Camera>().orthographicSize;
        // The half-width comes from the aspect ratio of the game view. With
        // orthographicSize 5 at 1920x1080, for example, it is 5 × 1920 / 1080 ≈ 8.89.
        _ScreenWidth3D = _ScreenHeigth3D * Screen.width / Screen.height;

        // The outer rect grows past the visible screen by the outer border on each side. With a
        // half-width of 8.89 and a border of 1, it runs from -9.89 to 9.89.
        _GamplayScreen3D = new Rect(
            -_ScreenWidth3D - _GameplayBorderOuter3D.x,
            -_ScreenHeigth3D - _GameplayBorderOuter3D.y,
            _ScreenWidth3D * 2 + _GameplayBorderOuter3D.x * 2,
            _ScreenHeigth3D * 2 + _GameplayBorderOuter3D.y * 2);
        // The inner rect shrinks inside the visible screen by the inner border on each side; a
        // border larger than the half-size gives a negative width or height.
        _GamplayScreenInner3D = new Rect(
            -_ScreenWidth3D + _GameplayBorderInner3D.x,
            -_ScreenHeigth3D + _GameplayBorderInner3D.y,
            _ScreenWidth3D * 2 - _GameplayBorderInner3D.x * 2,
            _ScreenHeigth3D * 2 - _GameplayBorderInner3D.y * 2);
    }

    /// <summary>
    /// 3D : Gets half of the width of the visible screen in local coords.
    /// </summary>
    public float ScreenWidth3D
    {
        get { return _ScreenWidth3D; }
    }

    /// <summary>
    /// 3D : Gets half of the height of the visible screen in local coords.
    /// </summary>
    public float ScreenHeight3D
    {
        get { return _ScreenHeigth3D; }
    }

    /// <summary>
    /// 3D : The screen area (in 3D local coords) in which the gameplay actually takes place (outside this area objects disappear).
    /// 3D : This is bigger than the visible screen, to hide newly spawning / despawning objects. Use <see cref="GamplayScreenInner3D"/>
    ///      to keep objects inside the visible screen.
    /// </summary>
    public Rect GamplayScreen3D
    {
        get { return _GamplayScreen3D; }
    }

    /// <summary>
    /// 3D : Gets the screen area (in local 3D coords) in which gameplay elements
    ///       are visible / controlable (inside this area you keep objects in view/game).
    /// </summary>
    public Rect GamplayScreenInner3D
    {
        get { return _GamplayScreenInner3D; }
    }

    /// <summary>
    /// 3D : Clamps the specified world position to the visible screen area (the screen part
    ///        which user can currently see.
    /// </summary>
    /// <param name="oVector">3D : Position (orientation is invariant - assumed it is buttons pressed by user).</param>
    public void ClampToScreen3D(ref Vector2 oVector)
    {
        oVector.x = Mathf.Clamp(oVector.x, -_ScreenWidth3D, _ScreenWidth3D);
        oVector.y = Mathf.Clamp(oVector.y, -_ScreenHeigth3D, _ScreenHeigth3D);
    }

    /// <summary>
    /// 3D : Clamps the specified local position to the gameplay visible screen area (the part
    ///        of screen there are normally positioned all gameplay objects (not hidden).
    /// </summary>
    /// <param name="oVector">3D : Position (orientation is invariant - assumed it is buttons pressed by user).</param>
    public void ClampToGameplayScreen3D(ref Vector2 oVector)
    {
        // Uses the same bounds as GamplayScreenInner3D, but works them out again on each call from
        // the current value of _GameplayBorderInner3D.
        oVector.x = Mathf.Clamp(oVector.x, -_ScreenWidth3D + _GameplayBorderInner3D.x, _ScreenWidth3D - _GameplayBorderInner3D.x);
        oVector.y = Mathf.Clamp(oVector.y, -_ScreenHeigth3D + _GameplayBorderInner3D.y, _ScreenHeigth3D - _GameplayBorderInner3D.y);
    }
}
