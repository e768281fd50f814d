// Stand-in for Unity's Component, Behaviour and MonoBehaviour. A script's magic methods (Awake, Start,
// Update, OnGUI, OnDestroy, OnApplicationPause, OnApplicationQuit) and SendMessage targets are found by
// name, of any access, and called by reflection, as Unity does; an exception thrown in one is logged
// (Debug.LogException) and the engine goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;

		public GameObject gameObject
		{
			get { return mGameObject; }
		}

		public Transform transform
		{
			get { return mGameObject.transform; }
		}

		internal override string GetName()
		{
			return mGameObject != null ? mGameObject.name : base.GetName();
		}

		internal override void SetName(string value)
		{
			if (mGameObject != null)
				mGameObject.name = value;
			else
				base.SetName(value);
		}

		public T GetComponent<T>()
		{
			return mGameObject.GetComponent<T>();
		}

		internal override void DestroyNow()
		{
			if (mDestroyed)
				return;
			if (this is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			if (mGameObject != null)
				mGameObject.mComponents.Remove(this);
			OnDestroyed();
		}

		// the component goes, alone or with its game object
		internal virtual void OnDestroyed()
		{
			mDestroyed = true;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> sMethods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		internal bool mAwoken;
		internal bool mStarted;

		// runs the routine to its first yield at once; null (and an error logged) on an inactive object
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(this, routine);
			Coroutine.sRunning.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var c in Coroutine.sRunning.ToArray())
				if (c.mOwner == this && c.mRoutine == routine)
					c.Stop();
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.mOwner == this)
				routine.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (var c in Coroutine.sRunning.ToArray())
				if (c.mOwner == this)
					c.Stop();
		}

		internal override void OnDestroyed()
		{
			StopAllCoroutines();
			if (mAwoken)
				CallMessage("OnDestroy");
			base.OnDestroyed();
		}

		// calls this script's method of that name (none or one parameter); false where it has none
		internal bool CallMessage(string method, object arg = null)
		{
			var m = FindMethod(GetType(), method);
			if (m == null)
				return false;
			try
			{
				m.Invoke(this, m.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		private static MethodInfo FindMethod(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			MethodInfo found;
			if (sMethods.TryGetValue(key, out found))
				return found;
			var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(flags))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
			sMethods[key] = found;
			return found;
		}
	}
}
