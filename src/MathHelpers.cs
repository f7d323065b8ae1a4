/*
 * Tests whether a point lies strictly inside a triangle, using x and y only.
 */
using UnityEngine;

public sealed class MathHelpers
{
    private MathHelpers() 
    {
    }


    public static bool PointInsideTriangle2D(Vector3 p, Vector3 p0, Vector2 p1, Vector3 p2)
    {
        float a, b, c;

        a = p0.y * p2.x - p0.x * p2.y + (p2.y - p0.y) * p.x + (p0.x - p2.x) * p.y;
        b = p0.x * p1.y - p0.y * p1.x + (p0.y - p1.y) * p.x + (p1.x - p0.x) * p.y;

        if ((a < 0) != (b < 0))
            return false;

        c = -p1.y * p2.x + p0.y * (p2.x - p1.x) + p0.x * (p1.y - p2.y) + p1.x * p2.y;

        if (c < 0)
        {
            a = -a;
            b = -b;
            c = -c;
        }

        // Example: p0 (0,0), p1 (1,0), p2 (0,1), p (0.25,0.25) gives a=b=0.25, c=1, so true;
        // points on an edge fail.
        return a > 0 && b > 0 && (a + b) < c;
    }
}
