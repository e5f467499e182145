/*
 * Stores a generated atlas as a Unity asset, holding its sprite list, texture reference and pixels
 * per unit, and finds sprite data by name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using BelmeZa.Logging;
using BelmeZa.Extension.Dotnet;
using BelmeZa.CommonInterface.RData;

namespace BelmeZa
{
    public class AtlasData : ScriptableObject
    {
        public const int DEFAULT_PIXEL_PER_UNIT = 100;
        
        public List<SpriteData> m_Sprites = new List<SpriteData>();
        public RData m_Texture;
        public AtlasGenerationState m_State;
        public int m_PixelUnits = DEFAULT_PIXEL_PER_UNIT;
        public string m_AtlasConfig = String.Empty;
        public string m_PackerType = string.Empty;

        private Dictionary<string, SpriteData> m_SpriteMap;

        public SpriteData FindSpriteData(string aName)
        {
            // A null or empty name returns null before any lookup.
            if (string.IsNullOrEmpty(aName))
            {
                return null;
            }
            
            // In the editor the list is scanned on every call, so edits to m_Sprites show at once.
            // Elsewhere the dictionary below is built on first use, and later changes to the list
            // aren't seen.
            if (Application.isEditor)
            {
                return m_Sprites.Find((aX) => aX.m_Name == aName);
            }

            if (m_SpriteMap.IsNullExt())
            {
                m_SpriteMap = new Dictionary<string, SpriteData>();
                foreach (SpriteData vSpriteData in m_Sprites)
                {
                    m_SpriteMap.Add(vSpriteData.m_Name, vSpriteData);
                }
            }

            SpriteData vSprite;
            m_SpriteMap.TryGetValue(aName, out vSprite);
            return vSprite;
        }
    }
}
