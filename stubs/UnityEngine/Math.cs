// A plain stand-in for the Unity engine, not Unity itself: the vector, rotation, matrix and random
// types that the scripts and the start call, written from those calls.
namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new Vector2(0, 0);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 right => new Vector3(1, 0, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float magnitude => System.MathF.Sqrt(Dot(this, this));
    /// <summary>
    /// Unity returns a zero vector when the magnitude is near zero, but this stub divides by the
    /// magnitude, so a zero vector gives NaN components.
    /// </summary>
    public Vector3 normalized => this / magnitude;
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    // As in Unity, z is turned first, then x, then y.
    public static Quaternion Euler(float x, float y, float z) => Axis(Vector3.up, y) * Axis(Vector3.right, x) * Axis(Vector3.forward, z);
    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
    static Quaternion Axis(Vector3 a, float degrees)
    {
        float h = degrees * System.MathF.PI / 360, s = System.MathF.Sin(h);
        return new Quaternion(a.x * s, a.y * s, a.z * s, System.MathF.Cos(h));
    }
    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Quaternion p = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
        return new Vector3(p.x, p.y, p.z);
    }
    // Angles from 0 to 360, read back from the rotation matrix in the order Euler builds it.
    public Vector3 eulerAngles => new Vector3(
        Degrees(System.MathF.Asin(System.Math.Clamp(2 * (w * x - y * z), -1, 1))),
        Degrees(System.MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
        Degrees(System.MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
    static float Degrees(float radians)
    {
        float d = radians * 180 / System.MathF.PI;
        return d < 0 ? d + 360 : d;
    }
}

// Only the three rows that a 2D GUI and 3D points need; the fourth is always (0, 0, 0, 1).
public struct Matrix4x4
{
    public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23;
    public static Matrix4x4 identity => TRS(Vector3.zero, Quaternion.identity, new Vector3(1, 1, 1));
    public static Matrix4x4 TRS(Vector3 t, Quaternion q, Vector3 s)
    {
        Vector3 a = q * new Vector3(s.x, 0, 0), b = q * new Vector3(0, s.y, 0), c = q * new Vector3(0, 0, s.z);
        return new Matrix4x4 { m00 = a.x, m10 = a.y, m20 = a.z, m01 = b.x, m11 = b.y, m21 = b.z,
            m02 = c.x, m12 = c.y, m22 = c.z, m03 = t.x, m13 = t.y, m23 = t.z };
    }
    public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
        m00 * p.x + m01 * p.y + m02 * p.z + m03,
        m10 * p.x + m11 * p.y + m12 * p.z + m13,
        m20 * p.x + m21 * p.y + m22 * p.z + m23);
}

public struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    /// <summary>
    /// Here both edges count as inside. Unity's Contains leaves out the right and bottom edges, so
    /// a point exactly on x + width or y + height is inside only in this stub.
    /// </summary>
    public bool Contains(Vector2 p) => x <= p.x && p.x <= x + width && y <= p.y && p.y <= y + height;
    public override string ToString() => $"({x}, {y}, {width}, {height})";
}

public static class Random
{
    static readonly System.Random theRandom = new System.Random();
    /// <summary>
    /// Unity's float Range can return max. NextDouble stays below 1, so this stub reaches max only
    /// through float rounding.
    /// </summary>
    public static float Range(float min, float max) => min + (float)theRandom.NextDouble() * (max - min);
    public static Vector2 insideUnitCircle
    {
        get
        {
            double a = theRandom.NextDouble() * 2 * System.Math.PI, r = System.Math.Sqrt(theRandom.NextDouble());
            return new Vector2((float)(r * System.Math.Cos(a)), (float)(r * System.Math.Sin(a)));
        }
    }
}
