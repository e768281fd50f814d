/*
 * Extension and static helpers for Unity GameObjects and Transforms. They read hierarchy names,
 * instantiate prefabs under a parent with its layer, clear or toggle children, search ancestors
 * for components, and run callbacks from coroutines. AddChild instantiates the prefab and passes
 * its transform to AddTo, which calls TransformUtils.Reset when asked to reset. The coroutine
 * helpers run on the MonoBehaviour passed in, so the callback never fires if that behaviour is
 * destroyed or its GameObject deactivated first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public static class GameObjectUtils
{
	public static void SwitchActive(this GameObject go)
	{
		go.SetActive(!go.activeSelf);
	}
	
	public static string GetHierarchyPath(this GameObject obj)
	{
		var sb = new StringBuilder();
		var t = obj.transform;
		// Names are prepended from the object upward, each preceded by '/', so child C of B under
		// root A gives "A/B/C". The root's name is added after the loop without a leading slash.
		while(t.parent != null)
		{
			sb.Insert(0, t.gameObject.name);
			sb.Insert(0, '/');
			t = t.parent;
		}
		sb.Insert(0, t.gameObject.name);
		return sb.ToString();
	}

	public static string GetChildrenTrace(this Transform t, bool traceActivity = false)
	{	
		var sb = new StringBuilder();
		traceChildren(t, 0, sb, traceActivity);
		return sb.ToString();
	}
	
	private static void traceChildren(Transform t, int depth, StringBuilder sb, bool traceActivity)
	{
		// Four spaces per depth level, so with traceActivity a grandchild line reads like "
		// Name:True".
		sb.Append(' ', 4 * depth);
		sb.Append(t.gameObject.name);
		if(traceActivity)
		{
			sb.Append(':');
			sb.Append(t.gameObject.activeSelf);
		}
		sb.Append('\n');
		foreach(Transform child in t)
		{
			traceChildren(child, depth + 1, sb, traceActivity);
		}
	}
	
	public static void ClearChildren(GameObject go)
	{
		ClearChildren(go.transform);
	}
	
	public static void ClearChildren(Transform t)
	{
		// Children are gathered into a list before any is destroyed. Each one is deactivated at
		// once because Object.Destroy only takes effect later in the frame.
		var children = new List<GameObject>();
		foreach(Transform child in t)
		{
			children.Add(child.gameObject);
		}
		foreach(var child in children)
		{
			child.SetActive(false);
			Object.Destroy(child);
		}
	}
	
	public static void SetChildrenActive(Transform t, bool value)
	{
		foreach(Transform child in t)
		{
			child.gameObject.SetActive(value);
		}
	}

	public static GameObject AddChild(this GameObject parent, GameObject prefab, bool resetTransform = true, bool setLayerRecursive = false)
	{
		var go = Object.Instantiate(prefab);
		AddTo(go.transform, parent, resetTransform, setLayerRecursive);
		return go;
	}
	
	public static T AddChild<T>(this GameObject parent, T prefab, bool resetTransform = true, bool setLayerRecursive = false) where T : Component
	{
		var component = Object.Instantiate(prefab);
		AddTo(component.transform, parent, resetTransform, setLayerRecursive);
		return component;
	}
	
	public static void AddTo(this Transform aTrans, GameObject aParent, bool aResetTransform, bool aSetLayerRecursive)
	{	
		if(aResetTransform)
		{
			// After taking the parent, Reset zeroes local position and rotation and sets unit
			// scale, placing the object at the parent's origin. The other branch keeps the
			// prefab's own local values relative to the new parent.
			aTrans.parent = aParent.transform;
			aTrans.Reset();
		}
		else
		{
			aTrans.SetParent(aParent.transform, false);
		}
		// The parent's layer goes either to the whole subtree or only to the new object itself.
		if(aSetLayerRecursive)
			SetLayerRecursively(aTrans, aParent.layer);
		else
			aTrans.gameObject.layer = aParent.layer;
	}
	
	public static void SetLayerRecursively(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		foreach(Transform child in t)
		{
			SetLayerRecursively(child, layer);
		}
	}
	
	public static T GetObjectWithTag<T>(string tagName) where T : Component
	{
		// Returns null both when no active object has the tag and when the found object lacks a T.
		var go = GameObject.FindGameObjectWithTag(tagName);
		if(go != null)
		{
			return go.GetComponent<T>();
		}
		return null;
	}

	public static List<Transform> GetChildren(this Transform t)
    {
        var res = new List<Transform>();

        foreach(Transform child in t)
            res.Add(child);

        return res;
    }

	public static T FindComponentInParents<T>(this Transform t) where T : Component
    {
        // The search starts at the parent, so a T on t itself is never returned. It recurses
        // upward and returns null once it passes the root.
        var parent = t.parent;
        if (parent == null)
            return null;

        var comp = parent.GetComponent<T>();
        if (comp != null)
            return comp;

        return FindComponentInParents<T>(parent);
    }

	public static void PlayAnimation(MonoBehaviour mb, Animation anim, System.Action onComplete)
	{
		mb.StartCoroutine(playAnimation(anim, onComplete));
	}
	
	private static IEnumerator playAnimation(Animation anim, System.Action onComplete)
	{
		anim.Play();
		// Polls once per frame until playback stops, then invokes onComplete.
		while(anim.isPlaying)
	    {
	        yield return 0;
	    }
	    onComplete();
	}
	
	public static void DelayCall(MonoBehaviour mb, float delay, System.Action callback)
	{
		mb.StartCoroutine(delayCall(delay, callback));
	}
	
	private static IEnumerator delayCall(float delay, System.Action callback)
	{
		// WaitForSeconds counts scaled time, so a time scale of zero holds the callback
		// indefinitely.
		yield return new WaitForSeconds(delay);
		callback();
	}
}
