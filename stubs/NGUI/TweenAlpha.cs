// Stand-in for NGUI's TweenAlpha: an alpha tween that does not play.
/// <summary>
/// Tweens the alpha of a widget or panel.
/// </summary>
public class TweenAlpha : UITweener
{
}
