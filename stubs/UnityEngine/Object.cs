// Stand-in for Unity's Object: the base of engine objects. A destroyed object compares equal to null
// (==, != and the bool conversion), as in Unity. Instantiate clones a GameObject with its components and
// children; Destroy destroys at once between frames, and at the end of the frame during one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string mName = string.Empty;
		internal bool mDestroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return mName;
		}

		internal virtual void SetName(string value)
		{
			mName = value;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return !IsNull(obj);
		}

		private static bool IsNull(Object obj)
		{
			return ReferenceEquals(obj, null) || obj.mDestroyed;
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// what destroying does to this kind of object
		internal virtual void DestroyNow()
		{
			mDestroyed = true;
		}

		public static void Destroy(Object obj)
		{
			if (obj == null)
				return;
			if (EngineRunner.inFrame)
				EngineRunner.pendingDestroy.Add(obj);
			else
				obj.DestroyNow();
		}

		// The stand-in has one scene and never loads another, so every object already outlives scene loads.
		public static void DontDestroyOnLoad(Object target)
		{
		}

		// the first object of that type on an active game object, null where there is none
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (var go in GameObject.sAll.ToArray())
			{
				if (go.mDestroyed || !go.activeInHierarchy)
					continue;
				if (go is T)
					return (T)(Object)go;
				foreach (var c in go.mComponents)
					if (c is T)
						return (T)(Object)c;
			}
			return null;
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original);
		}

		private static Object Clone(Object original)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			var component = original as Component;
			var go = component != null ? component.gameObject : original as GameObject;
			if (go == null)
			{
				var copy = (Object)original.MemberwiseClone();
				copy.mName = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var clone = go.CloneTree(null, map);
			clone.name = go.name + "(Clone)";
			clone.transform.localPosition = go.transform.position;
			clone.transform.localRotation = go.transform.rotation;
			foreach (var pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			if (clone.activeInHierarchy)
				clone.AwakeTree();
			return component != null ? map[component] : clone;
		}

		// Copies what Unity serializes: all state of the engine's own components, and the public or
		// [SerializeField] fields of scripts; references into the cloned hierarchy point at the clones.
		private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour))
					continue; // the clone wakes and starts anew
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(flags))
				{
					if (!engine && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))))
						continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object mapped;
			var obj = value as Object;
			if (!ReferenceEquals(obj, null))
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			var array = value as Array;
			if (array != null)
			{
				var copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			var list = value as IList;
			if (list != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list)
					copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}
	}
}
