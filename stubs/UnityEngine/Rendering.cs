// Part of the Unity engine stand-in: renderers, sprites, textures and materials (nothing is drawn).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        /// <summary>The sprite's box placed and scaled by the transform; rotation is ignored.</summary>
        public Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Vector3 scale = transform.lossyScale;
                Bounds b = sprite.bounds;
                return new Bounds(transform.position + Vector3.Scale(b.center, scale),
                    new Vector3(Math.Abs(b.size.x * scale.x), Math.Abs(b.size.y * scale.y), Math.Abs(b.size.z * scale.z)));
            }
        }
    }

    public class Sprite : Object
    {
        public float pixelsPerUnit { get; private set; }
        Rect rect;
        Vector2 pivot;

        /// <summary>pivot is relative to the rect, (0.5, 0.5) being its middle.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite { rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }

        /// <summary>Local-space box of the sprite in world units, around its pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
                return new Bounds(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0), size);
            }
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;

        /// <summary>There is no graphics card to upload to.</summary>
        public void Apply() { }
    }

    public enum RenderTextureFormat
    {
        ARGB32
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.ARGB32)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Material : Object
    {
    }
}
