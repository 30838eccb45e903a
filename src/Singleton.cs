using System;
using UnityEngine;

/// <summary>
/// Base of the game's managers: one instance of <typeparamref name="T"/> reached through
/// <see cref="Instance"/>. The instance is the one in the scene if any, else a copy of the prefab
/// named by the class's <see cref="PrefabAttribute"/> (kept across scenes when persistent), else a
/// new game object holding a <typeparamref name="T"/>.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    /// <summary>
    /// True while the instance is being made, so that calls from the Awake of the prefab's
    /// components find it instead of making another one.
    /// </summary>
    private static bool creating;

    /// <summary>
    /// Set when the application quits, after which no instance is made any more.
    /// </summary>
    private static bool applicationIsQuitting;

    /// <summary>
    /// Gets the instance, making it on first use. Answers <c>null</c> once the application is
    /// quitting, so code in OnDestroy must check it.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                return null;
            }

            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }

            if (instance == null && !creating)
            {
                creating = true;

                try
                {
                    instance = Create();
                }
                finally
                {
                    creating = false;
                }
            }

            return instance;
        }
    }

    private static T Create()
    {
        PrefabAttribute prefabAttribute = (PrefabAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(PrefabAttribute));
        GameObject prefab = prefabAttribute != null ? Resources.Load<GameObject>(prefabAttribute.Name) : null;
        GameObject singletonObject;

        if (prefab != null)
        {
            singletonObject = Instantiate(prefab);
            singletonObject.name = prefab.name;
        }
        else
        {
            singletonObject = new GameObject(typeof(T).Name);
        }

        if (prefabAttribute != null && prefabAttribute.Persistent)
        {
            DontDestroyOnLoad(singletonObject);
        }

        // The components' Awake may already have found the instance through FindObjectOfType.
        T created = singletonObject.GetComponent<T>();

        return created != null ? created : singletonObject.AddComponent<T>();
    }

    protected virtual void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }

    protected virtual void OnDestroy()
    {
        // A non-persistent manager leaves with its scene; the next scene makes its own.
        if (instance == this)
        {
            instance = null;
        }
    }
}
