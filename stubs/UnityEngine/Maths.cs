// A plain stand-in for the Unity engine, not the engine: its maths types, handing the
// rotations on to System.Numerics.
using System;

namespace UnityEngine;

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public static readonly Vector3 up = new Vector3(0.0f, 1.0f, 0.0f);

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static Vector3 operator *(Vector3 a, float d)
    {
        return new Vector3(a.x * d, a.y * d, a.z * d);
    }
}

public struct Quaternion
{
    private const float DEG_TO_RAD = Mathf.PI / 180.0f;

    private System.Numerics.Quaternion m_Value;

    private Quaternion(System.Numerics.Quaternion value)
    {
        m_Value = value;
    }

    public static Quaternion identity
    {
        get { return new Quaternion(System.Numerics.Quaternion.Identity); }
    }

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        return new Quaternion(System.Numerics.Quaternion.CreateFromAxisAngle(new System.Numerics.Vector3(axis.x, axis.y, axis.z), angle * DEG_TO_RAD));
    }

    // Turns z degrees about z, then x about x, then y about y
    public static Quaternion Euler(float x, float y, float z)
    {
        return new Quaternion(System.Numerics.Quaternion.CreateFromYawPitchRoll(y * DEG_TO_RAD, x * DEG_TO_RAD, z * DEG_TO_RAD));
    }

    public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        return new Quaternion(System.Numerics.Quaternion.Slerp(a.m_Value, b.m_Value, Mathf.Clamp01(t)));
    }
}

public struct Color
{
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }
}

public static class Mathf
{
    public const float PI = (float)Math.PI;
    public const float Rad2Deg = 180.0f / PI;

    public static float Cos(float f)
    {
        return (float)Math.Cos(f);
    }

    public static float Sin(float f)
    {
        return (float)Math.Sin(f);
    }

    // Halves go to the even number
    public static int RoundToInt(float f)
    {
        return (int)Math.Round(f);
    }

    public static int Min(int a, int b)
    {
        return Math.Min(a, b);
    }

    public static int Max(int a, int b)
    {
        return Math.Max(a, b);
    }

    public static float Clamp01(float value)
    {
        return Math.Clamp(value, 0.0f, 1.0f);
    }
}

public static class Random
{
    private static readonly System.Random s_Random = new System.Random();

    // max is left out
    public static int Range(int min, int max)
    {
        return s_Random.Next(min, max);
    }

    public static float Range(float min, float max)
    {
        // NextDouble stays below 1, so unlike Unity, whose float Range may return max, this one
        // never does.
        return min + (float)s_Random.NextDouble() * (max - min);
    }

    public static Vector3 insideUnitSphere
    {
        get
        {
            Vector3 point;
            do
            {
                point = new Vector3(Range(-1.0f, 1.0f), Range(-1.0f, 1.0f), Range(-1.0f, 1.0f));
            }
            while (point.x * point.x + point.y * point.y + point.z * point.z > 1.0f);
            return point;
        }
    }
}
