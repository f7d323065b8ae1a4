using UnityEngine;

public static class AngleUtil
{
    #region Methods

    /// <summary>
    /// Returns normalized (0 to 360 degrees) angle
    /// </summary>
    public static float GetNormalizedAngle(float angle)
    {
        // C# % keeps the sign of the dividend. For example, -30 % 360 is -30, which the step below
        // shifts to 330.
        float normalizedAngle = angle % 360.0f;

        if (normalizedAngle < 0.0f)
            normalizedAngle += 360.0f;

        return normalizedAngle;
    }

    /// <summary>
    /// Returns true if angle is forward
    /// </summary>
    public static bool IsForwardAngle(float angle)
    {
        float normalizedAngle = GetNormalizedAngle(angle);
        // The bounds are strict, so exactly 90 or 270 does not count as forward.
        return normalizedAngle < 270.0f && normalizedAngle > 90.0f;
    }


    #endregion
}
