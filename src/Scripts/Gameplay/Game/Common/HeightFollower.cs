/*
 * Sets this object's height from a source's height through a linear map. Start builds the map
 * between the heights both objects had at that moment and a configured end pair. Once the source
 * leaves that range, the target is held at the nearer end value. Each Update keeps this object's x
 * and z unchanged.
 */
using H.Games.StackEyes.Gameplay.Common.Math;
using UnityEngine;

namespace H.Games.StackEyes.Scripts.Gameplay.Game.Common
{
    public class HeightFollower : MonoBehaviour
    {
        #region Values

        [Header ("Settings")]
        [SerializeField] private Transform source;
        [SerializeField] private float startSourceHeight;
        [SerializeField] private float endSourceHeight;
        [SerializeField] private float endTargetHeight;

        private float startTargetHeight;
        private IFunction function;


        #endregion

        #region MonoBehaviour

        private void Awake ()
        {
            function = new LinearFunction ();
        }

        private void Start ()
        {
            // This overwrites the Inspector value of startSourceHeight, so only the source's
            // height at Start counts.
            startSourceHeight = source.transform.position.y;
            startTargetHeight = transform.position.y;
            function.Init (new Vector2[] { new Vector2 (startSourceHeight, startTargetHeight), new Vector2 (endSourceHeight, endTargetHeight) });
        }

        #endregion

        #region Logic

        private void Update ()
        {
            float targetHeight = GetTargetHeight (source.transform.position.y);
            transform.position = new Vector3 (transform.position.x, targetHeight, transform.position.z);
        }

        private float GetTargetHeight (float sourceHeight)
        {
            // The two checks clamp rising and falling ranges alike. With the source going from 0
            // to 100 and the target from 5 to 25, a source at 150 returns 25 and at -10 returns 5;
            // values inside the range go to the function.
            if (startSourceHeight <= endSourceHeight)
            {
                if (sourceHeight <= startSourceHeight)
                    return startTargetHeight;
                if (sourceHeight >= endSourceHeight)
                    return endTargetHeight;
            }

            if (startSourceHeight >= endSourceHeight)
            {
                if (sourceHeight >= startSourceHeight)
                    return startTargetHeight;
                if (sourceHeight <= endSourceHeight)
                    return endTargetHeight;
            }

            return function.F (sourceHeight);
        }

        #endregion
    }
}
