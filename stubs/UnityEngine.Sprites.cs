// Stand-in for the Unity engine's textures, sprites and UI vertices (UnityEngine, UnityEngine.Sprites): not Unity.
// Textures keep their pixels in memory; nothing is drawn. Only the members that src/, the example and the tests call.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public class Texture2D : Object
    {
        private readonly Color32[] m_Pixels;
        private bool m_IsReadable = true;

        public Texture2D(int aWidth, int aHeight) : this(aWidth, aHeight, TextureFormat.ARGB32, true)
        {
        }

        public Texture2D(int aWidth, int aHeight, TextureFormat aFormat, bool aMipChain)
        {
            width = aWidth;
            height = aHeight;
            m_Pixels = new Color32[aWidth * aHeight];
        }

        public int width { get; private set; }

        public int height { get; private set; }

        /// <summary>
        /// Pixels are stored row by row from the bottom row up.
        /// </summary>
        public Color GetPixel(int aX, int aY)
        {
            return Readable()[aY * width + aX];
        }

        public Color32[] GetPixels32()
        {
            return (Color32[]) Readable().Clone();
        }

        public void SetPixels32(Color32[] aColors)
        {
            aColors.CopyTo(m_Pixels, 0);
        }

        public void Apply()
        {
            Apply(true, false);
        }

        /// <summary>
        /// Nothing is uploaded; a texture made no longer readable refuses later reads.
        /// </summary>
        public void Apply(bool aUpdateMipmaps, bool aMakeNoLongerReadable)
        {
            m_IsReadable &= !aMakeNoLongerReadable;
        }

        private Color32[] Readable()
        {
            if (!m_IsReadable)
            {
                throw new InvalidOperationException(string.Format("Texture '{0}' is not readable", name));
            }

            return m_Pixels;
        }
    }

    public enum SpriteMeshType
    {
        Tight = 1
    }

    public enum SpriteAlignment
    {
        Center = 0,
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        LeftCenter = 4,
        RightCenter = 5,
        BottomLeft = 6,
        BottomCenter = 7,
        BottomRight = 8,
        Custom = 9
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        /// <summary>
        /// In pixels from the rect's bottom left corner.
        /// </summary>
        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; }

        /// <summary>
        /// Left, bottom, right, top.
        /// </summary>
        public Vector4 border { get; private set; }

        public static Sprite Create(Texture2D aTexture, Rect aRect, Vector2 aPivot)
        {
            return Create(aTexture, aRect, aPivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero);
        }

        /// <summary>
        /// Null when the rect does not lie inside the texture. The pivot is normalized.
        /// </summary>
        public static Sprite Create(Texture2D aTexture, Rect aRect, Vector2 aPivot, float aPixelsPerUnit, uint aExtrude, SpriteMeshType aMeshType, Vector4 aBorder)
        {
            if (aRect.x < 0f || aRect.y < 0f || aRect.x + aRect.width > aTexture.width || aRect.y + aRect.height > aTexture.height)
            {
                return null;
            }

            return new Sprite
            {
                texture = aTexture,
                rect = aRect,
                pivot = new Vector2(aPivot.x * aRect.width, aPivot.y * aRect.height),
                pixelsPerUnit = aPixelsPerUnit,
                border = aBorder
            };
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;

        public static readonly UIVertex simpleVert = new UIVertex { color = new Color32(255, 255, 255, 255) };
    }
}

namespace UnityEngine.Sprites
{
    /// <summary>
    /// UVs in the sprite's texture: (left, bottom, right, top).
    /// </summary>
    public static class DataUtility
    {
        public static Vector4 GetOuterUV(Sprite aSprite)
        {
            Rect vRect = aSprite.rect;
            return ToUV(aSprite, vRect.x, vRect.y, vRect.x + vRect.width, vRect.y + vRect.height);
        }

        /// <summary>
        /// The outer UVs moved in by the border.
        /// </summary>
        public static Vector4 GetInnerUV(Sprite aSprite)
        {
            Rect vRect = aSprite.rect;
            Vector4 vBorder = aSprite.border;
            return ToUV(aSprite, vRect.x + vBorder.x, vRect.y + vBorder.y, vRect.x + vRect.width - vBorder.z, vRect.y + vRect.height - vBorder.w);
        }

        /// <summary>
        /// The stand-in cuts no transparent edge from a sprite's mesh, so there is no padding.
        /// </summary>
        public static Vector4 GetPadding(Sprite aSprite)
        {
            return Vector4.zero;
        }

        private static Vector4 ToUV(Sprite aSprite, float aLeft, float aBottom, float aRight, float aTop)
        {
            float vWidth = aSprite.texture.width;
            float vHeight = aSprite.texture.height;
            return new Vector4(aLeft / vWidth, aBottom / vHeight, aRight / vWidth, aTop / vHeight);
        }
    }
}
