// Stand-in for the Unity engine's Instantiate (UnityEngine.Object.Instantiate) and its
// serialization rules. Not the real engine: the copy is made field by field with reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies a template GameObject the way Instantiate does: the whole hierarchy with new
    /// components of the same types, the serialized fields copied (arrays and [Serializable]
    /// classes deep-copied), references into the copied hierarchy pointed at the copy's own parts.
    /// </summary>
    internal static class Cloner
    {
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Pairs each original object of the copied hierarchy with its copy.</summary>
        internal sealed class Map
        {
            private readonly Dictionary<Object, Object> pairs = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);

            internal void Add(Object original, Object copy)
            {
                pairs[original] = copy;
            }

            /// <summary>The copy of the reference when it points inside the copied hierarchy, else the reference itself.</summary>
            internal T Remap<T>(T reference) where T : Object
            {
                if (reference is null)
                {
                    return null;
                }
                return pairs.TryGetValue(reference, out Object copy) ? (T)copy : reference;
            }
        }

        internal static GameObject Instantiate(Object original)
        {
            if (original is null)
            {
                throw new ArgumentNullException(nameof(original), "Instantiate was given no template to copy.");
            }
            if (!(original is GameObject template))
            {
                throw new NotSupportedException("Instantiate copies GameObjects here, not a " + original.GetType().Name + ".");
            }
            if (template.IsDestroyed)
            {
                throw new InvalidOperationException("The template '" + template.name + "' is destroyed and cannot be copied.");
            }

            var map = new Map();
            var pairs = new List<(Component, Component)>();
            GameObject root = CreateObjects(template, null, map, pairs, true);

            foreach (var (source, copy) in pairs)
            {
                copy.CopyEngineState(source);
                if (copy is MonoBehaviour)
                {
                    CopySerializedFields(source, copy, copy.GetType(), typeof(MonoBehaviour), map);
                }
            }

            // The copy is a root placed where the template is in the world.
            root.transform.localPosition = template.transform.position;
            LifeCycle.RefreshHierarchy(root);
            return root;
        }

        /// <summary>Makes the objects and empty components of the copy, without waking anything.</summary>
        private static GameObject CreateObjects(GameObject original, GameObject parent, Map map, List<(Component, Component)> pairs, bool isRoot)
        {
            var copy = new GameObject(isRoot ? original.name + "(Clone)" : original.name);
            copy.SetActiveWithoutCallbacks(original.activeSelf);
            if (!isRoot)
            {
                copy.MarkedTemplate = original.MarkedTemplate;
            }
            map.Add(original, copy);
            map.Add(original.transform, copy.transform);
            pairs.Add((original.transform, copy.transform));
            if (!(parent is null))
            {
                copy.transform.SetParentWithoutKeepingWorld(parent.transform);
            }

            foreach (Component source in original.Components.ToArray())
            {
                if (source is Transform || source.IsDestroyed)
                {
                    continue;
                }
                var component = (Component)Activator.CreateInstance(source.GetType(), true);
                copy.AttachWithoutWaking(component);
                map.Add(source, component);
                pairs.Add((source, component));
            }

            foreach (Transform child in original.transform.Children.ToArray())
            {
                CreateObjects(child.gameObject, copy, map, pairs, false);
            }
            return copy;
        }

        /// <summary>Copies the serialized fields declared from type up to (not including) stopAt.</summary>
        private static void CopySerializedFields(object source, object target, Type type, Type stopAt, Map map)
        {
            for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(FieldFlags))
                {
                    if (!IsSerialized(field))
                    {
                        continue;
                    }
                    object copied = CopyValue(field.GetValue(source), map);
                    field.SetValue(target, copied);
                }
            }
        }

        /// <summary>
        /// Serialized: public fields without [NonSerialized], and [SerializeField] private or
        /// protected fields, of a type copied here; never static, readonly or const.
        /// </summary>
        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeFieldAttribute), false))
            {
                return false;
            }
            return IsSerializableType(field.FieldType, true);
        }

        private static bool IsSerializableType(Type t, bool allowCollections)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return allowCollections && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            }
            if (t.IsValueType)
            {
                return t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
            }
            // No template holds a List<> or other generic field, so none is copied.
            if (t.IsInterface || t.IsAbstract || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t) || t == typeof(object))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>The value as the copy holds it: deep for arrays and serializable data, remapped for objects.</summary>
        private static object CopyValue(object value, Map map)
        {
            if (value is null)
            {
                return null;
            }
            if (value is Object reference)
            {
                return map.Remap(reference);
            }

            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return value;
            }
            if (t.IsArray)
            {
                var source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CopyValue(source.GetValue(i), map), i);
                }
                return copy;
            }
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
            {
                // The engine's own structs (vectors, colours, rects) hold no references.
                return value;
            }

            object data = t.IsValueType ? Activator.CreateInstance(t) : NewInstance(t);
            CopySerializedFields(value, data, t, typeof(object), map);
            return data;
        }

        /// <summary>A new object of the type through its parameterless constructor, so its own initial values are kept.</summary>
        private static object NewInstance(Type t)
        {
            ConstructorInfo constructor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
