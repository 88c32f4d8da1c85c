// Stand-in for the Unity engine's core (Unity is not rebuilt here): objects, the scene hierarchy, components,
// their lifecycle (Awake, OnEnable, Start, Update, OnDisable), coroutines and the frame loop that drives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object reads as null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object obj) => obj != null;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        // Reads as null at once; leaves the hierarchy at the end of the frame.
        public static void Destroy(Object obj)
        {
            // This stub calls neither OnDisable nor OnDestroy, unlike Unity, which calls both.
            // Unity also treats the object as alive until the current Update loop ends.
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                go.components.ForEach(c => c.destroyed = true);
                foreach (Transform child in go.transform) Destroy(child.gameObject);
                Engine.destroyedObjects.Add(go);
            }
        }

        /// <summary>
        /// This stub does nothing here; Unity moves the object to a scene that is kept when a new
        /// scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
        }

        // Clones the object with its children and components; fields that pointed into the original's
        // hierarchy point at the clone's counterparts.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = Copy(original, map);
            foreach (Component component in map.Values.OfType<Component>())
                for (Type type = component.GetType(); type != null; type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object value && map.TryGetValue(value, out Object counterpart))
                            field.SetValue(component, counterpart);
            foreach (var pair in map.Where(pair => pair.Key is GameObject))
                ((GameObject)pair.Value).activeSelf = ((GameObject)pair.Key).activeSelf;
            clone.transform.position = position;
            clone.transform.SetParent(parent);
            return clone;
        }

        // Built inactive, so that nothing wakes before the references are mended.
        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { activeSelf = false };
            map[original] = copy;
            map[original.transform] = copy.transform;
            ((RectTransform)copy.transform).sizeDelta = ((RectTransform)original.transform).sizeDelta;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                Component clone = component.Clone();
                clone.gameObject = copy;
                copy.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in original.transform) Copy(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        // Every object is a UI object here, with a RectTransform.
        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = Add(new T { gameObject = this });
            Engine.Sync(this);
            return component;
        }

        internal T Add<T>(T component) where T : Component
        {
            components.Add(component);
            if (component is MonoBehaviour behaviour) Engine.behaviours.Add(behaviour);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Sync(this);
        }

        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(go => go.name == name && !go.destroyed && go.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Clone()
        {
            var clone = (Component)MemberwiseClone();
            clone.Cloned();
            return clone;
        }

        internal virtual void Cloned()
        {
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 position;

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            Engine.Sync(gameObject);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// Here the rect is sizeDelta alone; in Unity it also depends on the anchors and the
        /// parent's size.
        /// </summary>
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, enabledNow, started;

        // Runs to the first yield at once.
        public void StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);

        internal void Call(string method)
        {
            try
            {
                GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal override void Cloned() => awoken = enabledNow = started = false;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame
    {
    }

    public class HideInInspector : Attribute
    {
    }

    // The player loop: one call runs one frame.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyedObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Action> nextFrame = new List<Action>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static int frame;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object wait;
            public int frame;
            public double until;
        }

        // Start once before the first Update, then Update, coroutines, the calls queued for this frame, the
        // end of the frame, and the removal of destroyed objects.
        public static void RunFrame()
        {
            frame++;
            var live = behaviours.Where(b => b.enabledNow && !b.destroyed).ToList();
            foreach (MonoBehaviour b in live.Where(b => !b.started && b.enabledNow))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in live.Where(b => b.enabledNow && !b.destroyed)) b.Call("Update");
            Resume(r => !(r.wait is WaitForEndOfFrame));
            var calls = nextFrame.ToList();
            nextFrame.Clear();
            calls.ForEach(call => call());
            Resume(r => r.wait is WaitForEndOfFrame);
            foreach (GameObject go in destroyedObjects)
            {
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            destroyedObjects.Clear();
            behaviours.RemoveAll(b => b.destroyed);
        }

        // Awake then OnEnable when a behaviour first becomes active in the hierarchy, OnEnable again on
        // re-activation, OnDisable on deactivation.
        internal static void Sync(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (active && !b.enabledNow && go.activeInHierarchy)
                {
                    b.enabledNow = true;
                    if (!b.awoken)
                    {
                        b.awoken = true;
                        b.Call("Awake");
                    }
                    b.Call("OnEnable");
                }
                else if (!active && b.enabledNow)
                {
                    b.enabledNow = false;
                    b.Call("OnDisable");
                }
            }
            foreach (Transform child in go.transform) Sync(child.gameObject);
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            if (Step(routine)) routines.Add(routine);
        }

        static bool Step(Routine routine)
        {
            try
            {
                if (!routine.body.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return false;
            }
            routine.wait = routine.body.Current;
            routine.frame = frame;
            if (routine.wait is WaitForSeconds wait) routine.until = time + wait.seconds;
            return true;
        }

        // A routine stops with its object; null, WaitForSeconds and WWW resume on a later frame.
        static void Resume(Func<Routine, bool> which)
        {
            foreach (Routine routine in routines.Where(which).ToList())
            {
                if (routine.owner.destroyed || !routine.owner.enabledNow)
                    routines.Remove(routine);
                else if (routine.wait is WaitForEndOfFrame || routine.frame < frame && routine.wait switch
                         {
                             WWW www => www.isDone,
                             WaitForSeconds => time >= routine.until,
                             _ => true
                         })
                {
                    if (!Step(routine)) routines.Remove(routine);
                }
            }
        }

        /// <summary>
        /// This stub uses wall-clock seconds with no time scale, so a WaitForSeconds here does not
        /// follow Unity's Time.timeScale.
        /// </summary>
        static double time => clock.Elapsed.TotalSeconds;
    }
}
