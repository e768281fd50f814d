/*
 * Presents a flat string dictionary as a tree by joining names with dots under a prefix, so a view
 * with prefix "player" reads and writes "player.hp" when asked for "hp". Each child is marked by a
 * boolean true stored under its own full name. GetChild and CreateChild return new views over the
 * same dictionary with a longer prefix, so all views share one store and see each other's writes.
 * Writes pass through buildNameCheck, which refuses them on read-only views or containers, and
 * ToInfoNode rebuilds the flat keys into an InfoNode tree.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

public sealed class InfoStorage : ISerializableInfoStorage
{
    /// <summary>
    /// Shared by reference with every view made from this one; it may be null only for a read-only
    /// view, which then reports every name as absent.
    /// </summary>
    private IDictionary<string, string> _data;
    private string _prefixName;

    public InfoStorage(IDictionary<string, string> data, string prefix = null, bool readOnly = false)
    {
        if (null != data)
        {
            // A writable view needs a container that exists and accepts writes; a read-only view
            // accepts any container, including null.
            if (!readOnly && data.IsReadOnly)
                throw new ArgumentException("InfoStorage created read write but container is read only.", "readOnly");
        }
        else if (!readOnly)
            throw new ArgumentException("InfoStorage created read write but container is null.", "readOnly");

        this._data = data;
        this._prefixName = prefix;
        ReadOnly = readOnly;
    }

    public bool ReadOnly { get; private set; }

    #region private utils

    /// <summary>
    /// Returns the full key and, for writes (read false), checks that the view and container allow
    /// them; e.g. prefix "a.b" and name "c" give "a.b.c", while an empty prefix leaves the name
    /// unchanged. A null or empty name always throws.
    /// </summary>
    private string buildNameCheck(string name, bool read = true)
    {
        if (String.IsNullOrEmpty(name))
            throw new ArgumentNullException("name");

        if (!read)
        {
            if (ReadOnly) throw new InvalidOperationException("InfoStorage is read only.");

            if (null == _data) throw new InvalidOperationException("InfoStorage container is null.");

            if (_data.IsReadOnly) throw new InvalidOperationException("InfoStorage container is read only.");
        }

        if (String.IsNullOrEmpty(_prefixName)) return name;

        StringBuilder stringBuilder = new StringBuilder(name.Length + _prefixName.Length + 1);

        stringBuilder.Append(_prefixName);
        stringBuilder.Append('.');
        stringBuilder.Append(name);

        return stringBuilder.ToString();
    }

    #endregion

    #region properties

    public bool TryGetValue(string name, out string value)
    {
        if (null == _data)
        {
            value = null;
            return false;
        }

        name = buildNameCheck(name);
        return _data.TryGetValue(name, out value);
    }

    public bool Contains(string name)
    {
        if (null == _data) return false;

        name = buildNameCheck(name);
        return _data.ContainsKey(name);

    }

    public void SetValue(string name, string value)
    {
        // Storing null removes the key instead, so a null never reaches the dictionary.
        if (null == value)
        {
            Remove(name);
        }
        else
        {
            name = buildNameCheck(name, false);
            _data[name] = value;
        }
    }

    public bool Remove(string name)
    {
        name = buildNameCheck(name, false);

        return _data.Remove(name);
    }

    public void SetValue(string name, int value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, float value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, double value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, Vector2 value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, Vector3 value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, DateTime value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, TimeSpan value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, bool value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public void SetValue(string name, Guid value)
    {
        SetValue(name, StringConverter.ToString(value));
    }

    public Guid GetGuid(string name, Guid defaultValue = new Guid())
    {
        string value;
        if (TryGetValue(name, out value)) return StringConverter.ToGuid(value);

        return defaultValue;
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

    #endregion

    #region structure support

    public IInfoStorage GetChild(string name, bool readOnly = true)
    {
        // A child exists only when its marker key parses as true; a missing marker reads as false
        // and yields null without creating anything.
        bool exists = GetBoolean(name);
        if (!exists)
            return null;

        // The read flag passed to buildNameCheck is readOnly itself, so asking for a writable
        // child also runs the write checks on this view.
        return new InfoStorage(_data, buildNameCheck(name, readOnly), readOnly);
    }

    private IInfoStorage createChild(string name)
    {
        if (Contains(name))
            throw new InvalidOperationException("Child '" + name + "' already exists.");

        // The marker is written before the view is returned, and that marker is what lets GetChild
        // find this child later.
        SetValue(name, true);
        return new InfoStorage(_data, buildNameCheck(name, false), false);
    }

    public IInfoStorage CreateChild(string name)
    {
        // Returns the existing child as a writable view or makes one; if the name holds a value
        // GetBoolean reads as false, Contains finds it and createChild throws.
        return GetChild(name, false) ?? createChild(name);
    }

    /// <summary>
    /// Shared by every InfoStorage and emptied at the end of each call; keys are gathered here
    /// first so that the foreach over _data does not see it change.
    /// </summary>
    private static List<string> _RemoveChild_keys = new List<string>(8);
    public bool RemoveChild(string name)
    {
        if (!Contains(name)) return false;

        string fullName = buildNameCheck(name, false);
        string childPrefix = fullName + '.';
        List<string> list = _RemoveChild_keys;

        foreach (KeyValuePair<string, string> keyValuePair in _data)
        {
            // Matches the marker and everything nested under it: for child "inv" this takes "inv"
            // and "inv.0.name" but not "inventory", thanks to the trailing dot.
            if (keyValuePair.Key == fullName || keyValuePair.Key.StartsWith(childPrefix, StringComparison.Ordinal))
            {
                list.Add(keyValuePair.Key);
            }
        }

        int length = list.Count;
        for (int i = 0; i < length; i++)
        {
            _data.Remove(list[i]);
        }

        list.Clear();
        return true;
    }

    public IEnumerable<string> GetKeys()
    {
        if (String.IsNullOrEmpty(_prefixName))
        {
            foreach (string key in _data.Keys)
            {
                yield return key;
            }
        }


        // Returned names are relative to this view and include nested ones, so prefix "a" with
        // keys "a.b" and "a.b.c" yields "b" and "b.c".
        string prefix = _prefixName + '.';
        foreach (string key in _data.Keys)
        {
            if (key.StartsWith(prefix))
                yield return key.Substring(prefix.Length, key.Length - prefix.Length);
        }
    }
    #endregion

    #region special functionality - serialization, clear

    public void Store(BinaryWriter writer)
    {
        // Store, Restore and Clear act on the whole shared dictionary, not only on the keys under
        // this view's prefix.
        _data.Store(writer);
    }

    public void Restore(BinaryReader reader)
    {
        _data.Restore(reader);
    }

    public void Clear()
    {
        _data.Clear();
    }

    public InfoNode ToInfoNode()
    {
        InfoNode toRet = new InfoNode();

        // Each key scans all keys for ones nested under it, so the work grows with the square of
        // the key count.
        foreach (KeyValuePair<string, string> pair in _data)
        {
            // a child's own key only marks it; its node comes from the keys under it
            string childPrefix = pair.Key + '.';
            if (System.Linq.Enumerable.Any(_data.Keys, key => key.StartsWith(childPrefix, StringComparison.Ordinal))) continue;
            // A remaining key is walked level by level: "a.b.c" finds or makes child a, then its
            // child b, and stores the value under c; the loop stops one level short so the last
            // part becomes the value name.
            string[] levels = pair.Key.Split('.');
            IInfoStorage currentStorage = toRet;
            for (int i = 0, imax = levels.Length - 1; i != imax; ++i)
            {
                currentStorage = currentStorage.GetChild(levels[i], false);
            }

            currentStorage.SetValue(levels[levels.Length - 1], pair.Value);
        }

        return toRet;
    }
    #endregion
}
