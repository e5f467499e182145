using System;
using BelmeZa.AtlasMaker.Bridge;
using BelmeZa.CommonInterface.RData;
using BelmeZa.Logging;
using UnityEngine;
using UnityEngine.UI;

namespace BelmeZa
{
    /// <summary>
    /// Holds one component's atlas texture and sprites from the cache and calls the component back once they are
    /// loaded. A new load hands back what it replaces; call Release before dropping the controller.
    /// Without caching (see AtlasMakerCacheManager.IsCachingEnabled) the atlas is read straight from its asset and
    /// sprites are made at once, with no handles.
    /// </summary>
    public class SpriteDataController
    {
        private static readonly TaggedLogger m_Logger = TaggedLogger.Get(typeof(SpriteDataController).ToString());

        private readonly Action m_TextureLoadedCallback;
        private readonly Action<Sprite> m_SpriteLoadedCallback;
        private readonly Action<SpriteState> m_SpriteStateLoadedCallback;

        private ITextureCacheHandle m_TextureHandle;
        private IAtlasMakerCacheHandle<Sprite> m_SpriteHandle;

        /// <summary>
        /// The highlighted, pressed and disabled sprite handles; null for a state with no sprite data.
        /// </summary>
        private IAtlasMakerCacheHandle<Sprite>[] m_SpriteStateHandles = new IAtlasMakerCacheHandle<Sprite>[3];

        public SpriteDataController(Action aTextureLoadedCallback, Action<Sprite> aSpriteLoadedCallback)
        {
            m_TextureLoadedCallback = aTextureLoadedCallback;
            m_SpriteLoadedCallback = aSpriteLoadedCallback;
        }

        public SpriteDataController(Action aTextureLoadedCallback, Action<SpriteState> aSpriteStateLoadedCallback)
        {
            m_TextureLoadedCallback = aTextureLoadedCallback;
            m_SpriteStateLoadedCallback = aSpriteStateLoadedCallback;
        }

        /// <summary>
        /// The atlas data of the atlas loaded; null until it is.
        /// </summary>
        public AtlasData AtlasData { get; private set; }

        /// <summary>
        /// The texture of the atlas loaded; null until it is.
        /// </summary>
        public Texture2D Texture { get; private set; }

        /// <summary>
        /// Loads the atlas data and texture of the atlas for the best resolution, then calls the texture callback.
        /// </summary>
        /// <returns>False when the atlas has no data for the best resolution.</returns>
        public bool LoadTexture(IAtlasIgloo aAtlas)
        {
            int vIndex = ResolutionManager.BestResolutionIndex;
            RData vEntry = aAtlas.GetEntry(vIndex);
            if (vEntry.IsNullExt())
            {
                m_Logger.LogError(string.Format("Atlas {0} has no atlas data for resolution index {1}.", aAtlas.name, vIndex));
                return false;
            }

            if (!AtlasMakerCacheManager.IsCachingEnabled)
            {
                ReleaseAtlasTexture();
                AtlasData = RuntimeBridge.Self.External.GetAsset<AtlasData>(vEntry, false);
                Texture = AtlasData.IsNullExt() ? null : AtlasData.m_Texture.target as Texture2D;
                m_TextureLoadedCallback();
                return true;
            }

            // The new handle is taken before the old one is released, so reloading the same atlas keeps it loaded.
            ITextureCacheHandle vHandle = AtlasMakerCache.LoadAtlas(vEntry);
            ReleaseAtlasTexture();
            m_TextureHandle = vHandle;
            if (vHandle.IsLoaded)
            {
                TextureLoaded();
            }
            else
            {
                vHandle.LoadComplete += TextureLoaded;
            }

            return true;
        }

        /// <summary>
        /// Loads a flipped variation of the sprite and hands it to the sprite callback; a load that a later one
        /// replaces before it ends calls nobody back.
        /// </summary>
        public void LoadSprite(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, bool aHorizontalFlip, bool aVerticalFlip)
        {
            if (!AtlasMakerCacheManager.IsCachingEnabled)
            {
                ReleaseSprite();
                m_SpriteLoadedCallback(ImageIglooUtils.CreateSprite(aSpriteData, aTexture, aPixelPerUnit, aHorizontalFlip, aVerticalFlip));
                return;
            }

            SetSpriteHandle(AtlasMakerCache.LoadSprite(aSpriteData, aTexture, aPixelPerUnit, aHorizontalFlip, aVerticalFlip));
        }

        /// <summary>
        /// Loads the sprite around the given pivot, as a sprite renderer shows it.
        /// </summary>
        public void LoadSprite(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, Vector2 aPivotOverride)
        {
            if (!AtlasMakerCacheManager.IsCachingEnabled)
            {
                ReleaseSprite();
                m_SpriteLoadedCallback(ImageIglooUtils.CreateSprite(aSpriteData, aTexture, aPixelPerUnit, aPivotOverride));
                return;
            }

            SetSpriteHandle(AtlasMakerCache.LoadSprite(aSpriteData, aTexture, aPixelPerUnit, aPivotOverride));
        }

