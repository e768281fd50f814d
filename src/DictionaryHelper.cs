/*
 * Static helpers that build new dictionaries from existing ones. They can invert keys and values,
 * combine two dictionaries by key as an intersection, union or difference, and chain a key-to-key
 * map through a value map. Each combining method fills a fresh dictionary and leaves its inputs
 * unchanged, while PrintAll and ToList only read the entries.
 */
using UnityEngine;
using System.Collections.Generic;

public static class DictionaryHelper
{
	public static Dictionary<TValue, TKey> Reflect<TKey, TValue>(Dictionary<TKey, TValue> dict)
	{
		var reflected = new Dictionary<TValue, TKey>();
		foreach(var pair in dict)
		{
			// The indexer is used rather than Add, so when two keys share a value the later one in
			// enumeration order wins: {a:1, b:1} yields {1:b} if b is enumerated last. A null
			// value would be rejected as a key.
			reflected[pair.Value] = pair.Key;
		}
		return reflected;
	}
	
	public static Dictionary<TKey, TValue> Intersection<TKey, TValue>(Dictionary<TKey, TValue> one, Dictionary<TKey, TValue> other, bool resolveWithFirst)
	{
		var result = new Dictionary<TKey, TValue>();
		foreach(var pairOne in one)
		{
			TValue otherValue;
			if(other.TryGetValue(pairOne.Key, out otherValue))
			{
				// Only keys present in both survive, and resolveWithFirst picks whether the value
				// comes from one or from other.
				result.Add(pairOne.Key, resolveWithFirst ? pairOne.Value : otherValue);
			}
		}
		return result;
	}
	
	public static Dictionary<TKey, TValue> Union<TKey, TValue>(Dictionary<TKey, TValue> one, Dictionary<TKey, TValue> other, bool resolveWithFirst)
	{
		// The dictionary copied first loses on shared keys, because the loop overwrites them. With
		// resolveWithFirst true, one {a:1} and other {a:2} give {a:1}.
		var prioritySource = resolveWithFirst ? other : one;
		var secondarySource = resolveWithFirst ? one : other;
		var result = new Dictionary<TKey, TValue>(prioritySource);
		foreach(var pair in secondarySource)
		{
			result[pair.Key] = pair.Value;
		}
		return result;
	}
	
	public static Dictionary<TKey, TValue> Subtract<TKey, TValue>(Dictionary<TKey, TValue> one, Dictionary<TKey, TValue> other)
	{
		var result = new Dictionary<TKey, TValue>();
		foreach(var pairOne in one)
		{
			// Only keys are compared, so the values stored in other are ignored.
			if(!other.ContainsKey(pairOne.Key))
			{
				result.Add(pairOne.Key, pairOne.Value);
			}
		}
		return result;
	}
	
	public static Dictionary<TKey, TValue> LinkWithKey<TKey, TValue>(Dictionary<TKey, TKey> keyDict, Dictionary<TKey, TValue> valueDict)
	{
		var result = new Dictionary<TKey, TValue>();
		foreach(var pair in keyDict)
		{
			TValue value;
			// Each entry's target key is looked up in valueDict, and entries whose target is
			// missing are dropped: keyDict {x:y} with valueDict {y:5} gives {x:5}.
			if(valueDict.TryGetValue(pair.Value, out value))
			{
				result.Add(pair.Key, value);
			}
		}
		return result;
	}
	
	public static void PrintAll<TKey, TValue>(Dictionary<TKey, TValue> dict)
	{
		foreach(var pair in dict)
		{
			ALNOMEX.Log.Trace("\nKey: " + pair.Key +
			    "\nValue: " + pair.Value +
			    "\n");
		}
	}
	
	public static List<KeyValuePair<TKey, TValue>> ToList<TKey, TValue>(Dictionary<TKey, TValue> dict)
	{
		var list = new List<KeyValuePair<TKey, TValue>>();
		foreach(var pair in dict)
		{
			list.Add(pair);
		}
		return list;
	}
}
