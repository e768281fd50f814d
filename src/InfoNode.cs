/*
 * Keeps a tree of named entries in memory, each entry being either a string or a nested InfoNode,
 * and saves or loads that tree in a binary form. Typed setters turn numbers, vectors, times, flags
 * and GUIDs into strings through StringConverter, and typed getters parse them back, falling back
 * to the caller's default when the name is absent. GetChild and CreateChild make children on
 * demand. Store writes the tree depth first, so Restore can rebuild it by reading the same stream
 * in the same order.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

public class InfoNode : ISerializableInfoStorage
{
    public bool ReadOnly
    {
        get { return false; }
    }

    /// <summary>
    /// Holds leaf strings and child InfoNode objects in one key space, so a name is either a value
    /// or a child, never both; keys compare ordinally, so "Key" and "key" are different entries.
    /// </summary>
    private readonly Dictionary<string, object> children = new Dictionary<string, object>(StringComparer.Ordinal);

    public bool TryGetValue(string name, out string value)
    {
        object node;
        // A name that holds a child node also passes this test, so the method then returns true
        // with value null, because the as-cast to string fails.
        if (children.TryGetValue(name, out node) && node != null)
        {
            value = node as string;
            return true;
        }

        value = null;
        return false;
    }

    public bool Contains(string name)
    {
        return children.ContainsKey(name);
    }

    public void SetValue(string name, string value)
    {
        // Null strings are never stored, so the dictionary holds only strings and nodes; any
        // previous value under the name is kept.
        if (null == value)
        {
            ALNOMEX.Log.Write("InfoNode", "null-value for key '{0}' ingnored", name);
            return;
        }

        children[name] = value;
    }

    public void SetValue(string name, int value)
    {
        children[name] = StringConverter.ToString(value);
    }

    public void SetValue(string name, float value)
    {
        children[name] = StringConverter.ToString(value);
    }

    public void SetValue(string name, double value)
    {
        children[name] = StringConverter.ToString(value);
    }

    public void SetValue(string name, Vector2 value)
    {
        children[name] = StringConverter.ToString(value);
    }

    public void SetValue(string name, Vector3 value)
    {
        children[name] = StringConverter.ToString(value);
    }

    public void SetValue(string name, DateTime value)
    {
        children[name] = StringConverter.ToString(value);
    }

    public void SetValue(string name, TimeSpan value)
    {
        children[name] = StringConverter.ToString(value);
    }

    public void SetValue(string name, bool value)
    {
        children[name] = StringConverter.ToString(value);
    }

    public void SetValue(string name, Guid value)
    {
        children[name] = StringConverter.ToString(value);
    }

    public bool Remove(string name)
    {
        return children.Remove(name);
    }

    public string GetString(string name, string defaultValue = null)
    {
        string value;
        if (TryGetValue(name, out value)) return value;

        return defaultValue;
    }

    public int GetInt32(string name, int defaultValue = 0)
    {
        string value;
        // The default is used only when the name is absent; a present entry is always handed to
        // StringConverter, whatever its text.
        if (TryGetValue(name, out value))
            return StringConverter.ToInt32(value);

        return defaultValue;
    }

    public float GetFloat(string name, float defaultValue = 0f)
    {
        string value;
        if (TryGetValue(name, out value))
            return StringConverter.ToFloat(value);

        return defaultValue;
    }

    public double GetDouble(string name, double defaultValue = 0d)
    {
        string value;
        if (TryGetValue(name, out value))
            return StringConverter.ToDouble(value);

        return defaultValue;
    }

    public Vector2 GetVector2(string name, Vector2 defaultValue = new Vector2())
    {
        string value;
        if (TryGetValue(name, out value))
            return StringConverter.ToVector2(value);

        return defaultValue;
    }

    public Vector3 GetVector3(string name, Vector3 defaultValue = new Vector3())
    {
        string value;
        if (TryGetValue(name, out value))
            return StringConverter.ToVector3(value);

        return defaultValue;
    }

    public DateTime GetDateTime(string name, DateTime defaultValue = new DateTime())
    {
        string value;
        if (TryGetValue(name, out value))
            return StringConverter.ToDateTime(value);

        return defaultValue;
    }

    public TimeSpan GetTimeSpan(string name, TimeSpan defaultValue = new TimeSpan())
    {
        string value;
        if (TryGetValue(name, out value))
            return StringConverter.ToTimeSpan(value);

        return defaultValue;
    }

    public bool GetBoolean(string name, bool defaultValue = false)
    {
        string value;
        if (TryGetValue(name, out value))
            return StringConverter.ToBoolean(value);

        return defaultValue;
    }

    public Guid GetGuid(string name, Guid defaultValue = new Guid())
    {
        string value;
        if (TryGetValue(name, out value)) return StringConverter.ToGuid(value);

        return defaultValue;
    }

    public IInfoStorage GetChild(string name, bool readOnly = true)
    {
        object value;
        // An existing string entry yields null here, because the as-cast to IInfoStorage fails; a
        // missing name gets a fresh empty child, so readOnly has no effect in this class.
        if (children.TryGetValue(name, out value)) return value as IInfoStorage;

        return CreateChildNode(name);
    }

    public IInfoStorage CreateChild(string name)
    {
        // When the name already holds a string, GetChild returns null and CreateChildNode then
        // throws because the name is taken; otherwise the existing or newly made child is
        // returned.
        return GetChild(name, false) ?? CreateChildNode(name);
    }

    private IInfoStorage CreateChildNode(string name)
    {
        if (Contains(name))
            throw new InvalidOperationException("Child '" + name + "' already exists.");

        InfoNode node = new InfoNode();
        children[name] = node;
        return node;
    }


    public bool RemoveChild(string name)
    {
        return children.Remove(name);
    }

    public IEnumerable<string> GetKeys()
    {
        return children.Keys;
    }

    public void Store(BinaryWriter writer)
    {
        // Layout: the entry count as a 7-bit encoded int, then for each entry the key, one
        // DataType byte, and either the child's own block written recursively or the string; for
        // example {"a":"1"} becomes count 1, "a", the String byte, "1".
        writer.Write7BitEncodedInt(children.Count);

        foreach (KeyValuePair<string, object> pair in children)
        {
            if (pair.Value == null)
                throw new Exception("InfoNode: Internal error: null-value for key " + pair.Key + " is invalid for storing");

            writer.Write(pair.Key);

            InfoNode node = pair.Value as InfoNode;

            if (null != node)
            {
                writer.Write((byte)DataType.InfoStorageNode);
                node.Store(writer);
                continue;
            }

            writer.Write((byte)DataType.String);
            writer.Write((string)pair.Value);
        }
    }

    public void Restore(BinaryReader reader)
    {
        // Existing entries are dropped first, so the node ends up holding exactly what the stream
        // describes.
        children.Clear();
        int count = reader.Read7BitEncodedInt();

        for (int i = 0; i < count; i++)
        {
            string key = reader.ReadString();
            DataType t = (DataType)reader.ReadByte();
            // Any type byte other than InfoStorageNode is read as a string, which matches the two
            // kinds Store writes; a repeated key keeps the last entry read.
            if (t == DataType.InfoStorageNode)
            {
                InfoNode node = new InfoNode();
                node.Restore(reader);
                children[key] = node;
            }
            else
            {
                children[key] = reader.ReadString();
            }
        }
    }

    public void Clear()
    {
        children.Clear();
    }
}
