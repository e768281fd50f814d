/*
 * Extension helpers over SimpleJSON nodes for presence checks, type tests, and building JSON text
 * or nodes. A missing key in SimpleJSON yields a JSONLazyCreator placeholder rather than null.
 * HasKey, TryGetValue, GetValue and IsNull all detect absence by testing for that type.
 * MakeJsonArray produces array text by concatenation, while ToJson and CreateArray produce node
 * objects.
 */
using UnityEngine;
using SimpleJSON;
using System.Text;
using System.Collections.Generic;

public static class JsonUtils
{
    public static bool HasKey(this JSONNode json, string key)
    {
        // AsObject gives null for arrays and plain values, so HasKey reports false for them.
        var cls = json.AsObject;
        if(cls == null)
        {
            return false;
        }
        var node = cls[key];
        return !(node is JSONLazyCreator);
    }

    public static bool TryGetValue(this JSONNode json, string key, out JSONNode node)
    {
        // Unlike HasKey, there is no object check here; the node's indexer is used directly.
        var elem = json[key];
        if(elem is JSONLazyCreator)
        {
            node = null;
            return false;
        }
        node = elem;
        return true;
    }

    public static string GetValue(this JSONClass json, string key)
    {
        JSONNode node;
        if(json.TryGetValue(key, out node))
        {
            // A null return marks a missing key, distinct from a present but empty value.
            return node.Value;
        }
        return null;
    }

    public static bool IsNull(this JSONNode json)
    {
        return json is JSONLazyCreator;
    }

    public static bool IsObject(this JSONNode json)
    {
        return json is JSONClass;
    }

    public static bool IsArray(this JSONNode json)
    {
        return json is JSONArray;
    }

    public static bool IsData(this JSONNode json)
    {
        return json is JSONData;
    }

    public static string MakeJsonArray<T>(T[] arr, bool quoteValues = false)
    {
        var jsonStrings = new List<string>();
        foreach(var elem in arr)
        {
            // Each element becomes its ToString text. Without quoteValues, that text must already
            // be valid JSON.
            jsonStrings.Add(elem.ToString());
        }
        return MakeJsonArray(jsonStrings, quoteValues);
    }

    public static string MakeJsonArray(IEnumerable<string> jsonStrings, bool quoteValues = false, bool format = false)
    {
        var sb = new StringBuilder();
        sb.Append('[');
        bool first = true;
        foreach(var str in jsonStrings)
        {
            if(!first)
            {
                // The separator goes before every element but the first, so unquoted {a, b} gives
                // "[a, b]" and empty input gives "[]". With format, each element starts on a
                // tab-indented new line and a newline precedes the closing bracket.
                sb.Append(", ");
            }
            else
            {
                first = false;
            }
            
            if(format)
                sb.Append("\n\t");
            if(quoteValues)
                sb.Append(new JSONData(str).ToString());
            else
                sb.Append(str);
        }
        if(format)
            sb.Append('\n');
        sb.Append(']');
        return sb.ToString();
    }

    public static JSONArray ToJson(IEnumerable<string> list)
    {
        var jsonArr = new JSONArray();
        foreach(var elem in list)
        {
            jsonArr.Add(elem);
        }
        return jsonArr;
    }

    public static JSONArray CreateArray()
    {
        return new JSONArray();
    }
    
    public static JSONClass CreateObject()
    {
        return new JSONClass();
    }

    #region Specific
        public static int[] ToIntArray(this JSONNode jsonArr)
        {
            // The array is sized from Count, and each element is read with AsInt.
            var arr = new int[jsonArr.Count];
            for(int i = 0; i < arr.Length; i++)
            {
                arr[i] = jsonArr[i].AsInt;
            }
            return arr;
        }

        public static JSONClass ToJson(Vector3 v)
        {
            var json = CreateObject();
            // Components are stored as strings, which ToVector3 reads back through AsFloat.
            json["x"] = v.x.ToString();
            json["y"] = v.y.ToString();
            json["z"] = v.z.ToString();
            return json;
        }

        public static Vector3 ToVector3(this JSONNode json)
        {
            var v = new Vector3();
            v.x = json["x"].AsFloat;
            v.y = json["y"].AsFloat;
            v.z = json["z"].AsFloat;
            return v;
        }

    #endregion

}
