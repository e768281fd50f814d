/*
 * Extension and static helpers for Unity Transforms. They convert points and bounds between
 * spaces, reset local values, and set single components of position, rotation or scale. Each
 * setter copies the struct property, changes one field and writes it back, leaving the other
 * fields unchanged.
 */
using UnityEngine;

public static class TransformUtils
{
	public static Vector3 ConvertPoint(Vector3 p, Transform fromTrans, Transform toTrans)
	{
		// Maps from fromTrans's local space into world space, then into toTrans's local space.
		p = fromTrans.TransformPoint(p);
		return toTrans.InverseTransformPoint(p);
	}
	
	public static Bounds ConvertBounds(Bounds b, Transform fromTrans, Transform toTrans)
	{
		// Only the two corners are converted. Rotation or negative scale can swap them per axis,
		// so Min and Max re-sort the results before SetMinMax.
		var min = ConvertPoint(b.min, fromTrans, toTrans);
		var max = ConvertPoint(b.max, fromTrans, toTrans);	
		b.SetMinMax(Vector3.Min(min, max), Vector3.Max(min, max));
		return b;
	}
	
	public static Bounds ConvertBounds(Bounds b, Transform toTrans)
	{
		// Here b is taken as world-space and only mapped into toTrans's local space.
		var min = toTrans.InverseTransformPoint(b.min);
		var max = toTrans.InverseTransformPoint(b.max);
		b.SetMinMax(Vector3.Min(min, max), Vector3.Max(min, max));
		return b;
	}

	public static void Reset(this Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

    public static void SetRotation2D(this Transform t, float rot)
    {
		t.localRotation = Quaternion.Euler(0, 0, rot);
    }

    public static void SetPos2D(this Transform t, float x, float y)
    {
		var pos = t.localPosition;
		pos.x = x;
		pos.y = y;
		t.localPosition = pos;
    }
	
	public static void Scale(this Transform t, float value)
	{
		t.localScale *= value;
	}
	
	public static void Flip(this Transform t, bool flipX, bool flipY)
	{
		var s = t.localScale;
		// The sign is set from the absolute value rather than negated, so repeated calls with the
		// same flags give the same result and magnitudes are kept.
		if(flipX)
			s.x = -Mathf.Abs(s.x);
		else
			s.x = Mathf.Abs(s.x);
		if(flipY)
			s.y = -Mathf.Abs(s.y);
		else
			s.y = Mathf.Abs(s.y);
		t.localScale = s;
	}

    public static void SetScaleX(this Transform t, float value)
    {
        var s = t.localScale;
        s.x = value;
        t.localScale = s;
    }

    public static void SetScaleY(this Transform t, float value)
    {
        var s = t.localScale;
        s.y = value;
        t.localScale = s;
    }

	public static void SetScaleXY(this Transform a_t, float a_value)
	{
		// The same value goes to x and y, and z is left unchanged.
		SetScaleXY(a_t, a_value, a_value);
	}

    public static void SetScaleXY(this Transform a_t, float a_x, float a_y)
    {
        var s = a_t.localScale;
		s.x = a_x;
		s.y = a_y;
        a_t.localScale = s;
    }

    public static void SetPosX(this Transform t, float value)
	{
		var p = t.localPosition;
		p.x = value;
		t.localPosition = p;
	}
	
	public static void SetGlobalPosX(this Transform t, float value)
	{
		// Uses world position, unlike SetPosX, which works in local space.
		var p = t.position;
		p.x = value;
		t.position = p;
	}
	
	public static void SetPosY(this Transform t, float value)
	{
		var p = t.localPosition;
		p.y = value;
		t.localPosition = p;
	}
	
	public static void SetGlobalPosY(this Transform t, float value)
	{
		var p = t.position;
		p.y = value;
		t.position = p;
	}

	public static int GetHierarchyDepth(this Transform t)
	{
		var depth = 0;
		// Counts ancestors, so a root transform returns 0 and its direct child returns 1.
		while(t.parent != null)
		{
			t = t.parent;
			depth++;
		}
		return depth;
	}
}
