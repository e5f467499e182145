/*
 * Loads the texture for an atlas and reports it through a single callback once it is available. In
 * the editor the texture is read straight from the atlas data. Elsewhere it comes from a cache
 * handle, either at once when it is already loaded or later through the handle's LoadComplete
 * event. LoadTexture calls Release first, so only one atlas is held at a time.
 */
using System;
using UnityEngine;

namespace BelmeZa
{
    public class AtlasDataController
    {
        readonly Action m_TextureLoadedCallback;

        AtlasMakerCache.IAtlasMakerCacheTextureHandle m_TextureHandler;

        public AtlasDataController(Action aTextureLoadedCallback) { m_TextureLoadedCallback = aTextureLoadedCallback; }

        public AtlasData AtlasData { get; private set; }

        public Texture2D Texture { get; private set; }

        internal virtual void TextureLoaded(Texture2D aTexture)
        {
            // Unsubscribing here means a handle that raises LoadComplete again cannot fire the
            // callback twice.
            if(m_TextureHandler.IsNotNull()) m_TextureHandler.LoadComplete -= TextureLoaded;

            Texture = aTexture;
            m_TextureLoadedCallback();
        }

        public void Release()
        {
            if(m_TextureHandler.IsNotNull()) m_TextureHandler.LoadComplete -= TextureLoaded;
            if(AtlasData.IsNull()) return;

            // Handles are created only outside the editor, so only there is one handed back to the
            // cache.
            if (!Application.isEditor && m_TextureHandler != null) m_TextureHandler.Release();
            m_TextureHandler = null;
            Texture = null;
            AtlasData = null;
        }

        public void LoadTexture(AtlasData aAtlasData)
        {
            // The atlas held before is handed back and unsubscribed first, even when no new one is
            // given.
            Release();
            AtlasData = aAtlasData;
            if(AtlasData.IsNull()) return;

            if (Application.isEditor)
            {
                if(Application.isPlaying && MonoSingleton<AtlasMakerCacheManager>.IsInstantiated == false)
                    Debug.LogWarning(string.Format("ERROR:: Missing instance of \"{0}\". Make sure it's instantiated in your scene otherwise this will crash outside the editor.", typeof(AtlasMakerCacheManager)));

                TextureLoaded(AtlasData.m_Texture.target as Texture2D);
            }
            else
            {
                m_TextureHandler = AtlasMakerCache.LoadAtlas(AtlasData);

                if (m_TextureHandler.IsLoaded)
                {
                    TextureLoaded(m_TextureHandler.Texture);
                }
                else
                {
                    // TextureLoaded runs when the handle finishes loading and then removes itself
                    // from the event.
                    m_TextureHandler.LoadComplete += TextureLoaded;
                }
            }
        }
    }
}
