using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Text;
using UnityEngine;

/// <summary>
/// Provides culture invariant string convertions and manipulations.
/// </summary>
public static class StringConverter
{
	/// <summary>
	/// Culture info for invariant conversions.
	/// </summary>
	public static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
	
	/// <summary>
	/// Hot redirection of Convert.ToString.
	/// Consider as internal implementation detail.
	/// </summary>
	public static string ToString(object value)
	{
		if (value == null)
			throw new ArgumentNullException("value");

		if (value is string) 
			return (string)value; 
		if (value is bool)
			return ToString((bool)value);
		if (value is int)
			return ToString((int)value);
		if (value is float)
			return ToString((float)value);
		if (value is double)
			return ToString((double)value);
		if (value is Vector2)
			return ToString((Vector2)value);
		if (value is Vector3)
			return ToString((Vector3)value);
		if (value is TimeSpan)
			return ToString((TimeSpan)value);
		if (value is DateTime)
			return ToString((DateTime)value);
		if (value is Guid)
			return ToString((Guid)value);
		if (value is byte)
			return ToString((int)(byte)value);
		if (value is short)
			return ToString((int)(short)value);

		throw new ArgumentException("Bad value type: " + value.GetType(), "value");
	}
	
	/// <summary>
	/// Clients should not use me.
	/// </summary>
	public static string ToString(float value)
	{
		return value.ToString(Invariant);
	}
	
	/// <summary>
	/// Clients should not use me.
	/// </summary>
	public static string ToString(int value)
	{
		return value.ToString(Invariant);
	}
	
	public static string ToString(Double value)
	{
		return value.ToString(Invariant);
	}
	
	public static string ToString(DateTime value)
	{
		return value.ToString("s", Invariant);
	}
	
	public static DateTime ToDateTime(string value)
	{
		return DateTime.ParseExact(value, "s", Invariant);
	}
	
	/// <summary>
	/// Clients should not use me.
	/// </summary>
	public static string ToString(TimeSpan value)
	{
		return XmlConvert.ToString(value);
	}
	
	/// <summary>
	/// Clients should not use me.
	/// </summary>
	public static string ToString(bool value)
	{
		return value.ToString(Invariant);
	}
	
	public static bool ToBoolean(string value)
	{
		return bool.Parse(value);
	}
	
	/// <summary>
	/// Clients should not use me.
	/// </summary>
	public static string ToString(Guid guid)
	{
		return XmlConvert.ToString(guid);
	}

	public static Guid ToGuid(string value)
	{
		return XmlConvert.ToGuid(value);
	}
	
	public static TimeSpan ToTimeSpan(string value)
	{
		return XmlConvert.ToTimeSpan(value);
	}
	
	public static float ToFloat(string value)
	{
		return float.Parse(value, Invariant);
	}
	
	public static double ToDouble(string value)
	{
		return double.Parse(value, Invariant);
	}
	
	public static int ToInt32(string value)
	{
		return int.Parse(value, Invariant);
	}
	
	public static bool IsFloat(string value)
	{
		float dummy;
		return float.TryParse(value, NumberStyles.Float, Invariant, out dummy);
	}
	
	public static int TryToInt32(string value, int defaultValue)
	{
		int result;
		if (!string.IsNullOrEmpty(value) && Int32.TryParse(value, NumberStyles.Integer, Invariant, out result))
			return result;
		return defaultValue;
	}

	public static bool TryToBoolean(string value, bool defaultValue)
	{
		bool result;
		if (!string.IsNullOrEmpty(value) && Boolean.TryParse(value, out result))
			return result;
		return defaultValue;
	}
	
	public static string EnumToString<T>(T value) where T: struct, IFormattable , IComparable
	{
		if (!typeof(T).IsEnum)
			throw new ArgumentException("T must be an enumerated type.");
		
		return value.ToString("F", Invariant);
	}
	
	public static T ToEnum<T>(string value) where T: struct, IFormattable, IComparable
	{
		if (!typeof(T).IsEnum)
			throw new ArgumentException("T must be an enumerated type.");
		
		return (T)Enum.Parse(typeof(T), value, true);
	}
	
	public static T TryToEnum<T>(string value, T defaultValue) where T : struct, IFormattable, IComparable
	{
		if (!typeof(T).IsEnum)
			throw new ArgumentException("T must be an enumerated type.");
		
		if (string.IsNullOrEmpty(value))
			return defaultValue;
		
		try
		{
			return (T)Enum.Parse(typeof(T), value, true);
		}
		catch (ArgumentException)
		{
		}
		
		return defaultValue;
	}
	
	/// <summary>
	/// Converts an array of items to the comma separated list.
	/// </summary>
	/// <param name="arr">Array of items to convert.</param>
	/// <param name="separator">Separator (default is ',').</param>
	/// <param name="converter">Value converter (default will just call ToString).</param>
	/// <returns>Converted whatever thing to the string.</returns>
	public static string ToCSV<T>(IEnumerable<T> arr, string separator = ",", Converter<T, string> converter = null, string nullValue = "null")
	{
		var builder = new System.Text.StringBuilder();
		foreach (var item in arr)
		{
			var valueText = converter != null ? converter(item) : item != null ? item.ToString() : nullValue;
			if (builder.Length != 0)
				builder.Append(separator);
			builder.Append(valueText);
		}
		return builder.ToString();
	}
	
	/// <summary>
	/// Converts a vector to "x,y".
	/// </summary>
	public static string ToString(Vector2 value)
	{
		var builder = new System.Text.StringBuilder();
		builder.Append(ToString(value.x));
		builder.Append(",");
		builder.Append(ToString(value.y));
		return builder.ToString();
	}

	/// <summary>
	/// Converts a vector to "x,y,z".
	/// </summary>
	public static string ToString(Vector3 value)
	{
		var builder = new System.Text.StringBuilder();
		builder.Append(ToString(value.x));
		builder.Append(",");
		builder.Append(ToString(value.y));
		builder.Append(",");
		builder.Append(ToString(value.z));
		return builder.ToString();
	}
	
	/// <summary>
	/// Parses a vector from "x,y".
	/// </summary>
	public static Vector2 ToVector2(string value)
	{
		var parts = value.Split(',');
		if (parts.Length != 2)
			throw new ArgumentException("Bad Vector2 representation.", "value");
		return new Vector2(ToFloat(parts[0].Trim()), ToFloat(parts[1].Trim()));
	}

	/// <summary>
	/// Parses a vector from "x,y,z".
	/// </summary>
	public static Vector3 ToVector3(string value)
	{
		var parts = value.Split(',');
		if (parts.Length != 3)
			throw new ArgumentException("Bad Vector3 representation.", "value");
		return new Vector3(ToFloat(parts[0].Trim()), ToFloat(parts[1].Trim()), ToFloat(parts[2].Trim()));
	}
	
	public static DateTime ServerDateFromString(string value)
	{
		return DateTime.Parse(value);
	}
	
	public static string ServerDateToString(DateTime date)
	{
		return date.ToString("o", System.Globalization.NumberFormatInfo.InvariantInfo);
	}
}
