/*
 * Reuses clones of a prototype GameObject. Allocate hands out an inactive spare if one is left,
 * otherwise it instantiates a new clone under a container object, and Free deactivates an object
 * and keeps it for later. Init can pre-fill the spares.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Pool
{
    private GameObject _prototype;
    private Stack<GameObject> _freeObjects = new Stack<GameObject>();
    private GameObject _parent;
    private string _poolObjectName;

    public Pool(GameObject prototype, string poolObjectName = null)
    {
        if (null == prototype)
            throw new ArgumentNullException("prototype");

        if (null == poolObjectName)
            poolObjectName = prototype.name;

        _poolObjectName = poolObjectName;

        _parent = new GameObject(poolObjectName);
        _prototype = prototype;
    }

    public GameObject Prototype
    {
        get { return _prototype; }
    }

    private static void Activate(GameObject g, bool active)
    {
        if (null == g)
            throw new ArgumentNullException();

        g.SetActive(active);
    }

    private GameObject getFreeObject()
    {
        // Spares destroyed while waiting compare equal to null under Unity's overloaded operator
        // and are dropped here.
        while (_freeObjects.Count > 0)
        {
            GameObject g = _freeObjects.Pop();
            if (null != g)
            {
                Activate(g, true);
                return g;
            }
        }

        return null;
    }

    private GameObject instantiateObject()
    {
        GameObject g = GameObject.Instantiate(_prototype);
        g.transform.parent = _parent.transform;
        return g;
    }

    public void Init(int initialCapacity)
    {
        for (int i = 0; i < initialCapacity; i++)
        {
            Free(instantiateObject());
        }
    }

    private void checkPoolObject()
    {
        // Recreates the container if it was destroyed; spares parented to it were destroyed with
        // it and are skipped by getFreeObject.
        if (null == this._parent)
        {
            _parent = new GameObject(_poolObjectName);
        }
    }

    public GameObject Allocate()
    {
        checkPoolObject();
        return getFreeObject() ?? instantiateObject();
    }

    public void Free(GameObject obj)
    {
        if (null == obj)
            return;

        // No duplicate check is made, so freeing the same object twice lets two Allocate calls
        // return it.
        _freeObjects.Push(obj);
        Activate(obj, false);
    }
}
