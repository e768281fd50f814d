/*
 * Dictionary lookups that fall back instead of failing: GetValue returns a given default, and
 * GetCachedValue computes a missing value once, stores it under the key, and returns it.
 */
using System;
using System.Collections.Generic;

public static class DictionaryExtensions {
    public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue def) {
        TValue value;
        if(dict.TryGetValue(key, out value)) {
            return value;
        }
        return def;
    }

    public static TValue GetCachedValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Func<TValue> calc) {
        TValue value;
        if(dict.TryGetValue(key, out value)) {
            return value;
        }
        value = calc();
        dict[key] = value;
        return value;
    }
}
