/*
 * Rotates 2D vectors counter-clockwise about the origin, by degrees or by radians, using the
 * standard rotation formula.
 */
using System;
using UnityEngine;

public static class VectorExtention
{
    /// <summary>
    /// This is π/180; for example, 90 degrees becomes about 1.5708 radians.
    /// </summary>
    private const float DegToRad = 0.017453292f;

    public static Vector2 Rotate(this Vector2 v, float degrees)
    {
        return v.RotateRadians(degrees * DegToRad);
    }
    
    public static Vector2 RotateRadians(this Vector2 v, float radians)
    {
        var sin = (float)Math.Sin(radians);
        var cos = (float)Math.Cos(radians);

        var tx = v.x;
        var ty = v.y;

        // Example: (1,0) turned 90 degrees has cos≈0 and sin=1, giving about (0,1).
        return new Vector2(cos * tx - sin * ty, sin * tx + cos * ty);
    }
}
