/*
 * Adds helpers on IInfoStorage and collections: setters that skip a value equal to its type's
 * default, and routines that store a collection or string dictionary under a named child and read
 * it back. Skipped values rely on the getters' defaults, so an absent key reads back as the value
 * that was skipped, such as 0 or false.
 */
using System;
using System.Collections.Generic;

public static class InfoStorageExtension
{
    #region set not default

    public static void SetNotDefaultValue(this IInfoStorage storage, string name, string value)
    {
        if (null == value)
            return;

        storage.SetValue(name, value);
    }

    public static void SetNotDefaultValue(this IInfoStorage storage, string name, int value)
    {
        if (value == 0)
            return;

        storage.SetValue(name, value);
    }

    public static void SetNotDefaultValue(this IInfoStorage storage, string name, float value)
    {
        if (value == 0)
            return;

        storage.SetValue(name, value);
    }

    public static void SetNotDefaultValue(this IInfoStorage storage, string name, double value)
    {
        if (value == 0d)
            return;

        storage.SetValue(name, value);
    }

    public static void SetNotDefaultValue(this IInfoStorage storage, string name, DateTime value)
    {
        if (default(DateTime) == value)
            return;

        storage.SetValue(name, value);
    }

    public static void SetNotDefaultValue(this IInfoStorage storage, string name, bool value)
    {
        if (false == value)
            return;

        storage.SetValue(name, value);
    }

    public static void SetNotDefaultValue(this IInfoStorage storage, string name, long value)
    {
        if (value == 0L)
            return;

        // long has no typed setter, so it is formatted with StringConverter.Invariant and stored
        // as text.
        storage.SetValue(name, value.ToString(StringConverter.Invariant));
    }

    public static void SetNotDefaultValue(this IInfoStorage storage, string name, Guid value)
    {
        if (default(Guid) == value)
            return;

        storage.SetValue(name, value);
    }

    #endregion

    public static void Store<T>(this ICollection<T> data, string name, IInfoStorage storage)
        where T : IInfo
    {
        IInfoStorage collNode = storage.CreateChild(name);
        // An empty or null collection writes no Count at all, and Restore then reads the missing
        // Count as 0 through GetInt32's default.
        collNode.SetNotDefaultValue("Count", data == null ? 0 : data.Count);

        if (null == data)
            return;

        int index = 0;
        foreach (IInfo info in data)
        {
            // Items go under children named "0", "1" and so on, in enumeration order, which is the
            // order Restore adds them back.
            IInfoStorage infoNode = collNode.CreateChild(index.ToString());
            info.Store(infoNode);
            ++index;
        }
    }

    public static void Restore<T>(this ICollection<T> collection, string name, IInfoStorage storage, Func<T> factory)
        where T : IInfo
    {
        IInfoStorage collNode = storage.GetChild(name);
        if (null == collNode)  // Child may not be saved because coll.count was 0 or something.
            return;

        int count = collNode.GetInt32("Count");
        // Items are appended to whatever the collection already holds; unlike the dictionary
        // Restore, nothing is cleared first.
        for (int i = 0; i != count; ++i)
        {
            IInfoStorage infoNode = collNode.GetChild(i.ToString());
            T item = factory();
            item.Restore(infoNode);
            collection.Add(item);
        }
    }

    /// <summary>
    /// Same as the factory overload, but builds each item with the parameterless constructor.
    /// </summary>
    public static void Restore<T>(this ICollection<T> collection, string name, IInfoStorage storage)
        where T : IInfo, new()
    {
        IInfoStorage collNode = storage.GetChild(name);
        if (null == collNode)
            return;

        int count = collNode.GetInt32("Count");
        for (int i = 0; i != count; ++i)
        {
            IInfoStorage infoNode = collNode.GetChild(i.ToString());
            T item = new T();
            item.Restore(infoNode);
            collection.Add(item);
        }
    }

    public static void Store(this IDictionary<string, string> dictionary, string name, IInfoStorage storage)
    {
        IInfoStorage dictNode = storage.CreateChild(name);

        foreach (KeyValuePair<string, string> pair in dictionary)
        {
            // Each pair becomes a value on the child; on InfoStorage a null value removes the key
            // instead, and on InfoNode it is logged and skipped.
            dictNode.SetValue(pair.Key, pair.Value);
        }
    }

    public static void Restore(this IDictionary<string, string> dictionary, string name, IInfoStorage storage)
    {
        // The target is emptied even when no child is found, so a missing child leaves an empty
        // dictionary.
        dictionary.Clear();

        IInfoStorage ds = storage.GetChild(name);
        if (ds == null)
            return;

        foreach (string key in ds.GetKeys())
        {
            string value;
            if (ds.TryGetValue(key, out value))
                dictionary.Add(key, value);
        }
    }

}
