using System;
using UnityEngine;

/// <summary>
/// Extension methods shared by the menus and workers.
/// </summary>
public static class MyExtensions
{
    /// <summary>
    /// Activates or deactivates the object; does nothing when it is null.
    /// </summary>
    public static void SetActiveSafe(this GameObject go, bool active)
    {
        if (go != null)
            go.SetActive(active);
    }

    /// <summary>
    /// Activates or deactivates the component's object; does nothing when it is null.
    /// </summary>
    public static void SetActiveSafe(this Component component, bool active)
    {
        if (component != null)
            component.gameObject.SetActive(active);
    }

    /// <summary>
    /// Short countdown text with the two largest units, for example "1d 02h", "1h 05m", "5m 07s" or "7s".
    /// With showSeconds the seconds are always appended, for example "1h 05m 07s".
    /// A span already past shows as zero.
    /// </summary>
    public static string ToString(this TimeSpan span, bool showSeconds)
    {
        if (span < TimeSpan.Zero)
            span = TimeSpan.Zero;

        string text;
        if (span.Days > 0)
            text = string.Format("{0}d {1:00}h", span.Days, span.Hours);
        else if (span.Hours > 0)
            text = string.Format("{0}h {1:00}m", span.Hours, span.Minutes);
        else if (span.Minutes > 0)
            return string.Format("{0}m {1:00}s", span.Minutes, span.Seconds);
        else
            return string.Format("{0}s", span.Seconds);

        return showSeconds ? string.Format("{0} {1:00}s", text, span.Seconds) : text;
    }

    /// <summary>
    /// The fraction (0..1) of the time from start to end that has elapsed at DateTime.UtcNow.
    /// </summary>
    public static float Progress(this DateTime end, DateTime start)
    {
        double total = (end - start).TotalSeconds;
        if (total <= 0)
            return 1f;

        return Mathf.Clamp01((float)((DateTime.UtcNow - start).TotalSeconds / total));
    }
}
