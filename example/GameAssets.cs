using System;
using System.Collections.Generic;
using BelmeZa;
using BelmeZa.AtlasMaker.Bridge;
using BelmeZa.CommonInterface.RData;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The host's part: the assets and game objects that Unity would load from the game's scene.
    /// </summary>
    public static class GameAssets
    {
        /// <summary>
        /// Gives the library the logger, the game's two resolution references with SD as the main one, an HD
        /// screen, and the scene's AtlasMakerCacheManager.
        /// </summary>
        public static void StartScene(UnityEngine.ILogger aLogger)
        {
            RuntimeBridge.Self.Logger = aLogger;
            ResolutionManager.References.Add(new ResolutionReference { m_ResolutionNameInEnum = "SD", m_Width = 960, m_Height = 540 });
            ResolutionManager.References.Add(new ResolutionReference { m_ResolutionNameInEnum = "HD", m_Width = 1920, m_Height = 1080 });
            ResolutionManager.MainResolutionReference = ResolutionManager.References[0];
            Screen.SetResolution(1920, 1080, true);
            new GameObject("AtlasMakerCacheManager").AddComponent<AtlasMakerCacheManager>();
        }

        /// <summary>
        /// An atlas with data for both resolutions: the HD atlas is the SD one at twice the pixels.
        /// </summary>
        public static GameAtlas CreateAtlas(string aName)
        {
            GameAtlas vAtlas = ScriptableObject.CreateInstance<GameAtlas>();
            vAtlas.name = aName;
            vAtlas.m_Resolutions.AddRange(new[] { GameResolution.SD, GameResolution.HD });
            vAtlas.m_AtlasDatas.Add(new RData(CreateAtlasData(aName + "_sd", 1)));
            vAtlas.m_AtlasDatas.Add(new RData(CreateAtlasData(aName + "_hd", 2)));
            return vAtlas;
        }

        /// <summary>
        /// A 16x8 atlas texture, times the scale, with a plain, a padded, a bordered and a rotated sprite, each in
        /// a colour of its own. The texture has the name of the atlas data.
        /// </summary>
        public static AtlasData CreateAtlasData(string aName, int aScale)
        {
            Texture2D vTexture = new Texture2D(16 * aScale, 8 * aScale) { name = aName };
            AtlasData vAtlasData = ScriptableObject.CreateInstance<AtlasData>();
            vAtlasData.name = aName;
            vAtlasData.m_Texture = new RData(vTexture);
            AddSprite(vAtlasData, vTexture, aScale, "plain", 0, 0, 4, 4, new Color32(255, 0, 0, 255));
            SpriteData vPadded = AddSprite(vAtlasData, vTexture, aScale, "padded", 4, 0, 2, 2, new Color32(0, 255, 0, 255));
            vPadded.m_PaddingLeft = vPadded.m_PaddingRight = vPadded.m_PaddingTop = vPadded.m_PaddingBottom = aScale;
            SpriteData vBordered = AddSprite(vAtlasData, vTexture, aScale, "bordered", 8, 0, 6, 6, new Color32(0, 0, 255, 255));
            vBordered.m_BorderLeft = vBordered.m_BorderBottom = aScale;
            vBordered.m_BorderRight = vBordered.m_BorderTop = 2 * aScale;
            SpriteData vRotated = AddSprite(vAtlasData, vTexture, aScale, "rotated", 0, 4, 4, 2, new Color32(255, 255, 0, 255));
            vRotated.m_IsRotated = true;
            vRotated.m_BorderLeft = aScale;
            return vAtlasData;
        }

        /// <summary>
        /// Makes a game object with the component, lets the setup fill its fields as the scene would, then turns
        /// the game object on, which runs Awake and OnEnable.
        /// </summary>
        public static T Spawn<T>(string aName, Action<T> aSetup) where T : Component
        {
            GameObject vGameObject = new GameObject(aName);
            vGameObject.SetActive(false);
            T vComponent = vGameObject.AddComponent<T>();
            aSetup(vComponent);
            vGameObject.SetActive(true);
            return vComponent;
        }

        /// <summary>
        /// Enough frames for an atlas and its sprites to load.
        /// </summary>
        public static void Frames()
        {
            for (int i = 0; i < 8; i++)
            {
                Engine.Step();
            }
        }

        private static SpriteData AddSprite(AtlasData aAtlasData, Texture2D aTexture, int aScale, string aName, int aX, int aY, int aWidth, int aHeight, Color32 aColor)
        {
            SpriteData vSpriteData = new SpriteData
            {
                m_Name = aName,
                m_UVPosX = aX * aScale,
                m_UVPosY = aY * aScale,
                m_UVWidth = aWidth * aScale,
                m_UVHeight = aHeight * aScale
            };
            Color32[] vPixels = aTexture.GetPixels32();
            for (int y = vSpriteData.m_UVPosY; y < vSpriteData.m_UVPosY + vSpriteData.m_UVHeight; y++)
            {
                for (int x = vSpriteData.m_UVPosX; x < vSpriteData.m_UVPosX + vSpriteData.m_UVWidth; x++)
                {
                    vPixels[y * aTexture.width + x] = aColor;
                }
            }

            aTexture.SetPixels32(vPixels);
            aAtlasData.m_Sprites.Add(vSpriteData);
            return vSpriteData;
        }
    }

    /// <summary>
    /// Keeps every line that the library logs.
    /// </summary>
    public class ListLogger : UnityEngine.ILogger
    {
        public readonly List<string> m_Lines = new List<string>();

        public void Log(string aTag, object aMessage)
        {
            m_Lines.Add(string.Format("log [{0}] {1}", aTag, aMessage));
        }

        public void LogWarning(string aTag, object aMessage)
        {
            m_Lines.Add(string.Format("warning [{0}] {1}", aTag, aMessage));
        }

        public void LogError(string aTag, object aMessage)
        {
            m_Lines.Add(string.Format("error [{0}] {1}", aTag, aMessage));
        }

        public void LogError(string aTag, object aMessage, UnityEngine.Object aContext)
        {
            m_Lines.Add(string.Format("error [{0}] {1} (on {2})", aTag, aMessage, aContext.name));
        }
    }
}
