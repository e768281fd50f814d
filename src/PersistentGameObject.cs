using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All components on a singletom game object that will reamin between scenes.
/// </summary>
public class PersistentGameObject : MonoBehaviour 
{
    static PersistentGameObject instance = null;
    static GameObject instanceGo;

    Dictionary<string, Component> namedComponents = new Dictionary<string, Component>();

    /// get singleton game object to attach components to.
    public static PersistentGameObject Instance
    {
        get
        {
            InitInstance ();
            return instance;
        }
    }

    static void InitInstance ()
    {
        if (instanceGo == null)
        {
            instance = GameObject.FindObjectOfType <PersistentGameObject> ();
            if (instance == null)
            {
                ALNOMEX.Log.Trace ("PersistentGameObject.InitInstance()");
                instanceGo = new GameObject ("PersistentGameObject");
                ALNOMEX.Log.Trace ("PersistentGameObject.InitInstance() 1");
                instance = instanceGo.AddComponent<PersistentGameObject> ();
                ALNOMEX.Log.Trace ("PersistentGameObject.InitInstance() 2");
                GameObject.DontDestroyOnLoad (instance);
                ALNOMEX.Log.Trace ("PersistentGameObject.InitInstance() 3");
            }
            else
                instanceGo = instance.gameObject;
        }
    }

    public static event Action<bool> OnPause;

    void OnApplicationPause( bool paused )
    {
        ALNOMEX.Log.Trace ("PersistentGameObject.OnApplicationPause " + paused );
       if ( OnPause != null)
          OnPause (paused);
    }


    public static event Action OnQuit;

    void OnApplicationQuit ()
    {
        ALNOMEX.Log.Trace ("PersistentGameObject.OnApplicationQuit()");
        if (OnQuit != null)
            OnQuit ();
    }


    void Awake ()
    {
        InitInstance ();
    }

    /// <summary>
    /// Gets or creates the component with the given type an id
    /// </summary>
    /// <param name="componentId">Component identifier.</param>
    public static Component GetOrAddComponent (Type componentType, string componentId = null)
    {
        Component component = null;
        InitInstance ();

        // unnamed component
        if (string.IsNullOrEmpty (componentId))
        {
            component = instanceGo.GetComponent (componentType);
            if (component == null)
            {
                component = instanceGo.AddComponent (componentType);
            }
        }
        // named compnent
        else
        {
            Component foundNamedComponent = null;
            if (instance.namedComponents.TryGetValue (componentId, out foundNamedComponent))
                component = foundNamedComponent;
            else
            {
                component = instanceGo.AddComponent (componentType);
                instance.namedComponents.Add (componentId, component);
            }
        }
        return component;
    }

    /// <summary>
    /// Gets or creates the component with the <T> and if componentId is not null or empty 
    /// it will named new component for component with specified type <T>
    /// </summary>
    /// <returns>The or add component.</returns>
    /// <param name="componentId">Component identifier.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static T GetOrAddComponent<T>(string componentId = null) where T : Component
    {
        T component = null;
        InitInstance ();

        // unnamed component
        if (string.IsNullOrEmpty (componentId))
        {
            component = instanceGo.GetComponent<T> ();
            if (component == null)
            {
                component = instanceGo.AddComponent<T> ();
            }
        }
        // named compnent
        else
        {
            Component foundNamedComponent = null;
            if (instance.namedComponents.TryGetValue (componentId, out foundNamedComponent))
                component = foundNamedComponent as T;
            else
            {
                component = instanceGo.AddComponent<T> ();
                instance.namedComponents.Add (componentId, component);
            }
        }
        return component;
    }
       
}
