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
            internal set { objectName = value; }
        }

        /// <summary>Copies a template GameObject with its whole hierarchy; the copy comes back as the template's type.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)Cloner.Instantiate(original);
        }

        /// <summary>
        /// Destroys a texture, the only objects the scripts destroy: its pixels are freed and it
        /// compares equal to null afterwards.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.Release();
            obj.IsDestroyed = true;
        }

        /// <summary>Frees the pixels a texture holds.</summary>
        internal virtual void Release()
        {
        }

        /// <summary>The first live component of type T on an active scene object (templates are not searched).</summary>
        public static T FindObjectOfType<T>() where T : Component
        {
            foreach (GameObject go in LifeCycle.Objects)
            {
                if (!LifeCycle.IsLive(go))
                {
                    continue;
                }
                foreach (Component c in go.Components)
                {
                    if (c is T match && !c.IsDestroyed)
                    {
                        return match;
                    }
                }
            }
            return null;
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
    }

    /// <summary>
    /// An object of the scene: a name, a Transform, components, and an active flag.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();

        /// <summary>Set by Host.MarkTemplate on the root of a template (prefab) hierarchy.</summary>
        internal bool MarkedTemplate;

        /// <summary>Set on a root object that Host.LoadScene keeps (the framework's own objects).</summary>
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

        /// <summary>
        /// Adds a component of the type. On a live active object it wakes at once (Awake, then
        /// OnEnable); while a scene is loading it waits for the load's wake. Adding a RectTransform
        /// replaces the object's transform.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            if (IsDestroyed)
            {
                throw new InvalidOperationException("AddComponent on the destroyed GameObject '" + name + "'.");
            }
            if (typeof(T) == typeof(RectTransform))
            {
                return (T)(Component)ReplaceTransform();
            }

            T component = (T)Activator.CreateInstance(typeof(T), true);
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

        /// <summary>
        /// Swaps the Transform for a RectTransform. Only the framework's new UI objects get one, so
        /// the old transform may have no parent and no children yet.
        /// </summary>
        private RectTransform ReplaceTransform()
        {
            if (transform is RectTransform rect)
            {
                return rect;
            }
            Transform old = transform;
            if (!(old.parent is null) || old.Children.Count > 0)
            {
                throw new InvalidOperationException("A RectTransform is added here only to a GameObject without parent or children.");
            }
            var replacement = new RectTransform();
            replacement.gameObject = this;
            replacement.localPosition = old.localPosition;
            replacement.localScale = old.localScale;
            Components[Components.IndexOf(old)] = replacement;
            transform = replacement;
            old.IsDestroyed = true;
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
        /// object are not searched. With includeInactive, inactive objects are searched too.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, IsTemplate, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool callerIsTemplate, bool includeInactive, List<T> result)
        {
            if (go.IsDestroyed || (!includeInactive && !go.activeInHierarchy))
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
                Collect(child.gameObject, callerIsTemplate, includeInactive, result);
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
            get { return gameObject.name; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        /// <summary>Copies the engine's own state of this component from the original when a template is instantiated.</summary>
        internal virtual void CopyEngineState(Component original)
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

        internal override void CopyEngineState(Component original)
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
        /// object that is not live cannot start one: a line says so and null is returned.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine is null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            if (IsDestroyed || !gameObject.activeInHierarchy || gameObject.IsTemplate)
            {
                Debug.LogFormat("No coroutine started on '{0}': the object is not active in the scene.", name);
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
        internal static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            Messages.Send(instance, "Awake");
            Messages.Send(instance, "OnEnable");
            return instance;
        }
    }
}
