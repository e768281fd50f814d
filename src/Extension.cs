/// <summary>
/// General helpers: grid neighbours of a Vector2, random list picks, null-tolerant checks, and a
/// binary format for string dictionaries. IInfo objects are serialized by letting them write into,
/// or read from, an InfoStorage wrapped around a pooled dictionary. The dictionary Store/Restore
/// pair then moves it to or from a BinaryWriter or BinaryReader using fences and a 7-bit encoded
/// count.
/// </summary>
public static class Extension {
    public static void ForEach<T>(this System.Collections.Generic.IEnumerable<T> ie, System.Action<T> action) {
        foreach(var obj in ie) {
            action(obj);
        }
    }

    #region Vector2.GetNeighbors

    /// <summary>
    /// Lazy iterator yielding the four edge neighbours in the same order as the even entries of
    /// GetNeighbors8: y - step_y first, then +x, +y and -x.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<UnityEngine.Vector2> GetNeighbors4(
        this UnityEngine.Vector2 v, float step_x = 1.0f, float step_y = 1.0f
    ) {
        yield return new UnityEngine.Vector2(v.x, v.y - step_y);
        yield return new UnityEngine.Vector2(v.x + step_x, v.y);
        yield return new UnityEngine.Vector2(v.x, v.y + step_y);
        yield return new UnityEngine.Vector2(v.x - step_x, v.y);
    }

    public static System.Collections.Generic.IEnumerable<UnityEngine.Vector2> GetNeighbors8(
        this UnityEngine.Vector2 v, float step_x = 1.0f, float step_y = 1.0f
    ) {
        yield return new UnityEngine.Vector2(v.x, v.y - step_y);			// north
        yield return new UnityEngine.Vector2(v.x + step_x, v.y - step_y);	// north-east
        yield return new UnityEngine.Vector2(v.x + step_x, v.y);			// east
        yield return new UnityEngine.Vector2(v.x + step_x, v.y + step_y);	// south-east
        yield return new UnityEngine.Vector2(v.x, v.y + step_y);			// south
        yield return new UnityEngine.Vector2(v.x - step_x, v.y + step_y);	// south-west
        yield return new UnityEngine.Vector2(v.x - step_x, v.y);			// west
        yield return new UnityEngine.Vector2(v.x - step_x, v.y - step_y);	// north-west
    }

    #endregion

    #region IDict-serialization

    static readonly byte[] dictionaryCountFence = System.Text.Encoding.ASCII.GetBytes("!");
    static readonly byte[] beginDictionaryFence = System.Text.Encoding.ASCII.GetBytes("<dict>");
    static readonly byte[] endDictionaryFence = System.Text.Encoding.ASCII.GetBytes("</dict>");

    /// <summary>
    /// Layout: a "!" fence, then the count of non-null values as a 7-bit integer. Only when that
    /// count is above zero do key/value pairs follow, as length-prefixed strings between
    /// &lt;dict&gt; fences. Null values are left out of both the count and the pairs, with an error
    /// logged, so the reader's loop matches exactly.
    /// </summary>
    public static void Store(this System.Collections.Generic.IDictionary<string, string> info, System.IO.BinaryWriter writer) {
        writer.WriteFence(dictionaryCountFence);
        int count = System.Linq.Enumerable.Count(info, item => item.Value != null);
        writer.Write7BitEncodedInt(count);
        if(count == 0) {
            return;
        }
        writer.WriteFence(beginDictionaryFence);
        foreach(var item in info) {
            if(item.Value == null) {
                ALNOMEX.Log.Error("null-value for key " + item.Key + " skipped");
                continue;
            }
            writer.Write(item.Key);
            writer.Write(item.Value);
        }
        writer.WriteFence(endDictionaryFence);
    }

    /// <summary>
    /// Clears the target first, then mirrors Store: a zero count ends reading before any
    /// &lt;dict&gt; fence. Dictionary.Add throws on a repeated key.
    /// </summary>
    public static void Restore(this System.Collections.Generic.IDictionary<string, string> info, System.IO.BinaryReader reader) {
        info.Clear();

        reader.ReadFence(dictionaryCountFence);
        int count = reader.Read7BitEncodedInt();
        if(count == 0) {
            return;
        }
        reader.ReadFence(beginDictionaryFence);
        for(int i = 0; i != count; ++i) {
            var key = reader.ReadString();
            var value = reader.ReadString();
            info.Add(key, value);
        }
        reader.ReadFence(endDictionaryFence);
    }

    #endregion

    #region temporal IDict for store/restore IInfo

    /// <summary>
    /// Stack of spare dictionaries reused across IInfo Store and Restore calls; Alloc takes the
    /// most recently freed one, and Free clears it before pushing it back.
    /// </summary>
    static System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> _StoreRestorePool = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>(8);

    private static System.Collections.Generic.Dictionary<string, string> AllocStoreRestoreDict() {
        if(_StoreRestorePool.Count > 0) {
            var index = _StoreRestorePool.Count - 1;
            var dict = _StoreRestorePool[index];
            _StoreRestorePool.RemoveAt(index);
            return dict;
        }
        return new System.Collections.Generic.Dictionary<string, string>();
    }

    private static void FreeStoreRestoreDict(System.Collections.Generic.Dictionary<string, string> dict) {
        dict.Clear();
        _StoreRestorePool.Add(dict);
    }
    #endregion

    #region IInfo-serialization

    /// <summary>
    /// The pooled dictionary goes back to the pool only after the write; if info.Store or the write
    /// throws, it is not returned, and the next Alloc simply creates another.
    /// </summary>
    public static void Store(this IInfo info, System.IO.BinaryWriter writer) {
        var store = AllocStoreRestoreDict();
        var storage = new InfoStorage(store);
        info.Store(storage);
        store.Store(writer);
        FreeStoreRestoreDict(store);
    }

    static readonly InfoStorage EmptyReadonlyStorage = new InfoStorage(null, null, readOnly: true);

    /// <summary>
    /// A null reader makes info restore from a shared empty read-only storage, so it sees no keys;
    /// otherwise the dictionary is filled from the stream before info reads it through a read-only
    /// wrapper.
    /// </summary>
    public static void Restore(this IInfo info, System.IO.BinaryReader reader) {
        if(reader == null) {
            info.Restore(EmptyReadonlyStorage);
        } else {
            var restore = AllocStoreRestoreDict();
            var storage = new InfoStorage(restore, readOnly: true);
            restore.Restore(reader);
            info.Restore(storage);
            FreeStoreRestoreDict(restore);
        }
    }

    /// <summary>
    /// Seven bits per byte, lowest first, with the high bit set on every byte except the last: 300
    /// is written as 0xAC 0x02. Negative values are treated as unsigned and take 5 bytes.
    /// </summary>
    public static void Write7BitEncodedInt(this System.IO.BinaryWriter writer, int value) {
        uint v = (uint)value;
        while(v >= 0x80U) {
            writer.Write((byte)(v | 0x80U));
            v >>= 7;
        }
        writer.Write((byte)v);
    }

    public static int Read7BitEncodedInt(this System.IO.BinaryReader reader) {
        int value = 0;
        int shift = 0;
        byte b;
        do {
            // A shift of 35 means five bytes were already consumed, the most an Int32 needs, so a
            // sixth continuation byte is rejected as malformed.
            if(shift == 0x23) {
                throw new System.FormatException("Format_Bad7BitInt32");
            }
            b = reader.ReadByte();
            value |= (b & 0x7f) << shift;
            shift += 7;
        } while((b & 0x80) != 0);
        return value;
    }

    #endregion

    /// <summary>
    /// Range's upper bound is exclusive for ints, so every index from 0 to Count - 1 can be picked.
    /// </summary>
    public static bool TryGetRandomElement<T>(this System.Collections.Generic.IList<T> collection, out T element) {
        if(collection == null || collection.Count == 0) {
            element = default(T);
            return false;
        }
        element = collection[UnityEngine.Random.Range(0, collection.Count)];
        return true;
    }

    public static T GetRandomElement<T>(this System.Collections.Generic.IList<T> list, T defValue = default(T)) {
        T element;
        if(list.TryGetRandomElement(out element)) {
            return element;
        }
        return defValue;
    }

    public static bool IsNullOrEmpty(this string text) {
        return string.IsNullOrEmpty(text);
    }

    public static bool IsNullOrEmpty<T>(this System.Collections.Generic.IList<T> list) {
        return list == null || list.Count == 0;
    }

    /// <summary>
    /// Invokes the delegate only when one is set, so callers need no null check.
    /// </summary>
    public static void Fire(this CancelAction action) {
        if(action != null) {
            action();
        }
    }
}
