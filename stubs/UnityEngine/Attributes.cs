// Stand-in for the Unity engine's script attributes (UnityEngine: SerializeField, Header, Range,
// HideInInspector, RequireComponent). Not the real engine: there is no inspector; SerializeField
// marks the private fields that Instantiate copies, the others are plain markers.
using System;

namespace UnityEngine
{
    /// <summary>Makes a private or protected field serialized (Instantiate copies it).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeFieldAttribute : Attribute
    {
    }

    /// <summary>A heading above fields in the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    /// <summary>Limits a number field to a range in the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    /// <summary>Hides a serialized field from the inspector (it is still serialized).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspectorAttribute : Attribute
    {
    }

    /// <summary>Names the components a script needs beside it (only a marker here; nothing is added).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}
