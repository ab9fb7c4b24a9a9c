// Stand-in for the Unity engine (UnityEngine): not Unity, and it renders and plays nothing. It holds
// only the members that the game's scripts call: objects in a hierarchy with world positions,
// components, Awake/Start/Update and coroutines stepped frame by frame, box colliders for point
// queries, and the static services. Engine is the host's handle: step a frame, set the mouse, clear.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.SceneManagement { }

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Quaternion
    {
        public static readonly Quaternion identity = new Quaternion();
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return Clamp(v, 0, 1); }
    }

    public static class Time { public static float deltaTime; }

    public static class Random
    {
        static System.Random rnd = new System.Random();
        public static int Range(int min, int max) { return rnd.Next(min, max); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory only and lost when the process ends; Unity's PlayerPrefs persist between
        /// runs.
        /// </summary>
        internal static Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue) { int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { ints[key] = value; }
    }

    /// <summary>
    /// A settable field here; in Unity it is a read-only property set by the platform.
    /// </summary>
    public static class Application { public static string persistentDataPath = "."; }
    public static class Debug { public static void Log(object message) { Console.WriteLine(message); } }
    /// <summary>
    /// A fixed 1280 by 800 unless changed; Unity reports the real window size.
    /// </summary>
    public static class Screen { public static int width = 1280, height = 800; }

    public static class Input
    {
        public static Vector3 mousePosition;
        internal static bool held, wasHeld;
        public static bool GetMouseButtonDown(int button) { return held && !wasHeld; }
        public static bool GetMouseButtonUp(int button) { return !held && wasHeld; }
    }

    public class SerializeField : Attribute { }
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

    public class Object
    {
        public string name;

        /// <summary>
        /// Clones the object's whole hierarchy with its components; fields that point inside the
        /// hierarchy point at the clones.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only GameObjects can be cloned here, and rotation is ignored. The clone keeps the
            // original's name, where Unity adds (Clone).
            var map = new Dictionary<Object, Object>();
            GameObject clone = ((GameObject)original).Clone(null, map);
            foreach (Object o in map.Values)
                if (o is Component)
                    for (Type t = o.GetType(); t != typeof(Component); t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            object v = f.GetValue(o);
                            Object mapped;
                            if (v is Object && map.TryGetValue((Object)v, out mapped))
                                f.SetValue(o, mapped);
                            else if (v is Array && typeof(Object).IsAssignableFrom(v.GetType().GetElementType()))
                            {
                                Array a = (Array)((Array)v).Clone();
                                for (int i = 0; i < a.Length; i++)
                                    if (a.GetValue(i) != null && map.TryGetValue((Object)a.GetValue(i), out mapped))
                                        a.SetValue(mapped, i);
                                f.SetValue(o, a);
                            }
                        }
            clone.transform.position = position;
            Engine.roots.Add(clone);
            clone.Activate();
            return clone;
        }

        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once and accepts only a GameObject; Unity defers it to
            // the end of the frame and can also destroy single components.
            GameObject go = (GameObject)obj;
            if (go.transform.parent != null)
                go.transform.parent.children.Remove(go.transform);
            Engine.roots.Remove(go);
            go.destroyed = true;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true, destroyed;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.roots.Add(this);
        }

        GameObject() { }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            active = value;
            Activate();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            Activate();
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
                if (c is T)
                    return c as T;
            return null;
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            var list = new List<T>();
            if (activeInHierarchy)
            {
                foreach (Component c in components)
                    if (c is T)
                        list.Add(c as T);
                foreach (Transform child in transform.children)
                    list.AddRange(child.gameObject.GetComponentsInChildren<T>());
            }
            return list.ToArray();
        }

        /// <summary>Awakes the behaviours below this object that have just become active.</summary>
        internal void Activate()
        {
            // Only Awake is sent on activation; OnEnable and OnDisable are never called here,
            // unlike in Unity.
            if (!activeInHierarchy)
                return;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !((MonoBehaviour)c).awoken)
                {
                    ((MonoBehaviour)c).awoken = true;
                    ((MonoBehaviour)c).Call("Awake");
                }
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.Activate();
        }

        internal GameObject Clone(Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject { name = name, active = active };
            map[this] = go;
            foreach (Component c in components)
            {
                Component copy = c is Transform ? new Transform { localPosition = c.transform.localPosition, eulerAngles = c.transform.eulerAngles } : c.Copy();
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            go.transform = (Transform)map[transform];
            go.transform.parentT = parent;
            foreach (Transform child in transform.children)
                go.transform.children.Add(child.gameObject.Clone(go.transform, map).transform);
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

        internal Component Copy()
        {
            var c = (Component)MemberwiseClone();
            if (c is MonoBehaviour)
                ((MonoBehaviour)c).awoken = ((MonoBehaviour)c).started = false;
            return c;
        }
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 eulerAngles;

        public Transform parent { get { return parentT; } }

        public Vector3 position
        {
            // World position is only the sum of offsets; parent rotation and scale are not applied
            // as in Unity.
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }

        /// <summary>Keeps the world position.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            if (parentT != null)
                parentT.children.Remove(this);
            else
                Engine.roots.Remove(gameObject);
            parentT = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            else
                Engine.roots.Add(gameObject);
            position = world;
            gameObject.Activate();
        }

        public Transform FindChild(string childName)
        {
            return children.Find(c => c.gameObject.name == childName);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void Call(string method)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m != null)
                m.Invoke(this, null);
        }

        public void StartCoroutine(IEnumerator routine)
        {
            var c = new Engine.Coroutine { owner = this, routine = routine };
            if (c.Next())
                Engine.coroutines.Add(c);
        }
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 5;

        /// <summary>The first camera the scene made.</summary>
        public static Camera main { get { return Engine.mainCamera; } }

        /// <summary>
        /// No MainCamera tag is checked, unlike Unity, whose Camera.main is the first enabled
        /// camera with that tag.
        /// </summary>
        public Camera() { if (Engine.mainCamera == null) Engine.mainCamera = this; }

        /// <summary>
        /// The camera's rect is ignored and z passes through unchanged, whereas Unity maps through
        /// the camera's viewport and, for an orthographic camera, adds the camera's z.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * orthographicSize * Screen.width / Screen.height,
                               c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, p.z);
        }
    }

    public class Collider2D : Behaviour
    {
        public virtual bool OverlapPoint(Vector2 point) { return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 c = transform.position;
            // Rotation is ignored; Unity's box collider turns with its object.
            return isActiveAndEnabled && Math.Abs(point.x - c.x - offset.x) <= size.x / 2 && Math.Abs(point.y - c.y - offset.y) <= size.y / 2;
        }
    }

    public static class Physics2D
    {
        /// <summary>The active, enabled collider under the point with the lowest z.</summary>
        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D best = null;
            foreach (Component c in Engine.ActiveComponents())
                if (c is Collider2D && ((Collider2D)c).OverlapPoint(point)
                    && (best == null || c.transform.position.z < best.transform.position.z))
                    best = (Collider2D)c;
            return best;
        }
    }

    public class Material { public int renderQueue = 2000; }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = new Material[0];
    }

    public class SpriteRenderer : Renderer { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, isPlaying;
        /// <summary>
        /// Playing only sets the flag, which stays true until Stop; in Unity it clears when the
        /// clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>What the host drives the engine by.</summary>
    public static class Engine
    {
        internal class Coroutine
        {
            internal MonoBehaviour owner;
            internal IEnumerator routine;
            internal float wait;

            internal bool Next()
            {
                if (!routine.MoveNext())
                    return false;
                WaitForSeconds w = routine.Current as WaitForSeconds;
                wait = w == null ? 0 : w.seconds;
                return true;
            }
        }

        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static Camera mainCamera;

        internal static List<Component> ActiveComponents()
        {
            var list = new List<Component>();
            var stack = new Stack<GameObject>(roots);
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                if (!go.active)
                    continue;
                list.AddRange(go.components);
                foreach (Transform child in go.transform.children)
                    stack.Push(child.gameObject);
            }
            return list;
        }

        public static void SetMouse(Vector2 screenPoint, bool pressed)
        {
            Input.mousePosition = screenPoint;
            Input.held = pressed;
        }

        /// <summary>One frame: Start and Update of the active behaviours, coroutines, tweens.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (Component c in ActiveComponents())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || !b.isActiveAndEnabled)
                    continue;
                // Start runs just before the same behaviour's first Update in one walk, so earlier
                // behaviours may Update before later ones Start; Unity runs pending Start calls
                // before the frame's Updates.
                if (!b.started)
                {
                    b.started = true;
                    b.Call("Start");
                }
                b.Call("Update");
            }
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.owner.isActiveAndEnabled || ((c.wait -= deltaTime) <= 0 && !c.Next()))
                    coroutines.Remove(c);
            DG.Tweening.DOTween.Update(deltaTime);
            Input.wasHeld = Input.held;
        }

        /// <summary>Empties the scene, the tweens, the coroutines and PlayerPrefs.</summary>
        public static void Clear()
        {
            roots.Clear();
            coroutines.Clear();
            mainCamera = null;
            PlayerPrefs.ints.Clear();
            DG.Tweening.DOTween.KillAll();
            Input.held = Input.wasHeld = false;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour { public float fillAmount = 1; }
    public class Text : Behaviour { public string text = ""; }
}
