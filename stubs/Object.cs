// Stand-in of the Unity engine: objects, components, behaviours and the player loop that the
// host (the example) runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static UnityEngine.PlayerLoop;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        /// <summary>
        /// Only this conversion treats a destroyed object as missing; == is not overloaded in this
        /// stub, so a destroyed object does not equal null, unlike Unity.
        /// </summary>
        public static implicit operator bool(Object o) => o != null && !o.destroyed;
        public static void Destroy(Object obj, float t = 0) => pending.Add((obj, Time.time + t));
        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() => live().OfType<T>().ToArray();

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var from = owner(original);
            var g = clone(from);
            g.transform.SetParent(parent, worldPositionStays);
            wake(g);
            return (T)(original is GameObject ? g : (Object)g.components[from.components.IndexOf(original as Component)]);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var c = Instantiate(original, parent, false);
            owner(c).transform.position = position;
            owner(c).transform.rotation = rotation;
            return c;
        }

        static GameObject owner(Object o) => o as GameObject ?? (o as Component).gameObject;

        static GameObject clone(GameObject from)
        {
            // The clone keeps the original's name, unlike Unity, which appends (Clone).
            var g = new GameObject(from.name, from.transform.GetType()) { activeSelf = false, layer = from.layer };
            copy(from.transform, g.transform);
            foreach (var c in from.components.Skip(1))
                copy(c, g.AddComponent(c.GetType()));
            foreach (var child in from.transform.children)
                clone(child.gameObject).transform.SetParent(g.transform, false);
            g.activeSelf = from.activeSelf;
            return g;
        }

        // the fields that Unity serializes; each clone has its own events
        static void copy(Component from, Component to)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))
                        && !typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType))
                        f.SetValue(to, f.GetValue(from));
        }
    }

    public class GameObject : Object
    {
        public int layer;
        public Transform transform;
        public bool activeSelf { get; internal set; } = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            scene.Add(this);
            foreach (var t in components.Except(new[] { typeof(RectTransform) }))
                AddComponent(t);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Only a first Awake follows activation; no OnEnable or OnDisable is called, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            wake(this);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            wake(this);
            return c;
        }

        /// <summary>
        /// A method must take exactly one parameter and a missing receiver is silent, unlike Unity,
        /// which also calls parameterless methods and by default logs an error when nothing
        /// receives.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
                b.call(methodName, value);
        }

        internal IEnumerable<Component> tree(bool includeInactive) => !activeSelf && !includeInactive ? new Component[0]
            : components.Concat(transform.children.SelectMany(c => c.gameObject.tree(includeInactive)));
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => gameObject.components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.tree(includeInactive).OfType<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type) => gameObject.tree(false).Where(type.IsInstanceOfType).ToArray();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => start(routine, false);
        public void Invoke(string methodName, float time) => start(invokeAfter(methodName, time), true);
        public void StopAllCoroutines() => routines.RemoveAll(r => r.owner == this && !r.invoke);
        public void CancelInvoke() => routines.RemoveAll(r => r.owner == this && r.invoke);

        internal void call(string method, params object[] args)
        {
            if (!destroyed)
                GetType().GetMethods(All).FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length)
                    ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        void start(IEnumerator routine, bool invoke)
        {
            var r = new Routine { owner = this, e = routine, invoke = invoke };
            routines.Add(r);
            step(r);
        }

        IEnumerator invokeAfter(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            call(methodName);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    // The stand-in's player loop: the host calls Tick once a frame and Unload between scenes.
    public static class PlayerLoop
    {
        internal class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator e;
            internal float due;
            internal bool invoke;
        }

        internal const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<(Object obj, float due)> pending = new List<(Object, float)>();

        internal static IEnumerable<Component> live() => scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components);

        // Start, Update, the coroutines and Invokes that are due, then the Destroys that are due
        public static void Tick(float deltaTime)
        {
            // Frames here call only Start and Update; there is no FixedUpdate, LateUpdate or
            // OnEnable as in Unity.
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var behaviours = live().OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken).ToList();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                b.call("Start");
            }
            behaviours.ForEach(b => b.call("Update"));
            foreach (var r in routines.ToArray())
                if (r.owner.destroyed)
                    routines.Remove(r);
                else if (r.due <= Time.time && routines.Contains(r))
                    step(r);
            foreach (var d in pending.Where(d => d.due <= Time.time).ToArray())
            {
                pending.Remove(d);
                kill(d.obj);
            }
        }

        /// <summary>
        /// Drops every object without calling OnDestroy, unlike a Unity scene unload, so static
        /// flags such as PlayingSceneController.playing stay set.
        /// </summary>
        public static void Unload()
        {
            scene.Clear();
            routines.Clear();
            pending.Clear();
            Time.time = 0;
        }

        internal static void step(Routine r)
        {
            if (!r.e.MoveNext())
                routines.Remove(r);
            r.due = Time.time + ((r.e.Current as WaitForSeconds)?.seconds ?? 0);
        }

        // Awake of each behaviour that is active in the scene for the first time
        internal static void wake(GameObject g)
        {
            if (!scene.Contains(g) || !g.activeInHierarchy)
                return;
            foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToArray())
            {
                b.awoken = true;
                b.call("Awake");
            }
            foreach (var c in g.transform.children.ToArray())
                wake(c.gameObject);
        }

        static void kill(Object o)
        {
            if (o.destroyed)
                return;
            if (o is GameObject g)
            {
                var all = g.tree(true).ToArray();
                foreach (var c in all)
                    kill(c);
                foreach (var t in all.OfType<Transform>())
                {
                    t.gameObject.destroyed = true;
                    scene.Remove(t.gameObject);
                }
                g.transform.parent?.children.Remove(g.transform);
                return;
            }
            if (o is MonoBehaviour b && b.awoken)
                b.call("OnDestroy");
            o.destroyed = true;
            ((Component)o).gameObject.components.Remove((Component)o);
        }
    }
}
