// Stand-in for the Unity engine's script life cycle (UnityEngine): the registry of live objects,
// Awake/OnEnable/OnDisable/OnDestroy, destruction and the messages found by name. Not the real
// engine: it runs the scripts, it does not draw.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every object of the running scene in creation order and brings each component's state
    /// (awake, enabled) in line with its object's state.
    /// </summary>
    internal static class LifeCycle
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Scripts = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> Colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> Bodies = new List<Rigidbody2D>();
        internal static readonly List<TrailRenderer> Trails = new List<TrailRenderer>();

        /// <summary>True while Host.LoadScene builds a scene: nothing new wakes until the build returns.</summary>
        internal static bool Loading;

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
        }

        internal static void Register(Component component)
        {
            switch (component)
            {
                case MonoBehaviour script:
                    Scripts.Add(script);
                    break;
                case Collider2D collider:
                    Colliders.Add(collider);
                    break;
                case Rigidbody2D body:
                    Bodies.Add(body);
                    break;
                case TrailRenderer trail:
                    Trails.Add(trail);
                    break;
            }
        }

        internal static void Unregister(Component component)
        {
            switch (component)
            {
                case MonoBehaviour script:
                    Scripts.Remove(script);
                    break;
                case Collider2D collider:
                    Colliders.Remove(collider);
                    break;
                case Rigidbody2D body:
                    Bodies.Remove(body);
                    break;
                case TrailRenderer trail:
                    Trails.Remove(trail);
                    break;
            }
        }

        /// <summary>True when the object takes part in the scene: alive, not a template, active in the hierarchy.</summary>
        internal static bool IsLive(GameObject go)
        {
            return !go.IsDestroyed && go.activeInHierarchy && !go.IsTemplate;
        }

        /// <summary>Brings the object and all its descendants up to date, parents first.</summary>
        internal static void RefreshHierarchy(GameObject go)
        {
            if (go.IsDestroyed)
            {
                return;
            }
            foreach (Component c in go.Components.ToArray())
            {
                RefreshComponent(c);
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                RefreshHierarchy(child.gameObject);
            }
        }

        /// <summary>
        /// Wakes the component when its object is live (Awake, not while loading), then runs
        /// OnEnable or OnDisable when its live state changed. Coroutines stop when the object is no
        /// longer active.
        /// </summary>
        internal static void RefreshComponent(Component c)
        {
            if (c.IsDestroyed)
            {
                return;
            }
            GameObject go = c.gameObject;
            bool live = IsLive(go);

            if (live && !c.Awoken && !Loading)
            {
                c.Awoken = true;
                if (c is MonoBehaviour awakening)
                {
                    Messages.Send(awakening, "Awake");
                }
                if (c.IsDestroyed)
                {
                    return;
                }
                live = IsLive(go);
            }

            if (c is Behaviour behaviour)
            {
                bool shouldBeEnabled = live && behaviour.Awoken && behaviour.enabled;
                if (shouldBeEnabled && !behaviour.LiveEnabled)
                {
                    behaviour.LiveEnabled = true;
                    if (behaviour is MonoBehaviour script)
                    {
                        Messages.Send(script, "OnEnable");
                    }
                }
                else if (!shouldBeEnabled && behaviour.LiveEnabled)
                {
                    behaviour.LiveEnabled = false;
                    if (behaviour is MonoBehaviour script)
                    {
                        Messages.Send(script, "OnDisable");
                    }
                    else
                    {
                        behaviour.OnEngineDisable();
                    }
                }
            }

            if (c is MonoBehaviour owner && !c.IsDestroyed && !IsLive(go))
            {
                CoroutineScheduler.StopAll(owner);
            }
        }

        /// <summary>
        /// Wakes every scene object that is still asleep (after a load's build): roots in creation
        /// order, each hierarchy parents first, each object's components in add order.
        /// </summary>
        internal static void WakeAll()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.IsDestroyed && go.transform.parent is null)
                {
                    RefreshHierarchy(go);
                }
            }
        }

        /// <summary>
        /// Destroys the given roots with their descendants: first OnDisable on all of them, then
        /// OnDestroy on all of them, then they are detached and marked destroyed.
        /// </summary>
        private static void DestroyObjects(List<GameObject> roots)
        {
            var all = new List<GameObject>();
            foreach (GameObject root in roots)
            {
                CollectHierarchy(root, all);
            }

            foreach (GameObject go in all)
            {
                foreach (Component c in go.Components.ToArray())
                {
                    if (c is Behaviour behaviour && behaviour.LiveEnabled && !c.IsDestroyed)
                    {
                        behaviour.LiveEnabled = false;
                        if (behaviour is MonoBehaviour script)
                        {
                            Messages.Send(script, "OnDisable");
                        }
                        else
                        {
                            behaviour.OnEngineDisable();
                        }
                    }
                }
            }

            foreach (GameObject go in all)
            {
                foreach (Component c in go.Components.ToArray())
                {
                    if (c is MonoBehaviour script && !c.IsDestroyed)
                    {
                        CoroutineScheduler.StopAll(script);
                        if (script.Awoken)
                        {
                            Messages.Send(script, "OnDestroy");
                        }
                    }
                }
            }

            foreach (GameObject root in roots)
            {
                if (!root.IsDestroyed)
                {
                    root.transform.SetParentWithoutKeepingWorld(null);
                }
            }
            foreach (GameObject go in all)
            {
                MarkDestroyed(go);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            if (go.IsDestroyed)
            {
                return;
            }
            go.IsDestroyed = true;
            foreach (Component c in go.Components)
            {
                c.IsDestroyed = true;
                Unregister(c);
                if (c is Behaviour behaviour)
                {
                    behaviour.LiveEnabled = false;
                }
            }
            Objects.Remove(go);
        }

        private static void CollectHierarchy(GameObject go, List<GameObject> into)
        {
            if (go.IsDestroyed || into.Contains(go))
            {
                return;
            }
            into.Add(go);
            foreach (Transform child in go.transform.Children.ToArray())
            {
                CollectHierarchy(child.gameObject, into);
            }
        }

        /// <summary>Destroys every scene object that is not persistent (the unload part of a scene load).</summary>
        internal static void UnloadScene()
        {
            var roots = new List<GameObject>();
            foreach (GameObject go in Objects)
            {
                if (!go.IsDestroyed && go.transform.parent is null && !go.MarkedPersistent)
                {
                    roots.Add(go);
                }
            }
            DestroyObjects(roots);
        }

        /// <summary>Forgets every object without any callback (Host.Reset).</summary>
        internal static void Clear()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                go.IsDestroyed = true;
                foreach (Component c in go.Components)
                {
                    c.IsDestroyed = true;
                    if (c is Behaviour behaviour)
                    {
                        behaviour.LiveEnabled = false;
                    }
                }
            }
            Objects.Clear();
            Scripts.Clear();
            Colliders.Clear();
            Bodies.Clear();
            Trails.Clear();
            Loading = false;
        }
    }

    /// <summary>
    /// Finds and calls the engine's messages (Awake, Update, OnCollisionEnter2D, ...) on scripts by
    /// name, public or private, including those declared in base classes; only the most-derived
    /// declaration is called. An exception in a message is logged and the loop goes on, as in Unity.
    /// </summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The message method of the type, or null; one-argument messages take the argument's type.</summary>
        internal static MethodInfo Find(Type type, string name, Type argumentType)
        {
            var key = (type, name);
            if (cache.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] parameters = m.GetParameters();
                    bool fits = argumentType is null
                        ? parameters.Length == 0
                        : parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(argumentType);
                    if (fits)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            cache[key] = found;
            return found;
        }

        /// <summary>Calls the message without argument if the target declares it.</summary>
        internal static void Send(Object target, string name)
        {
            MethodInfo method = Find(target.GetType(), name, null);
            if (method != null)
            {
                Invoke(target, method, null);
            }
        }

        /// <summary>Calls the one-argument message if the target declares it.</summary>
        internal static void Send(Object target, string name, object argument)
        {
            MethodInfo method = Find(target.GetType(), name, argument.GetType());
            if (method != null)
            {
                Invoke(target, method, new[] { argument });
            }
        }

        private static void Invoke(Object target, MethodInfo method, object[] arguments)
        {
            try
            {
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
            catch (Exception e)
            {
                LogException(e, target.GetType().Name + "." + method.Name);
            }
        }

        /// <summary>Writes an exception raised in a script to the error output; the loop goes on.</summary>
        internal static void LogException(Exception e, string where)
        {
            Console.Error.WriteLine("Exception in " + where + ": " + e);
        }
    }
}
