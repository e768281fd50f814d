/*
 * Minimal test support: a marker attribute for test methods and an array equality assertion that
 * throws on the first mismatch.
 */
using System;
using System.Collections.Generic;

namespace UnitTest
{
    [AttributeUsage(AttributeTargets.Method)]
    public class TestMethodAttribute : Attribute
    {
    }

    public static class Assert
    {
        public static void Equal<T>(T[] expected, T[] actual)
        {
            // Two null arrays count as equal, while one null array fails.
            if (expected == null || actual == null)
            {
                if (expected != null || actual != null)
                    throw new Exception("Assert.Equal failed: one of the arrays is null");
                return;
            }
            if (expected.Length != actual.Length)
                throw new Exception("Assert.Equal failed: length " + expected.Length + " != " + actual.Length);
            for (int i = 0; i < expected.Length; i++)
            {
                // Elements compare with the type's default equality, so reference types go through
                // their Equals.
                if (!EqualityComparer<T>.Default.Equals(expected[i], actual[i]))
                    throw new Exception("Assert.Equal failed at index " + i);
            }
        }
    }
}
