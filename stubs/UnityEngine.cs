// Stand-in for the game engine (UnityEngine): only the members that the plug-in, the example and the tests call.
// There is no frame loop: AddComponent runs a component's Awake, OnEnable and Start at once, and Destroy acts at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<GameObject> liveObjects = new List<GameObject>();

        public string name;

        public static void Destroy(Object obj)
        {
            // Only GameObjects are destroyed here, so passing a component does nothing, whereas
            // Unity's Destroy removes that component.
            GameObject gameObject = obj as GameObject;
            if (gameObject != null && liveObjects.Remove(gameObject))
            {
                gameObject.transform.SetParent(null);
                foreach (Transform child in gameObject.transform.children.ToList())
                {
                    Destroy(child.gameObject);
                }
                foreach (Component component in gameObject.components)
                {
                    component.SendMessage("OnDestroy");
                }
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).dontDestroyOnLoad = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return liveObjects.SelectMany(gameObject => new Object[] { gameObject }.Concat(gameObject.components)).OfType<T>().ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        public readonly Transform transform;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            liveObjects.Add(this);
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            component.SendMessage("Awake");
            component.SendMessage("OnEnable");
            component.SendMessage("Start");
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Calls the method on this component only, while Unity's SendMessage reaches every
        /// MonoBehaviour on the GameObject.
        /// </summary>
        internal void SendMessage(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method != null)
            {
                method.Invoke(this, null);
            }
        }
    }

    public class MonoBehaviour : Component
    {
        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Vector3 forward = new Vector3(0f, 0f, 1f);

        public Transform parent { get; private set; }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            if (parent != null)
            {
                parent.children.Remove(this);
            }
            parent = newParent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }
    }

    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }

    public class Canvas : Component
    {
    }

    public static class Resources
    {
        /// <summary>
        /// Makes a new empty object named after the path, whatever the path is, where Unity loads
        /// the engine's built-in asset.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object, new()
        {
            T resource = new T();
            resource.name = path;
            return resource;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToList())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        // A field rather than an event, so that a host starting afresh can set it to null.
        public static Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // Unloads the previous scene's objects (all but those marked DontDestroyOnLoad), lets the host put the new
        // scene's objects in place, then raises sceneLoaded.
        public static void LoadScene(string sceneName, Action placeObjects = null)
        {
            // The whole load happens within this call, while Unity's LoadScene completes the load
            // in the next frame.
            foreach (GameObject gameObject in Object.liveObjects.Where(live => live.transform.parent == null && !live.dontDestroyOnLoad).ToList())
            {
                Object.Destroy(gameObject);
            }
            if (placeObjects != null)
            {
                placeObjects();
            }
            if (sceneLoaded != null)
            {
                sceneLoaded(new Scene { name = sceneName }, LoadSceneMode.Single);
            }
        }
    }
}
