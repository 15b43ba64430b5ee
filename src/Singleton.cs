/*
 * Generic base that gives each MonoBehaviour subclass one shared instance that survives scene
 * loads. The Instance getter finds or creates the object lazily, Awake keeps the first instance
 * and destroys later duplicates, and once application quit begins the getter returns null.
 */
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour
    where T : Component
{
    // the corrent instance
    private static T instance;
    //whether the application is quitting
    private static bool applicationIsQuitting;

    //exposes the singleton instance to everything
    public static T Instance
    {
        get
        {
            // Once OnApplicationQuit sets the flag nothing here clears it, so every later access
            // warns and returns null.
            if (applicationIsQuitting)
            {
                Debug.LogWarning($"[Singleton] Instance '{typeof(T)}' already destroyed. Returning null.");
                return null;
            }

            // Return the instance if it is seen by Unity
            if (instance == null)
            {
                instance = FindObjectOfType<T>();

                // Create a new game object and assign this singleton as its value
                // if absolutely necessary
                if (instance == null)
                {
                    // A new GameObject named after T; AddComponent runs that component's Awake,
                    // which registers it and marks it persistent.
                    GameObject go = new GameObject
                    {
                        name = typeof(T).Name
                    };
                    instance = go.AddComponent<T>();
                }
            }

            // Returning the instance
            return instance;
        }
    }

    protected virtual void Awake()
    {
        // returns the current instance if it already exists
        // in the scene and destroys any other similar instances
        // The getter may already hold this object when another script read Instance before this Awake.
        if (instance == null || instance == this as T)
        {
            instance = this as T;
            // This sets up persistence between scenes
            if (Application.isPlaying)
                DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Destroys the whole duplicate GameObject, including any other components on it.
            Destroy(gameObject);
        }
    }

    // indicates if the singleton instance is initialized or not
    public static bool IsInitialized => instance != null;

    protected virtual void OnApplicationQuit()
    {
        // If this is called, Application is quiting
        applicationIsQuitting = true;
    }
}