        /// <summary>
        /// Loads the three state sprites and hands them back as one SpriteState once all are loaded.
        /// </summary>
        public void LoadSpriteState(SpriteStateData aSpriteStateData, Texture2D aTexture, float aPixelPerUnit, bool aHorizontalFlip, bool aVerticalFlip)
        {
            SpriteData[] vSpriteDatas = { aSpriteStateData.HighlightedSpriteData, aSpriteStateData.PressedSpriteData, aSpriteStateData.DisabledSpriteData };
            if (!AtlasMakerCacheManager.IsCachingEnabled)
            {
                m_SpriteStateLoadedCallback(new SpriteState
                {
                    highlightedSprite = ImageIglooUtils.CreateSprite(vSpriteDatas[0], aTexture, aPixelPerUnit, aHorizontalFlip, aVerticalFlip),
                    pressedSprite = ImageIglooUtils.CreateSprite(vSpriteDatas[1], aTexture, aPixelPerUnit, aHorizontalFlip, aVerticalFlip),
                    disabledSprite = ImageIglooUtils.CreateSprite(vSpriteDatas[2], aTexture, aPixelPerUnit, aHorizontalFlip, aVerticalFlip)
                });
                return;
            }

            IAtlasMakerCacheHandle<Sprite>[] vHandles = new IAtlasMakerCacheHandle<Sprite>[3];
            for (int i = 0; i < vHandles.Length; i++)
            {
                if (vSpriteDatas[i].IsNotNullExt())
                {
                    vHandles[i] = AtlasMakerCache.LoadSprite(vSpriteDatas[i], aTexture, aPixelPerUnit, aHorizontalFlip, aVerticalFlip);
                }
            }

            // The new handles are taken before the old ones are released, so a sprite kept by a state stays loaded.
            ReleaseSpriteState();
            m_SpriteStateHandles = vHandles;
            foreach (IAtlasMakerCacheHandle<Sprite> vHandle in vHandles)
            {
                if (vHandle.IsNotNullExt() && !vHandle.IsLoaded)
                {
                    vHandle.LoadComplete += SpriteStateLoaded;
                }
            }

            SpriteStateLoaded();
        }

        /// <summary>
        /// Hands the sprite handle back to the cache.
        /// </summary>
        public void ReleaseSprite()
        {
            if (m_SpriteHandle.IsNotNullExt())
            {
                m_SpriteHandle.LoadComplete -= SpriteLoaded;
                m_SpriteHandle.Release();
                m_SpriteHandle = null;
            }
        }

        /// <summary>
        /// Hands the atlas texture handle back to the cache; AtlasData and Texture are null again.
        /// </summary>
        public void ReleaseAtlasTexture()
        {
            if (m_TextureHandle.IsNotNullExt())
            {
                m_TextureHandle.LoadComplete -= TextureLoaded;
                m_TextureHandle.Release();
                m_TextureHandle = null;
            }

            AtlasData = null;
            Texture = null;
        }

        /// <summary>
        /// Hands back every handle: the sprite, the state sprites and the atlas texture.
        /// </summary>
        public void Release()
        {
            ReleaseSprite();
            ReleaseSpriteState();
            ReleaseAtlasTexture();
        }

        private void SetSpriteHandle(IAtlasMakerCacheHandle<Sprite> aHandle)
        {
            // Taken before the old handle is released, so asking for the same sprite again keeps it loaded.
            ReleaseSprite();
            m_SpriteHandle = aHandle;
            if (aHandle.IsLoaded)
            {
                SpriteLoaded();
            }
            else
            {
                aHandle.LoadComplete += SpriteLoaded;
            }
        }

        private void ReleaseSpriteState()
        {
            foreach (IAtlasMakerCacheHandle<Sprite> vHandle in m_SpriteStateHandles)
            {
                if (vHandle.IsNotNullExt())
                {
                    vHandle.LoadComplete -= SpriteStateLoaded;
                    vHandle.Release();
                }
            }

            m_SpriteStateHandles = new IAtlasMakerCacheHandle<Sprite>[3];
        }

        private void TextureLoaded()
        {
            m_TextureHandle.LoadComplete -= TextureLoaded;
            if (m_TextureHandle.IsLoaded)
            {
                AtlasData = m_TextureHandle.AtlasData;
                Texture = m_TextureHandle.CachedObject;
                m_TextureLoadedCallback();
            }
        }

        private void SpriteLoaded()
        {
            m_SpriteHandle.LoadComplete -= SpriteLoaded;
            m_SpriteLoadedCallback(m_SpriteHandle.CachedObject);
        }

        private void SpriteStateLoaded()
        {
            foreach (IAtlasMakerCacheHandle<Sprite> vHandle in m_SpriteStateHandles)
            {
                if (vHandle.IsNotNullExt() && !vHandle.IsLoaded)
                {
                    return;
                }
            }

            foreach (IAtlasMakerCacheHandle<Sprite> vHandle in m_SpriteStateHandles)
            {
                if (vHandle.IsNotNullExt())
                {
                    vHandle.LoadComplete -= SpriteStateLoaded;
                }
            }

            m_SpriteStateLoadedCallback(new SpriteState
            {
                highlightedSprite = StateSprite(0),
                pressedSprite = StateSprite(1),
                disabledSprite = StateSprite(2)
            });
        }

        private Sprite StateSprite(int aIndex)
        {
            return m_SpriteStateHandles[aIndex].IsNullExt() ? null : m_SpriteStateHandles[aIndex].CachedObject;
        }
    }
}
