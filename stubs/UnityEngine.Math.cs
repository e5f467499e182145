// Stand-in for the Unity engine's value types (UnityEngine): not Unity. Only the members that src/, the example and
// the tests call.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float aX, float aY)
        {
            x = aX;
            y = aY;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0f, 0f); }
        }

        public static Vector2 one
        {
            get { return new Vector2(1f, 1f); }
        }

        /// <summary>
        /// Read only in this stub; Unity's Vector2 indexer can also be set.
        /// </summary>
        public float this[int aIndex]
        {
            get { return aIndex == 0 ? x : aIndex == 1 ? y : throw new IndexOutOfRangeException(); }
        }

        public float sqrMagnitude
        {
            get { return x * x + y * y; }
        }

        public void Set(float aX, float aY)
        {
            x = aX;
            y = aY;
        }

        public static Vector2 operator +(Vector2 aLeft, Vector2 aRight)
        {
            return new Vector2(aLeft.x + aRight.x, aLeft.y + aRight.y);
        }

        public static Vector2 operator *(Vector2 aVector, float aScale)
        {
            return new Vector2(aVector.x * aScale, aVector.y * aScale);
        }

        /// <summary>
        /// Prints up to two decimals and drops trailing zeros, so (1.5, 2) prints as (1.5, 2);
        /// Unity prints a fixed number of decimals for each component.
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0:0.##}, {1:0.##})", x, y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float aX, float aY, float aZ = 0f)
        {
            x = aX;
            y = aY;
            z = aZ;
        }

        /// <summary>
        /// Trailing zeros are dropped as in Vector2; Unity prints fixed decimals.
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0:0.##}, {1:0.##}, {2:0.##})", x, y, z);
        }
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float aX, float aY, float aZ, float aW)
        {
            x = aX;
            y = aY;
            z = aZ;
            w = aW;
        }

        public static Vector4 zero
        {
            get { return new Vector4(0f, 0f, 0f, 0f); }
        }

        public float this[int aIndex]
        {
            get
            {
                switch (aIndex)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    case 3: return w;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (aIndex)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    case 3: w = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public static Vector4 operator /(Vector4 aVector, float aDivisor)
        {
            return new Vector4(aVector.x / aDivisor, aVector.y / aDivisor, aVector.z / aDivisor, aVector.w / aDivisor);
        }

        /// <summary>
        /// Trailing zeros are dropped as in Vector2; Unity prints fixed decimals.
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", x, y, z, w);
        }
    }

    public struct Rect
    {
        public Rect(float aX, float aY, float aWidth, float aHeight)
        {
            x = aX;
            y = aY;
            width = aWidth;
            height = aHeight;
        }

        public float x { get; set; }

        public float y { get; set; }

        public float width { get; set; }

        public float height { get; set; }

        public Vector2 position
        {
            get { return new Vector2(x, y); }
        }

        public Vector2 size
        {
            get { return new Vector2(width, height); }
        }

        public Vector2 center
        {
            get { return new Vector2(x + width / 2f, y + height / 2f); }
        }

        /// <summary>
        /// The minimum edges are inside, the maximum edges are not.
        /// </summary>
        public bool Contains(Vector2 aPoint)
        {
            return aPoint.x >= x && aPoint.x < x + width && aPoint.y >= y && aPoint.y < y + height;
        }

        /// <summary>
        /// Trailing zeros are dropped; Unity's Rect prints each field with fixed decimals.
        /// </summary>
        public override string ToString()
        {
            return string.Format("(x:{0:0.##}, y:{1:0.##}, width:{2:0.##}, height:{3:0.##})", x, y, width, height);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float aR, float aG, float aB, float aA = 1f)
        {
            r = aR;
            g = aG;
            b = aB;
            a = aA;
        }

        public static Color black
        {
            get { return new Color(0f, 0f, 0f); }
        }

        public static Color white
        {
            get { return new Color(1f, 1f, 1f); }
        }

        public static Color operator *(Color aColor, float aScale)
        {
            return new Color(aColor.r * aScale, aColor.g * aScale, aColor.b * aScale, aColor.a * aScale);
        }

        public static implicit operator Color32(Color aColor)
        {
            return new Color32(ToByte(aColor.r), ToByte(aColor.g), ToByte(aColor.b), ToByte(aColor.a));
        }

        public static implicit operator Color(Color32 aColor)
        {
            return new Color(aColor.r / 255f, aColor.g / 255f, aColor.b / 255f, aColor.a / 255f);
        }

        private static byte ToByte(float aValue)
        {
            return (byte) Math.Round(Math.Clamp(aValue, 0f, 1f) * 255f);
        }

        /// <summary>
        /// Prints up to three decimals and drops trailing zeros, so white prints as RGBA(1, 1, 1,
        /// 1); Unity prints three fixed decimals, as RGBA(1.000, 1.000, 1.000, 1.000).
        /// </summary>
        public override string ToString()
        {
            return string.Format("RGBA({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", r, g, b, a);
        }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte aR, byte aG, byte aB, byte aA)
        {
            r = aR;
            g = aG;
            b = aB;
            a = aA;
        }

        public override string ToString()
        {
            return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a);
        }
    }

    public static class Mathf
    {
        public static int Min(int aLeft, int aRight)
        {
            return Math.Min(aLeft, aRight);
        }

        public static int RoundToInt(float aValue)
        {
            return (int) Math.Round(aValue);
        }
    }
}
