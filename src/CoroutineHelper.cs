/*
 * Gives code outside MonoBehaviours static access to StartCoroutine and StopCoroutine by attaching
 * one CoroutineHelper to the persistent game object on first use.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines on the persistent game object.
/// </summary>
public class CoroutineHelper : MonoBehaviour
{
    static CoroutineHelper instance = null;

    static CoroutineHelper Instance
    {
        get
        {
            if (instance == null)
                instance = PersistentGameObject.GetOrAddComponent<CoroutineHelper> (null);
            return instance;
        }
    }

    void Awake ()
    {
        if (instance == null)
            instance = this;
        DontDestroyOnLoad (this);
        // Disabling the behaviour only turns off its update callbacks; coroutines started on it
        // keep running.
        enabled = false;
    }

    public static Coroutine StartCoroutineWrapper (IEnumerator Coroutine)
    {
        return Instance.StartCoroutine (Coroutine);
    }

    public static void StopCoroutineWrapper (IEnumerator coroutine)
    {
        Instance.StopCoroutine (coroutine);
    }

    // runs the enumeration to its end at once
    public static void IterateSimple (IEnumerable coroutine)
    {
        // Runs synchronously: yielded values such as wait instructions are ignored, so no time
        // passes between steps.
        foreach (object step in coroutine)
        {
            GC.KeepAlive (step);
        }
    }
}
