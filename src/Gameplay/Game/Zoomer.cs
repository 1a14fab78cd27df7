/*
 * Eases the camera's orthographic size toward a target taken from one of three value controllers,
 * chosen by ZoomMode and sampled at ZoomIndex; both fields are set from outside. Each Update moves
 * a fixed fraction of the remaining gap and snaps to the target once the gap is within
 * minZoomDifference. When the adjustable camera reports an adjustment, the default and extra-jump
 * ranges are rescaled so that the default range starts at the camera's current size.
 */
using H.Games.StackEyes.Gameplay.Common.Math;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game
{
    public class Zoomer : MonoBehaviour
    {
        #region Subclasses

        public enum ZoomModeEnum
        {
            Default, ExtraJump, StrongFall
        }

        #endregion

        #region Values

        [SerializeField] private ValueController zoomController;
        [SerializeField] private ValueController extraZoomController;
        [SerializeField] private ValueController strongFallZoomController;

        [SerializeField] private float minZoomDifference;
        [SerializeField] [Range (0, 1)] private float zoomRatio;

        private H.Games.StackEyes.Common.AdjustableCamera adjustableCamera;
        private Camera mainCamera;

        [HideInInspector] public int ZoomIndex;
        [HideInInspector] public ZoomModeEnum ZoomMode;

        #endregion

        #region MonoBehaviour

        private void Awake ()
        {
            mainCamera = GetComponent<Camera> ();
            adjustableCamera = GetComponent<H.Games.StackEyes.Common.AdjustableCamera> ();
        }

        private void Start ()
        {
            zoomController.Init ();
        }

        private void OnEnable ()
        {
            adjustableCamera.OnCameraAdjusted += ProcessCameraAdjusted;
        }

        private void OnDisable ()
        {
            if (adjustableCamera != null)
                adjustableCamera.OnCameraAdjusted -= ProcessCameraAdjusted;
        }

        #endregion

        #region Logic

        private void ProcessCameraAdjusted ()
        {
            AdjustZoomController ();
        }

        private void AdjustZoomController ()
        {
            // Scales by the current size over the default start value. With size 6 and FromValue
            // 5, the ratio of 1.2 makes From 6 and turns a ToValue of 10 into 12. The strong-fall
            // controller is left unchanged.
            float cameraRatio = mainCamera.orthographicSize / zoomController.FromValue;
            zoomController.FromValue *= cameraRatio;
            zoomController.ToValue *= cameraRatio;
            extraZoomController.FromValue *= cameraRatio;
            extraZoomController.ToValue *= cameraRatio;
        }

        private void Update ()
        {
            float targetZoom = GetZoomController ().GetValue (ZoomIndex);
            float difference = targetZoom - mainCamera.orthographicSize;

            // Snapping inside the threshold ends the ever-shrinking steps. With ratio 0.5, a gap
            // of 4 moves 2, then 1, and so on until the gap drops below the limit.
            if (Mathf.Abs (difference) > minZoomDifference)
                mainCamera.orthographicSize += difference * zoomRatio;
            else
                mainCamera.orthographicSize = targetZoom;
        }

        private ValueController GetZoomController ()
        {
            switch (ZoomMode)
            {
                case ZoomModeEnum.ExtraJump:
                    return extraZoomController;
                case ZoomModeEnum.StrongFall:
                    return strongFallZoomController;
                default:
                    return zoomController;
            }
        }

        public void MoveZoomIndex (int toIndex)
        {
            zoomController.Duration = toIndex;
            zoomController.Init ();
        }

        #endregion
    }
}
