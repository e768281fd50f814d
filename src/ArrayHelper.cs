/*
 * Tests whether an array holds a value; a null array counts as not holding it.
 */
using System;

public static class ArrayHelper
{
    public static bool Exists<T>(T[] array, T value)
    {
        return array != null && Array.IndexOf(array, value) >= 0;
    }
}
