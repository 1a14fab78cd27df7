// Stand-in for the Unity engine's transform hierarchy (UnityEngine: Transform, RectTransform).
// Not the real engine: local values composed through the parents, no matrices cached.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position and scale of a GameObject, relative to its parent. World position is the parent's
    /// world position plus the parent's scale times the local position. The only rotation the
    /// scripts write is the identity, so nothing turns.
    /// </summary>
    public class Transform : Component
    {
        private Vector3 localPositionValue = Vector3.zero;
        private Vector3 localScaleValue = Vector3.one;
        private Transform parentValue;

        /// <summary>The children in sibling order.</summary>
        internal readonly List<Transform> Children = new List<Transform>();

        internal Transform()
        {
        }

        /// <summary>
        /// The parent transform. Setting it keeps the world position and scale, as Unity's parent
        /// setter does.
        /// </summary>
        public Transform parent
        {
            get { return parentValue; }
            set
            {
                if (ReferenceEquals(parentValue, value))
                {
                    return;
                }
                for (Transform t = value; !(t is null); t = t.parentValue)
                {
                    if (ReferenceEquals(t, this))
                    {
                        throw new System.InvalidOperationException("A transform cannot become its own descendant.");
                    }
                }

                Vector3 worldPosition = position;
                Vector3 worldScale = LossyScale;

                SetParentWithoutKeepingWorld(value);

                Vector3 parentScale = parentValue is null ? Vector3.one : parentValue.LossyScale;
                localScaleValue = new Vector3(
                    SafeDivide(worldScale.x, parentScale.x),
                    SafeDivide(worldScale.y, parentScale.y),
                    SafeDivide(worldScale.z, parentScale.z));
                position = worldPosition;

                if (!gameObject.IsDestroyed)
                {
                    LifeCycle.RefreshHierarchy(gameObject);
                }
            }
        }

        /// <summary>Moves this transform under another parent, keeping the local values.</summary>
        internal void SetParentWithoutKeepingWorld(Transform newParent)
        {
            if (!(parentValue is null))
            {
                parentValue.Children.Remove(this);
            }
            parentValue = newParent;
            if (!(newParent is null))
            {
                newParent.Children.Add(this);
            }
        }

        /// <summary>Position relative to the parent.</summary>
        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        /// <summary>Position in world space.</summary>
        public Vector3 position
        {
            get
            {
                if (parentValue is null)
                {
                    return localPositionValue;
                }
                return parentValue.position + Vector3.Scale(parentValue.LossyScale, localPositionValue);
            }
            set
            {
                if (parentValue is null)
                {
                    localPositionValue = value;
                    return;
                }
                Vector3 local = value - parentValue.position;
                Vector3 scale = parentValue.LossyScale;
                localPositionValue = new Vector3(
                    SafeDivide(local.x, scale.x),
                    SafeDivide(local.y, scale.y),
                    SafeDivide(local.z, scale.z));
            }
        }

        /// <summary>Rotation in world space: always the identity (see Quaternion), so setting it keeps nothing.</summary>
        public Quaternion rotation
        {
            get { return Quaternion.identity; }
            set { }
        }

        /// <summary>Scale relative to the parent.</summary>
        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        /// <summary>Scale in world space.</summary>
        internal Vector3 LossyScale
        {
            get
            {
                return parentValue is null ? localScaleValue : Vector3.Scale(parentValue.LossyScale, localScaleValue);
            }
        }

        internal override void CopyEngineState(Component original)
        {
            var source = (Transform)original;
            localPositionValue = source.localPositionValue;
            localScaleValue = source.localScaleValue;
        }

        private static float SafeDivide(float value, float by)
        {
            return by == 0f ? 0f : value / by;
        }
    }

    /// <summary>The transform of a UI object: a Transform with a size.</summary>
    public sealed class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        /// <summary>The size of the rectangle (relative to its anchors; here simply its size).</summary>
        public Vector2 sizeDelta { get; set; }
    }
}
