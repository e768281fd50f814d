// Stand-in for Unity's GameObject: a named, tagged object holding components, the first of them its
// Transform. AddComponent wakes a script at once on an active object, on an inactive one when it becomes
// active; deactivating stops the coroutines of its scripts. SendMessage calls the named method (any access)
// of each script, as the native side's messages do.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// every live game object, in creation order
		internal static readonly List<GameObject> sAll = new List<GameObject>();

		internal readonly List<Component> mComponents = new List<Component>();
		private readonly Transform mTransform;
		private bool mActive = true;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			sAll.Add(this);
		}

		public Transform transform
		{
			get { return mTransform; }
		}

		public string tag { get; set; } = "Untagged";

		public int layer { get; set; }

		public bool activeSelf
		{
			get { return mActive; }
		}

		public bool activeInHierarchy
		{
			get { return mActive && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (mActive == value)
				return;
			bool was = activeInHierarchy;
			mActive = value;
			HierarchyActivityChanged(was);
		}

		// after this object's activeInHierarchy may have changed (SetActive, a new parent)
		internal void HierarchyActivityChanged(bool wasActive)
		{
			bool now = activeInHierarchy;
			if (wasActive == now)
				return;
			if (now)
				AwakeTree();
			else
				StopTree();
		}

		// Awake on the scripts of this object and its active children that have not woken yet
		internal void AwakeTree()
		{
			foreach (var c in mComponents.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null && !mb.mAwoken && !mb.mDestroyed && activeInHierarchy)
				{
					mb.mAwoken = true;
					mb.CallMessage("Awake");
				}
			}
			foreach (var child in mTransform.mChildren.ToArray())
				if (child.gameObject.activeInHierarchy)
					child.gameObject.AwakeTree();
		}

		private void StopTree()
		{
			foreach (var c in mComponents)
			{
				var mb = c as MonoBehaviour;
				if (mb != null)
					mb.StopAllCoroutines();
			}
			foreach (var child in mTransform.mChildren)
				child.gameObject.StopTree();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.mGameObject = this;
			mComponents.Add(c);
			var mb = c as MonoBehaviour;
			if (mb != null && activeInHierarchy)
			{
				mb.mAwoken = true;
				mb.CallMessage("Awake");
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in mComponents)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in mComponents)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		// this object's and its children's, depth first
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var result = new List<T>();
			CollectInChildren(result, includeInactive);
			return result.ToArray();
		}

		private void CollectInChildren<T>(List<T> result, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (var c in mComponents)
				if (c is T)
					result.Add((T)(object)c);
			foreach (var child in mTransform.mChildren)
				child.gameObject.CollectInChildren(result, includeInactive);
		}

		// messages are not sent to inactive objects; an error is logged where no script has the method
		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (var c in mComponents.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb != null && !mb.mDestroyed && mb.CallMessage(methodName, value))
						received = true;
				}
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// the first active object with that tag, null where there is none
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (var go in sAll)
				if (go.activeInHierarchy && go.tag == tag)
					return go;
			return null;
		}

		// clones this object, its components (without their fields) and children; nothing wakes yet
		internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(name);
			clone.mActive = mActive;
			clone.tag = tag;
			clone.layer = layer;
			map[this] = clone;
			map[mTransform] = clone.mTransform;
			clone.mTransform.SetParent(parent, false);
			clone.mTransform.localPosition = mTransform.localPosition;
			clone.mTransform.localRotation = mTransform.localRotation;
			clone.mTransform.localScale = mTransform.localScale;
			foreach (var c in mComponents)
			{
				if (c is Transform)
					continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.mGameObject = clone;
				clone.mComponents.Add(copy);
				map[c] = copy;
			}
			foreach (var child in mTransform.mChildren)
				child.gameObject.CloneTree(clone.mTransform, map);
			return clone;
		}

		// destroys the children and components (OnDestroy on each script that woke) and leaves the parent
		internal override void DestroyNow()
		{
			if (mDestroyed)
				return;
			foreach (var child in mTransform.mChildren.ToArray())
				child.gameObject.DestroyNow();
			foreach (var c in mComponents.ToArray())
				c.OnDestroyed();
			mTransform.Detach();
			mDestroyed = true;
			sAll.Remove(this);
		}
	}
}
