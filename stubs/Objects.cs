// Stands in for the Unity engine: objects, components, the scene and the player loop that runs
// the scripts' Awake, Start and Update. Only what the game's scripts, its start and its tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            return IsNull(x) ? IsNull(y) : !IsNull(y) && ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        private static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        /// <summary>
        /// The object goes at the end of the frame; a GameObject takes its components with it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if ((object)obj != null)
            {
                Engine.pendingDestroy.Add(obj);
            }
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject source = (GameObject)(Object)original;
            GameObject copy = new GameObject(source.name);
            // Fields that point into the original are pointed at the copy's own parts.
            var map = new Dictionary<Object, Object> { [source] = copy, [source.transform] = copy.transform };
            foreach (Component c in source.components.Skip(1))
            {
                Component clone = (Component)c.MemberwiseClone();
                map[c] = clone;
                copy.components.Add(clone);
            }
            foreach (Component clone in copy.components.Skip(1))
            {
                for (Type t = clone.GetType(); t != null; t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(clone) is Object o && map.TryGetValue(o, out Object mapped))
                        {
                            f.SetValue(clone, mapped);
                        }
                    }
                }
            }
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.parent = parent;
            if (worldPositionStays)
            {
                copy.transform.position = source.transform.position;
            }
            Engine.Awake(copy);
            return (T)(Object)copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.scene.SelectMany(go => go.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public bool activeSelf { get; private set; } = true;

        public Transform transform => (Transform)components[0];

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        // The engine's own work on a component each frame, after the scripts' Update.
        internal virtual void EngineUpdate()
        {
        }
    }

    public class Transform : Component
    {
        internal Transform parent;

        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void Translate(Vector3 translation)
        {
            position += translation;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // The scripts' message methods are private, so they are called by name.
        internal void SendMessage(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// The scene and the player loop: what the Unity engine does for the scripts, run by the start
    /// and the tests.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();

        /// <summary>
        /// Destroys the scene before and silences its input actions, lets build create the new
        /// scene's objects, then calls Awake on them.
        /// </summary>
        public static void LoadScene(Action build)
        {
            foreach (GameObject go in scene.ToList())
            {
                DestroyNow(go);
            }
            pendingDestroy.Clear();
            InputSystem.InputAction.DisableAll();
            build();
            foreach (GameObject go in scene.ToList())
            {
                Awake(go);
            }
        }

        /// <summary>
        /// Takes the object out of the scene as a prefab: it never runs, and Instantiate copies it.
        /// </summary>
        public static GameObject MakePrefab(GameObject go)
        {
            scene.Remove(go);
            return go;
        }

        internal static void Awake(GameObject go)
        {
            foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>().ToList())
            {
                script.SendMessage("Awake");
            }
        }

        /// <summary>
        /// One frame: Start for the scripts that have not started, Update for all on active
        /// objects, the engine's components, then the objects destroyed in the frame go. Nothing
        /// is destroyed before the frame's end, and destroyed objects leave the scene.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            List<Component> live = scene.Where(go => go.activeSelf).SelectMany(go => go.components).ToList();
            foreach (MonoBehaviour script in live.OfType<MonoBehaviour>())
            {
                if (!script.started)
                {
                    script.started = true;
                    script.SendMessage("Start");
                }
            }
            foreach (MonoBehaviour script in live.OfType<MonoBehaviour>())
            {
                script.SendMessage("Update");
            }
            foreach (Component component in live)
            {
                if (component.gameObject.activeSelf)
                {
                    component.EngineUpdate();
                }
            }
            foreach (Object obj in pendingDestroy.ToList())
            {
                DestroyNow(obj);
            }
            pendingDestroy.Clear();
        }

        private static void DestroyNow(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                go.components.ForEach(c => c.destroyed = true);
                scene.Remove(go);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
            }
        }
    }
}
