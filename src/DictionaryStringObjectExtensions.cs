/// <summary>
/// Reads typed values from a string-to-object map whose entries may be boxed as a different type
/// than the caller wants. Each TryGet method treats a missing key and a null value alike as absent,
/// takes an exact type match directly, tries the closest boxed alternative, and otherwise converts
/// through IConvertible with the StringConverter.Invariant provider. Objects that are not
/// IConvertible count as absent. The Get methods wrap these and return the caller's default when
/// the TryGet reports false.
/// </summary>
public static class DictionaryStringObjectExtensions {
    public static string GetStringValue(this System.Collections.Generic.IDictionary<string, object> map, string key, string defValue = null) {
        string value;
        if(map.TryGetStringValue(key, out value)) {
            return value;
        }
        return defValue;
    }

    /// <summary>
    /// Conversion exceptions from TryGetLongValue propagate; only a missing, null or
    /// non-convertible value falls back to defValue.
    /// </summary>
    public static long GetLongValue(this System.Collections.Generic.IDictionary<string, object> map, string key, long defValue = 0L) {
        long value;
        if(map.TryGetLongValue(key, out value)) {
            return value;
        }
        return defValue;
    }

    public static int GetIntValue(this System.Collections.Generic.IDictionary<string, object> map, string key, int defValue = 0) {
        int value;
        if(map.TryGetIntValue(key, out value)) {
            return value;
        }
        return defValue;
    }

    /// <summary>
    /// Strings are returned as they are; numbers and other IConvertible values are formatted with
    /// the StringConverter.Invariant provider.
    /// </summary>
    public static bool TryGetStringValue(this System.Collections.Generic.IDictionary<string, object> map, string key, out string value) {
        object tmpValue;
        if(map.TryGetValue(key, out tmpValue) && tmpValue != null) {
            if(tmpValue is string) {
                value = (string)tmpValue;
                return true;
            }
            var c = tmpValue as System.IConvertible;
            if(c != null) {
                value = c.ToString(StringConverter.Invariant);
                return true;
            }
        }
        value = null;
        return false;
    }

    /// <summary>
    /// A string that is not a valid number makes ToInt64 throw instead of returning false, and a
    /// boxed double is rounded to nearest with ties to even, so 2.5 gives 2.
    /// </summary>
    public static bool TryGetLongValue(this System.Collections.Generic.IDictionary<string, object> map, string key, out long value) {
        object tmpValue;
        if(map.TryGetValue(key, out tmpValue) && tmpValue != null) {
            if(tmpValue is long) {
                value = (long)tmpValue;
                return true;
            }
            var c = tmpValue as System.IConvertible;
            if(c != null) {
                value = c.ToInt64(StringConverter.Invariant);
                return true;
            }
        }
        value = 0L;
        return false;
    }

    public static bool TryGetIntValue(this System.Collections.Generic.IDictionary<string, object> map, string key, out int value) {
        object tmpValue;
        if(map.TryGetValue(key, out tmpValue) && tmpValue != null) {
            if(tmpValue is int) {
                value = (int)tmpValue;
                return true;
            }
            if(tmpValue is long) {
                // Checked cast: a long outside Int32 range, such as 3000000000, throws
                // OverflowException rather than wrapping.
                value = checked((int)(long)tmpValue);
                return true;
            }
            var c = tmpValue as System.IConvertible;
            if(c != null) {
                value = c.ToInt32(StringConverter.Invariant);
                return true;
            }
        }
        value = 0;
        return false;
    }

    public static bool TryGetSingleValue(this System.Collections.Generic.IDictionary<string, object> map, string key, out float value) {
        object tmpValue;
        if(map.TryGetValue(key, out tmpValue) && tmpValue != null) {
            if(tmpValue is float) {
                value = (float)tmpValue;
                return true;
            }
            if(tmpValue is double) {
                // Narrowed without a range check, so a double beyond float range becomes infinity.
                value = (float)(double)tmpValue;
                return true;
            }
            var c = tmpValue as System.IConvertible;
            if(c != null) {
                value = c.ToSingle(StringConverter.Invariant);
                return true;
            }
        }
        value = 0f;
        return false;
    }

    public static bool TryGetDoubleValue(this System.Collections.Generic.IDictionary<string, object> map, string key, out double value) {
        object tmpValue;
        if(map.TryGetValue(key, out tmpValue) && tmpValue != null) {
            if(tmpValue is double) {
                value = (double)tmpValue;
                return true;
            }
            if(tmpValue is float) {
                // A float widens to double exactly, so no precision is lost here.
                value = (float)tmpValue;
                return true;
            }
            var c = tmpValue as System.IConvertible;
            if(c != null) {
                value = c.ToDouble(StringConverter.Invariant);
                return true;
            }
        }
        value = 0d;
        return false;
    }
}
