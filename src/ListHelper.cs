/*
 * Returns a new list of the elements of one that are absent from other, keeping their order and
 * duplicates.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ListHelper
{
    public static List<TValue> Subtract<TValue>(this List<TValue> one, List<TValue> other)
    {
        var result = new List<TValue>();

        for(int i = 0; i < one.Count; i++)
        {
            if(!other.Contains(one[i]))
            {
                result.Add(one[i]);
            }
        }
        
        return result;
    }
}
