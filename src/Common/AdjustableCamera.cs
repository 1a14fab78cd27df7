using UnityEngine;
using UnityEngine.Events;

namespace H.Games.StackEyes.Common
{
    /// <summary>
    /// Fits the orthographic size to the screen's aspect at start, so the same width of the world
    /// shows on every screen.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class AdjustableCamera : MonoBehaviour
    {
        public UnityAction OnCameraAdjusted;

        [Header("Settings")]
        [SerializeField] private float visibleWidth;

        private Camera theCamera;

        private void Awake()
        {
            theCamera = GetComponent<Camera>();
        }

        private void Start()
        {
            // Half the height is half the width over the aspect: a width of 9 at 9:16 gives 8.
            theCamera.orthographicSize = visibleWidth * 0.5f / theCamera.aspect;

            if (OnCameraAdjusted != null)
            {
                OnCameraAdjusted();
            }
        }
    }
}
