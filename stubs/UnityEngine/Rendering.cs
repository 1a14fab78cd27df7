// Stand-in for the Unity engine's rendering and UI types (UnityEngine: Camera, RenderTexture,
// Texture2D, TextureFormat, Canvas, RenderMode, SpriteRenderer, Sprite, TextMesh, TrailRenderer,
// Font; UnityEngine.UI: Text, LayoutRebuilder). Not the real engine: a plain renderer that fills
// the camera's target with its background colour and writes real PNG files through SkiaSharp; it
// does not draw sprites or text.
using System;
using System.Collections.Generic;
using SkiaSharp;

namespace UnityEngine
{
    /// <summary>An orthographic camera; Render fills its target texture with the background colour.</summary>
    public sealed class Camera : Behaviour
    {
        /// <summary>The host's screen: a portrait phone, 9 wide by 16 high.</summary>
        private const float ScreenAspect = 9f / 16f;

        public float orthographicSize { get; set; }

        /// <summary>Width over height of the view: the target texture's when there is one, else the screen's.</summary>
        public float aspect
        {
            get
            {
                RenderTexture target = targetTexture;
                return target == null ? ScreenAspect : (float)target.width / target.height;
            }
        }

        public Color backgroundColor { get; set; }

        /// <summary>The texture Render draws into; null draws nowhere.</summary>
        public RenderTexture targetTexture { get; set; }

        /// <summary>Renders the view into targetTexture: here, fills it with backgroundColor.</summary>
        public void Render()
        {
            RenderTexture target = targetTexture;
            if (target == null)
            {
                return;
            }
            using (var canvas = new SKCanvas(target.Pixels))
            {
                canvas.Clear(Pixels.ToSkColor(backgroundColor));
            }
        }
    }

    /// <summary>A texture a camera renders into; it holds its pixels in memory.</summary>
    public sealed class RenderTexture : Object
    {
        private SKBitmap pixels;

        public RenderTexture(int width, int height, int depth)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("A RenderTexture needs a positive size.");
            }
            this.width = width;
            this.height = height;
        }

        /// <summary>The texture ReadPixels reads from (null: none).</summary>
        public static RenderTexture active { get; set; }

        internal int width { get; }
        internal int height { get; }

        /// <summary>The pixels, made on first use (top row first, as Skia keeps them).</summary>
        internal SKBitmap Pixels
        {
            get
            {
                if (pixels is null)
                {
                    pixels = new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul));
                    pixels.Erase(SKColors.Transparent);
                }
                return pixels;
            }
        }

        internal override void Release()
        {
            pixels?.Dispose();
            pixels = null;
        }
    }

    /// <summary>Pixel formats of Texture2D.</summary>
    public enum TextureFormat
    {
        RGB24,
    }

    /// <summary>A texture in memory: ReadPixels copies from the active RenderTexture, EncodeToPNG writes a PNG.</summary>
    public sealed class Texture2D : Object
    {
        private readonly int height;
        private readonly SKBitmap pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("A Texture2D needs a positive size.");
            }
            this.height = height;
            // RGB24 has no alpha channel: the texture is opaque.
            pixels = new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Opaque));
            pixels.Erase(SKColors.Black);
        }

        internal override void Release()
        {
            pixels.Dispose();
        }

        /// <summary>
        /// Copies the source rectangle of RenderTexture.active into this texture at (destX, destY).
        /// Coordinates start at the bottom-left corner, as in Unity.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            if (from == null)
            {
                throw new InvalidOperationException("ReadPixels needs RenderTexture.active (there is no screen to read).");
            }
            int w = (int)source.width;
            int h = (int)source.height;
            var sourceRect = SKRect.Create(source.x, from.height - source.y - h, w, h);
            var destRect = SKRect.Create(destX, height - destY - h, w, h);
            using (var canvas = new SKCanvas(pixels))
            using (var paint = new SKPaint { BlendMode = SKBlendMode.Src })
            using (var image = SKImage.FromBitmap(from.Pixels))
            {
                canvas.DrawImage(image, sourceRect, destRect, new SKSamplingOptions(SKFilterMode.Nearest), paint);
            }
        }

        /// <summary>The texture as PNG file bytes.</summary>
        public byte[] EncodeToPNG()
        {
            using (SKImage image = SKImage.FromBitmap(pixels))
            using (SKData data = image.Encode(SKEncodedImageFormat.Png, 100))
            {
                return data.ToArray();
            }
        }
    }

    /// <summary>Colour conversions for the renderer.</summary>
    internal static class Pixels
    {
        internal static SKColor ToSkColor(Color c)
        {
            return new SKColor(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        private static byte ToByte(float f)
        {
            return (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f);
        }
    }

    /// <summary>How a Canvas is placed: over the screen, or in front of a camera.</summary>
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
    }

    /// <summary>The root of a UI: its render mode and camera settings, as the scripts set them.</summary>
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        public Camera worldCamera { get; set; }

        public float planeDistance { get; set; }

        public string sortingLayerName { get; set; }

        /// <summary>
        /// Brings every canvas up to date. This renderer keeps no pending layout or geometry (values
        /// take effect when set), so there is nothing left to flush.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    /// <summary>An image placeholder.</summary>
    public sealed class Sprite : Object
    {
    }

    /// <summary>Shows a sprite tinted by a colour, optionally mirrored on x.</summary>
    public sealed class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; }

        public bool flipX { get; set; }

        internal override void CopyEngineState(Component original)
        {
            var source = (SpriteRenderer)original;
            sprite = source.sprite;
            color = source.color;
            flipX = source.flipX;
        }
    }

    /// <summary>Text shown in the world.</summary>
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";

        internal override void CopyEngineState(Component original)
        {
            text = ((TextMesh)original).text;
        }
    }

    /// <summary>
    /// A trail behind a moving object: the loop records the object's positions each frame while it
    /// moves, Clear drops them.
    /// </summary>
    public sealed class TrailRenderer : Component
    {
        private const int MaxPoints = 64;
        private const float MinVertexDistance = 0.1f;

        private readonly List<Vector3> points = new List<Vector3>();

        public float startWidth { get; set; }

        public float endWidth { get; set; }

        /// <summary>The number of points the trail holds.</summary>
        public int positionCount
        {
            get { return points.Count; }
        }

        /// <summary>Removes every point of the trail.</summary>
        public void Clear()
        {
            points.Clear();
        }

        /// <summary>Adds the object's position when it moved far enough since the last point.</summary>
        internal void Record()
        {
            Vector3 position = transform.position;
            if (points.Count > 0 && (position - points[points.Count - 1]).magnitude < MinVertexDistance)
            {
                return;
            }
            points.Add(position);
            if (points.Count > MaxPoints)
            {
                points.RemoveAt(0);
            }
        }

        internal override void CopyEngineState(Component original)
        {
            var source = (TrailRenderer)original;
            startWidth = source.startWidth;
            endWidth = source.endWidth;
        }
    }

    /// <summary>A font, known by its name.</summary>
    public sealed class Font : Object
    {
        public Font(string name)
        {
            this.name = name;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>A UI text: its string.</summary>
    public sealed class Text : Behaviour
    {
        public string text { get; set; } = "";
    }

    /// <summary>UI layout.</summary>
    public static class LayoutRebuilder
    {
        /// <summary>
        /// Rebuilds the layout under the transform at once. This renderer has no layout groups: sizes
        /// are what was set, so nothing is left to rebuild.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot is null)
            {
                throw new ArgumentNullException(nameof(layoutRoot));
            }
        }
    }
}
