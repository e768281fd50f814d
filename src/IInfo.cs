/*
 * Defines how objects store and restore their state in a tree of named values: IInfoStorage keeps
 * values under names, with typed setters and getters for common types, plus child nodes.
 * ISerializableInfoStorage adds binary writing, reading and clearing of the whole tree, and
 * DataType names the two kinds of entry, a string or a child node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public interface IInfo
{
    void Store(IInfoStorage storage);
    void Restore(IInfoStorage storage);
}

public interface IInfoStorage
{
    bool ReadOnly { get; }

    bool TryGetValue(string name, out string value);
    bool Contains(string name);
    bool Remove(string name);

    void SetValue(string name, string value);
    void SetValue(string name, int value);
    void SetValue(string name, float value);
    void SetValue(string name, double value);
    void SetValue(string name, Vector2 value);
    void SetValue(string name, Vector3 value);
    void SetValue(string name, DateTime value);
    void SetValue(string name, TimeSpan value);
    void SetValue(string name, bool value);
    void SetValue(string name, Guid value);

    string GetString(string name, string defaultValue = null);
    int GetInt32(string name, int defaultValue = 0);
    float GetFloat(string name, float defaultValue = 0f);
    double GetDouble(string name, double defaultValue = 0d);
    /// <summary>
    /// Struct defaults are written as new Vector2() and the like because optional parameters need
    /// compile-time constants; each equals the type's zero value.
    /// </summary>
    Vector2 GetVector2(string name, Vector2 defaultValue = new Vector2());
    Vector3 GetVector3(string name, Vector3 defaultValue = new Vector3());
    DateTime GetDateTime(string name, DateTime defaultValue = new DateTime());
    TimeSpan GetTimeSpan(string name, TimeSpan defaultValue = new TimeSpan());
    bool GetBoolean(string name, bool defaultValue = false);
    Guid GetGuid(string name, Guid defaultValue = new Guid());

    /// <summary>
    /// readOnly defaults to true, so a caller must pass false to get a child it may write to.
    /// </summary>
    IInfoStorage GetChild(string name, bool readOnly = true);
    IInfoStorage CreateChild(string name);
    bool RemoveChild(string name);
    IEnumerable<string> GetKeys();
}

public interface ISerializableInfoStorage : IInfoStorage
{
    void Store(BinaryWriter writer);
    void Restore(BinaryReader reader);
    void Clear();
}

public enum DataType : byte
{
    String,
    InfoStorageNode,
}
