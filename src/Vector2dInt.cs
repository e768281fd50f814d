/*
 * Stores a serializable integer 2D point with arithmetic, equality and implicit conversions to and
 * from Unity vectors. Conversions into the struct truncate toward zero and drop z, while
 * conversions out widen to float and set z to 0.
 */
using UnityEngine;

[System.Serializable]
public struct Vector2dInt {
    public static readonly Vector2dInt Zero = new Vector2dInt(0, 0);
    public int x;
    public int y;
    public Vector2dInt(int x, int y) {
        this.x = x;
        this.y = y;
    }
    public Vector2dInt(Vector2dInt rhs)
        : this(rhs.x, rhs.y) {
    }
    public static Vector2dInt operator -(Vector2dInt a)
    {
        return new Vector2dInt(-a.x, -a.y);
    }
    public static Vector2dInt operator -(Vector2dInt a, Vector2dInt b)
    {
        return new Vector2dInt((a.x - b.x), (a.y - b.y));
    }

    public static bool operator !=(Vector2dInt lhs, Vector2dInt rhs)
    {
        return !((lhs.x == rhs.x) && (lhs.y == rhs.y));
    }
    public static Vector2dInt operator *(float d, Vector2dInt a)
    {
        // Scaling truncates each product toward zero: (3, -3) times 0.5 gives (1, -1).
        return new Vector2dInt((int)(a.x * d), (int)(a.y *d));
    }
    public static Vector2dInt operator *(Vector2dInt a, float d)
    {
        return new Vector2dInt((int)(a.x * d), (int)(a.y *d));
    }

    public static Vector2dInt operator /(Vector2dInt a, float d)
    {
        // Division truncates the same way, so (5, 5) divided by 2 gives (2, 2).
        return new Vector2dInt((int)(a.x / d), (int)(a.y / d));
    }

    public static Vector2dInt operator +(Vector2dInt a, Vector2dInt b)
    {
        return new Vector2dInt((a.x + b.x), (a.y + b.y));
    }

    public static bool operator ==(Vector2dInt lhs, Vector2dInt rhs)
    {
        return ((lhs.x == rhs.x) && (lhs.y == rhs.y));
    }

    public static implicit operator Vector2dInt(Vector2 v)
    {
        // Because this is implicit, assigning a Vector2 of (1.9, -1.9) quietly yields (1, -1).
        return new Vector2dInt((int)v.x, (int)v.y);
    }
    public static implicit operator Vector2dInt(Vector3 v) {
        return new Vector2dInt((int)v.x, (int)v.y);
    }
    
    public static implicit operator Vector2(Vector2dInt v)
    {
        return new Vector2(v.x, v.y);
    }
    public static implicit operator Vector3(Vector2dInt v) {
        return new Vector3(v.x, v.y, 0);
    }
    
    public override bool Equals(object obj)
    {
        // Defers to the value-type default, which compares the x and y fields of two boxed values.
        return base.Equals(obj);
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
