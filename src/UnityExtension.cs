/*
 * Collects general helpers as extension methods: hierarchy walks, type ancestry checks, paired
 * binary writers and readers, and rectangle overlap. Each binary Write method has a Read
 * counterpart that consumes the same bytes in the same order, so a stream stays aligned only when
 * calls are mirrored exactly. UpdateHelper finds its single component lazily and calls every
 * subscriber once per frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public static class UnityExtension
{
    /// <summary>
    /// Yields a depth-first pre-order walk: each child comes right before its own descendants, and
    /// the root comes first only when returnRoot is true.
    /// </summary>
    public static IEnumerable<Transform> AllSubTransforms(this Transform root, bool returnRoot = true)
    {
        if(returnRoot)
            yield return root;
        for (int i = 0, top = root.childCount; i < top; ++i)
        { 
            Transform tr = root.GetChild(i);
            yield return tr;
            foreach (var e in AllSubTransforms(tr, false))
                yield return e;
        }
    }
    public static bool IsChildOf(this Type type, Type typeParent)
    {
        bool isChildOf = false;
        // Walks the base-type chain and stops at object, so a type matches itself, typeParent
        // object never matches, and interfaces are not checked.
        for (Type temptype = type; temptype != typeof(object); temptype = temptype.GetBaseType())
        {
            if (temptype == typeParent)
            {
                isChildOf = true;
                break;
            }
        }
        return isChildOf;
    }
    #region binary stream extension

    public static void Write(this BinaryWriter Writer, Guid guid)
    {
        // Writes the 16 raw bytes with no length prefix; ReadGuid relies on that fixed size.
        Writer.Write(guid.ToByteArray());
    }
    public static Guid ReadGuid(this BinaryReader Reader)
    {
        return new Guid(Reader.ReadBytes(16));
    }
    static byte[] mFencePattern = new byte[8] { 1, 25, 231, 34, 13, 4, 0, 15 };
    public static void WriteFence(this BinaryWriter Writer)
    {
        WriteFence(Writer, mFencePattern);
    }
    public static void WriteFence(this BinaryWriter Writer, byte[] pattern)
    {
        Writer.Write(pattern);
    }
    public static void ReadFence(this BinaryReader Reader)
    {
        ReadFence(Reader, mFencePattern);
    }
    public static void ReadFence(this BinaryReader Reader, byte[] pattern)
    {
        // A mismatch is only logged; the stream has already moved past the pattern and reading
        // goes on.
        byte[] pattern_test = Reader.ReadBytes(pattern.Length);
        bool fence_valid = true;
        for (int i = 0; i < pattern.Length; ++i)
            fence_valid = fence_valid && (pattern_test[i] == pattern[i]);
        if (!fence_valid)
            Debug.LogError("ReadFence Error");
    }
    public static void WriteVector2(this BinaryWriter Writer, Vector2 param)
    {
        Writer.Write(param.x);
        Writer.Write(param.y);
    }
    public static void WriteVector3(this BinaryWriter Writer, Vector3 param)
    {
        Writer.Write(param.x);
        Writer.Write(param.y);
        Writer.Write(param.z);
    }
    
    public static void WriteUTF8String(this BinaryWriter Writer, string param)
    {
        byte[] bufArray = System.Text.Encoding.UTF8.GetBytes(param);
        // The prefix is the UTF-8 byte count, not the character count, so "é" is written as length
        // 2 followed by two bytes.
        Writer.Write(bufArray.Length);
        Writer.Write(bufArray);
    }

    public static Vector2 ReadVector2(this BinaryReader Reader)
    {
        // Arguments evaluate left to right, so x and y are read in the order WriteVector2 wrote
        // them.
        return new Vector2(Reader.ReadSingle(), Reader.ReadSingle());
    }
    public static Vector3 ReadVector3(this BinaryReader Reader)
    {
        return new Vector3(Reader.ReadSingle(), Reader.ReadSingle(), Reader.ReadSingle());
    }
    public static string ReadUTF8String(this BinaryReader Reader)
    {
        int counts = Reader.ReadInt32();
        // A zero or negative prefix returns an empty string without reading any further bytes.
        return counts > 0 ? new string(System.Text.Encoding.UTF8.GetChars(Reader.ReadBytes(counts))) : string.Empty;
    }

    #endregion 
    public static bool Intersect(this Rect a, Rect b)
    {
        // Edges that only touch do not count: an a.xMax of 10 against a b.xMin of 10 returns
        // false.
        return !(a.xMin >= b.xMax || a.xMax <= b.xMin || a.yMin >= b.yMax || a.yMax <= b.yMin);
    }
    #region unity extension
    public static void SetLayerRecursively(this GameObject RootGameObject, int Layer)
    {
        if(null == RootGameObject)
            return;

        RootGameObject.layer = Layer;
        // The array includes the root and inactive descendants, so every object below the root
        // gets the layer.
        Transform[] Transforms = RootGameObject.GetComponentsInChildren<Transform>(true);
        foreach(Transform currentTransform in Transforms)
        {
            currentTransform.gameObject.layer = Layer;
        }
    }
    #endregion

}
public class UpdateHelper : MonoBehaviour {
    static UpdateHelper instance = null;
    static UpdateHelper Instance {
        get {
            if(instance == null) {
                instance = PersistentGameObject.GetOrAddComponent<UpdateHelper>();
            }
            return instance;
        }
    }
    private event Action onUpdate;
    public static event Action OnUpdate {
        add {
            // Going through Instance means the first subscription triggers the lazy lookup of the
            // component.
            Instance.onUpdate += value;
        }
        remove {
            Instance.onUpdate -= value;
        }
    }
    void Awake() {
        if(instance == null) {
            instance = this;
        }
        // Keeps the helper, and so every subscription, alive across scene loads.
        DontDestroyOnLoad(this);
    }
    void Update() {
        if(onUpdate != null) {
            onUpdate();
        }
    }
}
