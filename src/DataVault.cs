/// <summary>
/// Process-wide key/value store whose entries are all strings: typed setters format values through
/// StringConverter and typed getters parse them back, returning a default when the key is absent.
/// The backing Vault is either a flat InfoStorage over an ordinal dictionary or an InfoNode tree.
/// Store and Restore write it between ASCII fences that record which kind it is. Restore replaces
/// Vault with a fresh instance of that kind, so everything set before it is discarded;
/// ConvertToTree swaps flat storage for a tree in place.
/// </summary>
public static class DataVault {
    #region FENCES

    /// <summary>
    /// Both opening fences are 7 bytes long, which Restore relies on to read either one with a
    /// single ReadBytes call.
    /// </summary>
    private static readonly byte[] beginVault = System.Text.Encoding.ASCII.GetBytes("<vault>");
    private static readonly byte[] endVault = System.Text.Encoding.ASCII.GetBytes("</vault>");
    private static readonly byte[] beginInfoNode = System.Text.Encoding.ASCII.GetBytes("<inode>");
    private static readonly byte[] endInfoNode = System.Text.Encoding.ASCII.GetBytes("</inode>");

    #endregion

    /// <summary>
    /// Starts with empty flat storage whose keys compare ordinally, so lookups are case-sensitive
    /// and culture-independent.
    /// </summary>
    static DataVault() {
        Vault = new InfoStorage(new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.Ordinal));
    }

    public static ISerializableInfoStorage Vault { get; private set; }

    #region VALUES

    public static bool Contains(string name) {
        return Vault.Contains(name);
    }

    public static bool TryGetValue(string name, out string value) {
        return Vault.TryGetValue(name, out value);
    }

    /// <summary>
    /// Returns true whenever the key exists; the result says nothing about whether the text parsed,
    /// since StringConverter does the conversion.
    /// </summary>
    public static bool TryGetValue(string name, out int value) {
        string str;
        if(TryGetValue(name, out str)) {
            value = StringConverter.ToInt32(str);
            return true;
        }
        value = 0;
        return false;
    }

    public static bool TryGetValue(string name, out float value) {
        string str;
        if(TryGetValue(name, out str)) {
            value = StringConverter.ToFloat(str);
            return true;
        }
        value = 0;
        return false;
    }

    public static string GetString(string name, string defaultValue = null) {
        string value;
        if(Vault.TryGetValue(name, out value)) {
            return value;
        }
        return defaultValue;
    }

    public static bool Remove(string name) {
        return Vault.Remove(name);
    }

    public static void SetValue(string name, string value) {
        Vault.SetValue(name, value);
    }

    /// <summary>
    /// Each typed overload stores the text StringConverter produces, so the matching Get method
    /// must be used to read it back.
    /// </summary>
    public static void SetValue(string name, int value) {
        SetValue(name, StringConverter.ToString(value));
    }

    public static void SetValue(string name, bool value) {
        SetValue(name, StringConverter.ToString(value));
    }

    public static void SetValue(string name, float value) {
        SetValue(name, StringConverter.ToString(value));
    }

    public static void SetValue(string name, double value) {
        SetValue(name, StringConverter.ToString(value));
    }

    public static void SetValue(string name, UnityEngine.Vector2 value) {
        SetValue(name, StringConverter.ToString(value));
    }

    public static void SetValue(string name, UnityEngine.Vector3 value) {
        SetValue(name, StringConverter.ToString(value));
    }

    public static void SetValue(string name, System.DateTime value) {
        SetValue(name, StringConverter.ToString(value));
    }

    public static void SetValue(string name, System.TimeSpan value) {
        SetValue(name, StringConverter.ToString(value));
    }

    /// <summary>
    /// Stored as two Int32 entries under name + "_enc" and name + "_con" rather than under name
    /// itself, so GetEncodedInt32, not GetInt32, reads it back.
    /// </summary>
    public static void SetValue(string name, EncodedInt32 value) {
        value.Store(name);
    }

    public static EncodedInt32 GetEncodedInt32(string name) {
        return EncodedInt32.Restore(name);
    }
    
    /// <summary>
    /// A missing key yields defaultValue; a present key is always parsed, even when its text came
    /// from a different typed setter.
    /// </summary>
    public static int GetInt32(string name, int defaultValue = 0) {
        string value;
        if(TryGetValue(name, out value)) {
            return StringConverter.ToInt32(value);
        }
        return defaultValue;
    }

    public static float GetFloat(string name, float defaultValue = 0f) {
        string value;
        if(TryGetValue(name, out value)) {
            return StringConverter.ToFloat(value);
        }
        return defaultValue;
    }

    public static double GetDouble(string name, double defaultValue = 0f) {
        string value;
        if(TryGetValue(name, out value)) {
            return StringConverter.ToDouble(value);
        }
        return defaultValue;
    }

    public static UnityEngine.Vector2 GetVector2(string name, UnityEngine.Vector2 defaultValue = default(UnityEngine.Vector2)) {
        string value;
        if(TryGetValue(name, out value)) {
            return StringConverter.ToVector2(value);
        }
        return defaultValue;
    }

    public static UnityEngine.Vector3 GetVector3(string name, UnityEngine.Vector3 defaultValue = default(UnityEngine.Vector3)) {
        string value;
        if(TryGetValue(name, out value)) {
            return StringConverter.ToVector3(value);
        }
        return defaultValue;
    }

    public static System.DateTime GetDateTime(string name, System.DateTime defaultValue = default(System.DateTime)) {
        string value;
        if(TryGetValue(name, out value)) {
            return StringConverter.ToDateTime(value);
        }
        return defaultValue;
    }

    public static bool GetBoolean(string name, bool defaultValue = false) {
        string value;
        if(TryGetValue(name, out value)) {
            return StringConverter.ToBoolean(value);
        }
        return defaultValue;
    }

    public static System.TimeSpan GetTimeSpan(string name, System.TimeSpan defaultValue = default(System.TimeSpan)) {
        string value;
        if(TryGetValue(name, out value)) {
            return StringConverter.ToTimeSpan(value);
        }
        return defaultValue;
    }

    #endregion

    #region SERIALIZATION

    /// <summary>
    /// The fence follows the runtime type: an InfoNode vault is wrapped in &lt;inode&gt; fences,
    /// any other in &lt;vault&gt; fences.
    /// </summary>
    public static void Store(System.IO.BinaryWriter writer) {
        var tree = Vault is InfoNode;
        writer.WriteFence(tree ? beginInfoNode : beginVault);
        Vault.Store(writer);
        writer.WriteFence(tree ? endInfoNode : endVault);
    }

    public static void Restore(System.IO.BinaryReader reader) {
        // Reads 7 bytes, the shared length of both opening fences, and compares them against each.
        var beginInfo = reader.ReadBytes(beginVault.Length);
        var tree = IsEquals(beginInfo, beginInfoNode);
        // An unknown fence throws before Vault is touched, so the current contents survive; a
        // failure after this point leaves Vault as the partly restored new instance.
        if(!tree && !IsEquals(beginInfo, beginVault)) {
            throw new System.IO.IOException("DataVault: fence is not recognized");
        }
        if(tree) {
            Vault = new InfoNode();
        } else {
            Vault = new InfoStorage(new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.Ordinal));
        }
        Vault.Restore(reader);
        reader.ReadFence(tree ? endInfoNode : endVault);
    }

    /// <summary>
    /// Byte-by-byte equality; arrays of different length are never equal.
    /// </summary>
    private static bool IsEquals(byte[] p1, byte[] p2) {
        var len = p1.Length;
        if(len != p2.Length) {
            return false;
        }
        for(int i = 0; i != len; ++i) {
            if(p1[i] != p2[i]) {
                return false;
            }
        }
        return true;
    }

    #endregion

    #region OPERATORS

    public static void Clear() {
        Vault.Clear();
    }

    /// <summary>
    /// Already a tree: nothing to do. Flat InfoStorage is converted through ToInfoNode; any other
    /// storage type throws InvalidOperationException. After conversion, Store writes &lt;inode&gt;
    /// fences.
    /// </summary>
    public static void ConvertToTree() {
        if(Vault is InfoNode) {
            return;
        }
        var storage = Vault as InfoStorage;
        if(storage == null) {
            throw new System.InvalidOperationException("ConvertToTree: convertion from type '" + Vault.GetType() + "' not implemented");
        }
        Vault = storage.ToInfoNode();
    }

    #endregion
}
