// Stand-in for the Unity engine's object model (UnityEngine: Object, GameObject, Component,
// Behaviour, MonoBehaviour, ScriptableObject). Not the real engine: it runs the scripts' life cycle
// (see LifeCycle.cs and Host.cs), it does not draw.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        private static int nextInstanceId = 1;

        private string objectName = "";

        /// <summary>A number unique to this object (used as a key by the engine).</summary>
        internal readonly int InstanceId = nextInstanceId++;

        /// <summary>Set once Destroy (or a scene unload) has run on this object.</summary>
        internal bool IsDestroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>Copies the object (a GameObject with its whole hierarchy, or a component's object).</summary>
        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original);
        }

        /// <summary>Copies the object and returns the copy as the same type.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original);
        }

        /// <summary>
        /// Destroys the object at once: OnDisable and OnDestroy run, and it compares equal to null
        /// afterwards. A GameObject takes its children with it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            LifeCycle.Destroy(obj);
        }

        /// <summary>The first live component of type T on an active scene object (templates are not searched).</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)LifeCycle.FindObjectOfType(typeof(T));
        }

        /// <summary>Keeps the root GameObject of the target alive across Host.LoadScene.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go is null && target is Component component)
            {
                go = component.gameObject;
            }
            if (go is null || go.IsDestroyed)
            {
                return;
            }
            Transform root = go.transform;
            while (!(root.parent is null))
            {
                root = root.parent;
            }
            root.gameObject.MarkedPersistent = true;
        }

        private static bool IsNullOrDestroyed(Object o)
        {
            return o is null || o.IsDestroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNullOrDestroyed(x);
            bool yNull = IsNullOrDestroyed(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }
            return other is null && IsDestroyed;
        }

        public override int GetHashCode()
        {
            return InstanceId;
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", name, GetType().FullName);
        }
    }

    /// <summary>
    /// An object of the scene: a name, a Transform, components, and an active flag.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();

        /// <summary>Set by Host.MarkTemplate on the root of a template (prefab) hierarchy.</summary>
        internal bool MarkedTemplate;

        /// <summary>Set by DontDestroyOnLoad on a root object.</summary>
        internal bool MarkedPersistent;

        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            var t = new Transform();
            t.gameObject = this;
            transform = t;
            Components.Add(t);
            LifeCycle.Register(this);
            LifeCycle.Register(t);
        }

        public Transform transform { get; private set; }

        /// <summary>The first active scene object with this name (templates are not searched).</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in LifeCycle.Objects)
            {
                if (go.name == name && LifeCycle.IsLive(go))
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>The object's own active flag.</summary>
        public bool activeSelf
        {
            get { return active; }
        }

        /// <summary>True when this object and all its parents are active.</summary>
        public bool activeInHierarchy
        {
            get
            {
                if (!active)
                {
                    return false;
                }
                Transform parent = transform.parent;
                return parent is null || parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>True when this object is a template (prefab) or lies under one.</summary>
        internal bool IsTemplate
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.parent)
                {
                    if (t.gameObject.MarkedTemplate)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Activates or deactivates the object: OnEnable/OnDisable run for the behaviours of it and
        /// its children whose state in the hierarchy changes (Awake first, the first time).
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value || IsDestroyed)
            {
                return;
            }
            active = value;
            LifeCycle.RefreshHierarchy(this);
        }

        internal void SetActiveWithoutCallbacks(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds a component of the type. On a live active object it wakes at once (Awake, then
        /// OnEnable); while a scene is loading it waits for the load's wake. Adding a Transform type
        /// (RectTransform) replaces the object's transform.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType is null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                throw new ArgumentException("AddComponent needs a concrete Component type, not " + componentType);
            }
            if (IsDestroyed)
            {
                throw new InvalidOperationException("AddComponent on destroyed GameObject '" + name + "'.");
            }

            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return ReplaceTransform(componentType);
            }

            Component component = (Component)Activator.CreateInstance(componentType, true);
            AttachWithoutWaking(component);
            LifeCycle.RefreshComponent(component);
            return component;
        }

        /// <summary>Adds an already made component without waking it (used by AddComponent and Instantiate).</summary>
        internal void AttachWithoutWaking(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
            LifeCycle.Register(component);
        }

        /// <summary>Swaps the Transform for a Transform subtype, keeping parent, children and local values.</summary>
        internal Transform ReplaceTransform(Type transformType)
        {
            if (transformType.IsInstanceOfType(transform))
            {
                return transform;
            }
            Transform old = transform;
            Transform replacement = (Transform)Activator.CreateInstance(transformType, true);
            replacement.gameObject = this;
            replacement.TakeOver(old);
            Components[Components.IndexOf(old)] = replacement;
            transform = replacement;
            old.IsDestroyed = true;
            LifeCycle.Unregister(old);
            LifeCycle.Register(replacement);
            replacement.Awoken = old.Awoken;
            return replacement;
        }

        /// <summary>The first component of type T (a class or an interface), or null.</summary>
        public T GetComponent<T>()
        {
            foreach (Component c in Components)
            {
                if (c is T match && !c.IsDestroyed)
                {
                    return match;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Components of type T (a class or an interface) on this object and its descendants that are
        /// active in the hierarchy, disabled behaviours included. Template objects under a scene
        /// object are not searched.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var result = new List<T>();
            Collect(this, IsTemplate, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool callerIsTemplate, List<T> result)
        {
            if (go.IsDestroyed || !go.activeInHierarchy)
            {
                return;
            }
            if (go.MarkedTemplate && !callerIsTemplate)
            {
                return;
            }
            foreach (Component c in go.Components)
            {
                if (c is T match && !c.IsDestroyed)
                {
                    result.Add(match);
                }
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                Collect(child.gameObject, callerIsTemplate, result);
            }
        }
    }

    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        /// <summary>Set once the component has been woken (Awake ran, for scripts).</summary>
        internal bool Awoken;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        /// <summary>The name of the component's GameObject.</summary>
        public override string name
        {
            get { return gameObject is null ? base.name : gameObject.name; }
            set
            {
                if (gameObject is null)
                {
                    base.name = value;
                }
                else
                {
                    gameObject.name = value;
                }
            }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        /// <summary>
        /// Copies the engine's own state of this component from the original when a hierarchy is
        /// instantiated; references go through the clone map.
        /// </summary>
        internal virtual void CopyEngineState(Component original, Cloner.Map map)
        {
        }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        private bool enabledFlag = true;

        /// <summary>True while OnEnable has run and OnDisable has not (the behaviour is live).</summary>
        internal bool LiveEnabled;

        /// <summary>
        /// Enabling or disabling runs OnEnable/OnDisable when the object is active in the hierarchy.
        /// </summary>
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                if (!IsDestroyed)
                {
                    LifeCycle.RefreshComponent(this);
                }
            }
        }

        /// <summary>Called by the engine when this engine behaviour stops being live.</summary>
        internal virtual void OnEngineDisable()
        {
        }

        internal override void CopyEngineState(Component original, Cloner.Map map)
        {
            enabledFlag = ((Behaviour)original).enabledFlag;
        }
    }

    /// <summary>
    /// Base of the game's scripts. The engine calls their Awake, OnEnable, Start, Update,
    /// FixedUpdate, OnDisable, OnDestroy and physics messages, found by name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Set once Start has run.</summary>
        internal bool Started;

        /// <summary>
        /// Starts a coroutine: it runs at once up to its first yield, then the loop resumes it. An
        /// inactive object cannot start one (null is returned, as in Unity, with a log line).
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine is null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            if (IsDestroyed || !gameObject.activeInHierarchy || gameObject.IsTemplate)
            {
                Debug.Log(string.Format("Coroutine couldn't be started because the game object '{0}' is inactive!", name));
                return null;
            }
            return CoroutineScheduler.Start(this, routine);
        }

        /// <summary>Stops every coroutine this behaviour started.</summary>
        public void StopAllCoroutines()
        {
            CoroutineScheduler.StopAll(this);
        }
    }

    /// <summary>A data object outside the scene.</summary>
    public class ScriptableObject : Object
    {
        /// <summary>Makes an instance and calls its Awake and OnEnable if it declares them.</summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            Messages.Send(instance, "Awake");
            Messages.Send(instance, "OnEnable");
            return instance;
        }
    }
}
