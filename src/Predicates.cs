/*
 * Combines several predicates into one test (all true, all false, any true or any false), each
 * stopping at the first predicate that settles the answer.
 */
using System;

public class Predicates<T>
{
    private Predicate<T>[] _predicates;

    public Predicates(params Predicate<T>[] predicates)
    {
        // The array is kept, not copied, so a caller who passed an array and later changes it will
        // see those changes here.
        _predicates = predicates;
    }

    /// <summary>
    /// With no predicates, TrueForAll and FalseForAll give true and the two Any tests give false.
    /// </summary>
    public bool TrueForAll(T value)
    {
        for (int i = 0; i != _predicates.Length; ++i)
        {
            if (!_predicates[i](value))
                return false;
        }

        return true;
    }

    public bool FalseForAll(T value)
    {
        for (int i = 0; i != _predicates.Length; ++i)
        {
            if (_predicates[i](value))
                return false;
        }

        return true;
    }

    public bool TrueForAny(T value)
    {
        for (int i = 0; i != _predicates.Length; ++i)
        {
            if (_predicates[i](value))
                return true;
        }

        return false;
    }

    public bool FalseForAny(T value)
    {
        for (int i = 0; i != _predicates.Length; ++i)
        {
            if (!_predicates[i](value))
                return true;
        }

        return false;
    }

    public static Predicate<T> TrueForAll(params Predicate<T>[] predicates)
    {
        // Binds the instance method as a delegate, so the returned Predicate keeps the new
        // instance and its array alive.
        return new Predicate<T>(new Predicates<T>(predicates).TrueForAll);
    }

    public static Predicate<T> TrueForAny(params Predicate<T>[] predicates)
    {
        return new Predicate<T>(new Predicates<T>(predicates).TrueForAny);
    }

    public static Predicate<T> FalseForAll(params Predicate<T>[] predicates)
    {
        return new Predicate<T>(new Predicates<T>(predicates).FalseForAll);
    }

    public static Predicate<T> FalseForAny(params Predicate<T>[] predicates)
    {
        return new Predicate<T>(new Predicates<T>(predicates).FalseForAny);
    }
}
