/*
 * Sets the camera's background colour every frame from its height, blending through sky colour
 * bands from the custom config and then cycling the space colour bands without end above them.
 * Bands are stacked from y 0 upward. Within a band the colour moves from the previous band's
 * colour at the bottom to the band's own colour at the top. Start loads both arrays before the
 * first Update uses them.
 */
using UnityEngine;

using H.Games.StackEyes.Sound;
using H.Games.StackEyes.Gameconfig;

using HCommon = H.Common.HCommon;

namespace H.Games.StackEyes.Gameplay.Game
{
    /// <summary>
    /// One colour band: Height is its thickness in world units, and SkyColor is the colour reached
    /// at its top.
    /// </summary>
    [System.Serializable]
    public class SkyColorData
    {
        public float Height;
        public Color SkyColor;
    }

    public class SkyColorController : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private Camera theCamera;

        private SkyColorData[] skyColors;
        private SkyColorData[] spaceColors;

        private void Start()
        {
            StackEyesCustomConfig customConfig = (HCommon.Config.GetGameConfig().CustomConfig as StackEyesCustomConfig);
            skyColors = customConfig.SkyColors;
            spaceColors = customConfig.SpaceColors;
        }

        private void Update()
        {
            UpdateSkyColor();
        }

        private void UpdateSkyColor()
        {
            float accumulatedHeight = 0.0f;
            // With sky heights 10 and 20, a camera at y 15 is in the second band (10 to 30). The
            // offset (15 - 10) / 20 = 0.25 puts the colour a quarter of the way from the first
            // band's colour to the second's. Below y 10, including negative heights, the first
            // band's colour is used as it is.
            for (int i = 0; i < skyColors.Length; i++)
            {
                var data = skyColors[i];
                if (theCamera.transform.position.y < accumulatedHeight + data.Height)
                {
                    if (i > 0)
                    {
                        var prevData = skyColors[i - 1];
                        SetBackgroundColor(prevData, data, accumulatedHeight);
                    }
                    else
                    {
                        theCamera.backgroundColor = data.SkyColor;
                    }
                    return;
                }

                accumulatedHeight += data.Height;
            }

            // This loop has no bound and leaves only through the return. The first space band
            // blends from the last sky band's colour, and later ones wrap around the space array
            // with the modulo.
            for (int i = 0; ; i++)
            {
                var data = spaceColors[i % spaceColors.Length];
                if (theCamera.transform.position.y < accumulatedHeight + data.Height)
                {
                    var prevData = (i > 0) ? spaceColors[(i - 1) % spaceColors.Length] : skyColors[skyColors.Length - 1];
                    SetBackgroundColor(prevData, data, accumulatedHeight);
                    return;
                }

                accumulatedHeight += data.Height;
            }
        }

        private void SetBackgroundColor(SkyColorData prev, SkyColorData current, float height)
        {
            float offset = (theCamera.transform.position.y - height) / current.Height;
            // Color.Lerp clamps its factor to the 0 to 1 range.
            theCamera.backgroundColor = Color.Lerp(prev.SkyColor, current.SkyColor, offset);
        }
    }
}
