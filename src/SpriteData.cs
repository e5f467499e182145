using System;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// One sprite of an atlas: its place in the atlas texture, the transparent padding cut from it, its nine-slice
    /// border and pivot, all in pixels but the pivot, and whether it is stored turned a quarter.
    /// </summary>
    [Serializable]
    public class SpriteData
    {
        public string m_Name;

        public int m_UVPosX;
        public int m_UVPosY;
        public int m_UVWidth;
        public int m_UVHeight;

        public int m_PaddingLeft;
        public int m_PaddingRight;
        public int m_PaddingTop;
        public int m_PaddingBottom;

        public int m_BorderLeft;
        public int m_BorderRight;
        public int m_BorderTop;
        public int m_BorderBottom;

        public float m_PivotX = 0.5f;
        public float m_PivotY = 0.5f;

        public bool m_IsRotated;

        public bool HasBorder
        {
            get { return m_BorderLeft != 0 || m_BorderRight != 0 || m_BorderTop != 0 || m_BorderBottom != 0; }
        }

        /// <summary>
        /// The border in Unity's order: left, bottom, right, top.
        /// </summary>
        public Vector4 Border
        {
            get { return new Vector4(m_BorderLeft, m_BorderBottom, m_BorderRight, m_BorderTop); }
        }

        public bool HasPadding
        {
            get { return m_PaddingLeft != 0 || m_PaddingRight != 0 || m_PaddingTop != 0 || m_PaddingBottom != 0; }
        }

        /// <summary>
        /// The sprite's rect in the atlas texture, in pixels.
        /// </summary>
        public Rect UVRect
        {
            get { return new Rect(m_UVPosX, m_UVPosY, m_UVWidth, m_UVHeight); }
        }

        /// <summary>
        /// The width with the padding put back.
        /// </summary>
        public int TotalWidth
        {
            get { return m_PaddingLeft + m_UVWidth + m_PaddingRight; }
        }

        /// <summary>
        /// The height with the padding put back.
        /// </summary>
        public int TotalHeight
        {
            get { return m_PaddingTop + m_UVHeight + m_PaddingBottom; }
        }
    }
}
