// Stand-in for NGUI's UISlider: a progress bar the player drags.
/// <summary>
/// A draggable progress bar.
/// </summary>
public class UISlider : UIProgressBar
{
}
