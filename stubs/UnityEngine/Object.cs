// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform) and the frame loop as Unity runs it. Only the members
// the project's files call; EngineLoop is the stand-in's own entry for the start and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model and player loop: a destroyed object equals null and is false
    /// as a bool, and EngineLoop sends Awake, OnEnable, Start, Update, OnDisable and OnDestroy by
    /// reflection.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Gives only the name, where Unity's ToString also adds the type in parentheses.
        /// </summary>
        public override string ToString() => name;

        /// <summary>Destroyed at the end of the frame, as Unity does.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) EngineLoop.pendingDestroy.Add(obj);
        }

        /// <summary>
        /// Empty here, as nothing loads scenes; in Unity it keeps the object alive across scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        /// <summary>
        /// The copy keeps the original's name, where Unity appends "(Clone)" to it.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.CloneTree(map);
            foreach (var pair in map) pair.Value.RemapReferences(map);
            copy.transform.SetParentRaw(parent);
            copy.transform.localPosition = source.transform.localPosition;
            if (copy.activeInHierarchy) copy.Activate();
            return (T)map[original];
        }

        internal virtual void RemapReferences(Dictionary<Object, Object> map)
        {
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool activeSelfValue = true;
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            EngineLoop.objects.Add(this);
        }

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        /// <summary>
        /// Compares the whole string with names only, where Unity reads a string containing "/" as
        /// a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            EngineLoop.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (!wasActive && activeInHierarchy) Activate();
            else if (wasActive && !activeInHierarchy) Deactivate();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            if (typeof(T) == typeof(RectTransform))
            {
                var rect = new RectTransform();
                transform.MoveTo(rect);
                components[0] = rect;
                transform = rect;
                return rect as T;
            }
            var component = new T();
            component.Attach(this);
            components.Add(component);
            if (activeInHierarchy) component.Activate();
            return component;
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && c);

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!go || (!includeInactive && !go.activeInHierarchy)) return;
            found.AddRange(go.components.Where(c => c).OfType<T>());
            foreach (var child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, found);
        }

        internal IEnumerable<GameObject> Tree() =>
            new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));

        internal void Activate()
        {
            foreach (var go in Tree().Where(g => g.activeInHierarchy).ToList())
                foreach (var c in go.components.ToList()) c.Activate();
        }

        internal void Deactivate()
        {
            foreach (var go in Tree().ToList())
                foreach (var c in go.components.ToList()) c.Deactivate();
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name);
            copy.activeSelfValue = activeSelfValue;
            map[this] = copy;
            copy.components.Clear();
            foreach (var c in components)
            {
                var cc = c.CloneFor(copy);
                map[c] = cc;
                copy.components.Add(cc);
                if (cc is Transform t) copy.transform = t;
            }
            foreach (var child in transform.children)
                child.gameObject.CloneTree(map).transform.SetParentRaw(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; private set; }
        public Transform transform => gameObject.transform;
        internal bool awoken;
        internal bool started;
        internal bool enabledNotified;

        internal void Attach(GameObject go)
        {
            gameObject = go;
            // The name is copied once, so renaming the GameObject later leaves this name behind,
            // where Unity's Component.name always is the GameObject's name.
            name = go.name;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal virtual bool IsEnabled => true;

        internal void Activate()
        {
            if (!this || !gameObject.activeInHierarchy) return;
            if (!awoken)
            {
                awoken = true;
                EngineLoop.Send(this, "Awake");
            }
            if (IsEnabled && !enabledNotified && this && gameObject.activeInHierarchy)
            {
                enabledNotified = true;
                EngineLoop.Send(this, "OnEnable");
            }
        }

        /// <summary>
        /// Also runs when a MonoBehaviour is disabled, so enabled = false stops its coroutines
        /// here; Unity keeps them running until the GameObject is deactivated or the component is
        /// destroyed.
        /// </summary>
        internal void Deactivate()
        {
            if (!enabledNotified) return;
            enabledNotified = false;
            EngineLoop.Send(this, "OnDisable");
            (this as MonoBehaviour)?.coroutines.Clear();
        }

        internal Component CloneFor(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            copy.awoken = copy.started = copy.enabledNotified = false;
            copy.OnCloned();
            return copy;
        }

        internal virtual void OnCloned()
        {
        }

        /// <summary>Serialized references into the copied tree point at the copies, as in Unity.</summary>
        internal override void RemapReferences(Dictionary<Object, Object> map)
        {
            for (var type = GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(this) is Object value && map.TryGetValue(value, out var copy))
                        field.SetValue(this, copy);
                }
            }
        }
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;
        internal override bool IsEnabled => enabledValue;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (value) Activate();
                else Deactivate();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<IEnumerator> coroutines = new List<IEnumerator>();

        internal override void OnCloned() => coroutines = new List<IEnumerator>();

        /// <summary>
        /// Starts even on an inactive GameObject, where Unity logs an error and starts nothing.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            if (coroutine.Step()) coroutines.Add(coroutine.Run());
            return coroutine;
        }
    }

    public class Transform : Component
    {
        private Transform parentValue;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        internal override void OnCloned()
        {
            children = new List<Transform>();
            parentValue = null;
        }

        /// <summary>
        /// Adds parent offsets only, where Unity also applies parent scale and rotation: local
        /// (1,0,0) under a parent scaled 2 lies one unit from the parent here, two units in Unity.
        /// </summary>
        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.position + localPosition;
            set => localPosition = parentValue == null ? value : value - parentValue.position;
        }

        /// <summary>Keeps the world position, as Unity does.</summary>
        public Transform parent
        {
            get => parentValue;
            set
            {
                var world = position;
                bool wasActive = gameObject.activeInHierarchy;
                SetParentRaw(value);
                position = world;
                if (!wasActive && gameObject.activeInHierarchy) gameObject.Activate();
                else if (wasActive && !gameObject.activeInHierarchy) gameObject.Deactivate();
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        internal void SetParentRaw(Transform value)
        {
            parentValue?.children.Remove(this);
            parentValue = value;
            value?.children.Add(this);
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.gameObject.name == part && c);
                if (current == null) return null;
            }
            return current;
        }

        internal void MoveTo(Transform other)
        {
            other.Attach(gameObject);
            other.localPosition = localPosition;
            other.localScale = localScale;
            other.parentValue = parentValue;
            other.children = children;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(this)] = other;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }

    public class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingOn;
        private bool done;

        internal Coroutine(IEnumerator routine) => stack.Push(routine);
        internal override bool KeepWaiting => !done;

        /// <summary>Runs until the next yield that has to wait; false once the routine has ended.</summary>
        internal bool Step()
        {
            while (stack.Count > 0)
            {
                if (waitingOn is YieldInstruction wait && wait.KeepWaiting) return true;
                waitingOn = null;
                var top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        stack.Push(nested);
                        break;
                    case YieldInstruction instruction:
                        waitingOn = instruction;
                        break;
                    default:
                        return true; // null and anything else: the next frame
                }
            }
            done = true;
            return false;
        }

        internal IEnumerator Run()
        {
            while (Step()) yield return null;
        }
    }

    public abstract class YieldInstruction
    {
        internal virtual bool KeepWaiting => false;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        internal override bool KeepWaiting => !isDone;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored and AddComponent never reads this attribute, so the required
        /// component is not added as Unity's AddComponent would add it.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }

    /// <summary>
    /// The stand-in's own frame loop: what the Unity player does between frames. The start and the
    /// tests call RunFrame; Reset empties the scene.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs after the scripts' Update each frame (tweens hang on here).</summary>
        public static event Action AfterUpdate;

        public static IEnumerable<GameObject> Objects => objects.Where(o => o);

        /// <summary>
        /// Sends only Start and Update before stepping coroutines; FixedUpdate and LateUpdate,
        /// which Unity sends each frame, are never called.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var live = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var mb in live.Where(m => m && !m.started && m.enabledNotified))
            {
                mb.started = true;
                Send(mb, "Start");
            }
            foreach (var mb in live.Where(m => m && m.started && m.enabledNotified)) Send(mb, "Update");
            foreach (var mb in live.Where(m => m && m.enabledNotified))
                foreach (var routine in mb.coroutines.ToList())
                    if (!routine.MoveNext()) mb.coroutines.Remove(routine);
            AfterUpdate?.Invoke();
            DestroyPending();
        }

        /// <summary>Runs frames of deltaTime until that much game time has passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 30)
        {
            for (float t = 0; t < seconds - 1e-4f; t += deltaTime) RunFrame(deltaTime);
        }

        public static void Reset()
        {
            foreach (var o in objects.ToList()) Object.Destroy(o);
            DestroyPending();
            objects.Clear();
            AfterUpdate = null;
            Time.time = 0;
        }

        private static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var obj in batch.Where(o => o))
                {
                    if (obj is GameObject go)
                    {
                        go.Deactivate();
                        foreach (var g in go.Tree().ToList())
                        {
                            // Every component gets OnDestroy here, where Unity sends it only to
                            // objects that were once active.
                            foreach (var c in g.components) { c.destroyed = true; Send(c, "OnDestroy"); }
                            g.destroyed = true;
                            objects.Remove(g);
                        }
                        go.transform.SetParentRaw(null);
                    }
                    else if (obj is Component c)
                    {
                        c.Deactivate();
                        c.destroyed = true;
                        c.gameObject.components.Remove(c);
                        Send(c, "OnDestroy");
                    }
                }
            }
        }

        internal static void Send(Component target, string message)
        {
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); method == null && type != null; type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            try
            {
                method?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
