/*
 * Keeps a static, reference-counted cache of atlas textures and sprites that components share.
 * LoadAtlas and both LoadSprite overloads find or create a handle, keyed by atlas reference or by
 * SpriteData. When the handle is not loaded or has failed, they start its load coroutine through
 * the registered cache manager, then increase its count and return it. Sprites are grouped per
 * SpriteData into storages holding one handle per variation: flip flags for UI sprites, pivot for
 * sprite renderers. SetCacheManager must run before any load, otherwise each load logs an error
 * and returns a null-object handle.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa.Logging;
using BelmeZa.Extension.Dotnet;
using BelmeZa.CommonInterface.RData;

namespace BelmeZa
{
    internal static class AtlasMakerCache
    {
        private static readonly TaggedLogger m_Logger = TaggedLogger.Get(typeof(AtlasMakerCache).ToString());
        static AtlasMakerCache()
        {
            s_TextureHandles = new Dictionary<IRData, AtlasMakerCacheTextureHandle>();
            s_SpriteVariationHandles = new Dictionary<SpriteData, ICacheSpriteHandleStorage>();
            s_SpriteRendererVariationHandles = new Dictionary<SpriteData, ICacheSpriteHandleStorage>();
        }
        
        #region External access
        /// <summary>
        /// Texture handles are keyed by atlas reference. Sprite storages are keyed by SpriteData
        /// and kept in separate maps for UI and sprite-renderer sprites, so the two kinds of
        /// variation for one SpriteData never share a storage.
        /// </summary>
        private static readonly Dictionary<IRData, AtlasMakerCacheTextureHandle> s_TextureHandles;
        private static readonly Dictionary<SpriteData, ICacheSpriteHandleStorage> s_SpriteVariationHandles;
        private static readonly Dictionary<SpriteData, ICacheSpriteHandleStorage> s_SpriteRendererVariationHandles;
        internal static ICachePersistencyController CachePersistency { get { return s_CachePersistency; } }

        #region Setters
        private static ICachePersistencyController s_CachePersistency;
        
        /// <summary>
        /// Runs the load coroutines. Every load method stops with a null-object handle while this
        /// is unset.
        /// </summary>
        private static IAtlasMakerCacheManager s_CacheManagerInstance;
        internal static void SetCacheManager(IAtlasMakerCacheManager aCacheManager)
        {
            s_CacheManagerInstance = aCacheManager;
        }

        internal static void SetCachePersistencyController(ICachePersistencyController aCachePersistencyController)
        {
            s_CachePersistency = aCachePersistencyController;
        }
        #endregion
        #endregion
        
        #region LOADING
        public static ITextureCacheHandle LoadAtlas(IRData aAtlasData)
        {
            if (s_CacheManagerInstance.IsNullExt())
            {
                m_Logger.LogError(string.Format("ERROR:: Missing instance of \"{0}\". Make sure it's instantiated in your scene. Cannot load requested atlas.", typeof(AtlasMakerCacheManager)));
                // Failures return a null-object handle instead of null, so callers can use the
                // result without a null check.
                return new NullTextureCacheHandle();
            }
            
            if (RData.IsNullOrEmpty(aAtlasData))
            {
                m_Logger.LogError("ERROR:: Provided atlas is null.");
                return new NullTextureCacheHandle();
            }

            AtlasMakerCacheTextureHandle vHandle;
            if (!s_TextureHandles.TryGetValue(aAtlasData, out vHandle))
            {
                vHandle = new AtlasMakerCacheTextureHandle(aAtlasData);
                s_TextureHandles.Add(aAtlasData, vHandle);
            }

            // Check if we need to load the Asset.
            if (vHandle.State == AtlasMakerCacheState.Null || vHandle.State == AtlasMakerCacheState.Error)
            {
                s_CacheManagerInstance.Coroutine(vHandle.Load());
            }

            // The count rises on every call that gets this far, whether or not a load was started.
            vHandle.IncreaseCount();
            return vHandle;
        }

        public static IAtlasMakerCacheHandle<Sprite> LoadSprite(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, bool aHorizontalFlip = false, bool aVerticalFlip = false)
        {
            if (s_CacheManagerInstance.IsNullExt())
            {
                m_Logger.LogError(string.Format("ERROR:: Missing instance of \"{0}\". Make sure it's instantiated in your scene. Cannot load requested sprite.", typeof(AtlasMakerCacheManager)));
                return new NullAtlasMakerCacheHandle<Sprite>();
            }
            
            if (aSpriteData.IsNullExt())
            {
                m_Logger.LogError("ERROR:: Provided SpriteData is null.");
                return new NullAtlasMakerCacheHandle<Sprite>();
            }
            
            if (aTexture.IsNullExt())
            {
                m_Logger.LogError("ERROR:: Provided Texture2D is null.");
                return new NullAtlasMakerCacheHandle<Sprite>();
            }

            // Handles are shared by SpriteData and both flip flags only. The pixel-per-unit value
            // matters only when a handle is first created.
            AtlasMakerCacheSpriteHandle vHandle = FindOrCreateSpriteHandle(aSpriteData, aTexture, aPixelPerUnit, aHorizontalFlip, aVerticalFlip);

            // Check to start the load if the Asset is not loaded.
            if (vHandle.State == AtlasMakerCacheState.Null || vHandle.State == AtlasMakerCacheState.Error)
            {
                // The texture is set before each load or retry, so the load uses the texture from
                // the current request.
                vHandle.Texture = aTexture;
                s_CacheManagerInstance.Coroutine(vHandle.Load());
            }

            vHandle.IncreaseCount();
            return vHandle;
        }
        
        public static IAtlasMakerCacheHandle<Sprite> LoadSprite(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit,  Vector2 aPivotOverride)
        {
            if (s_CacheManagerInstance.IsNullExt())
            {
                m_Logger.LogError(string.Format("ERROR:: Missing instance of \"{0}\". Make sure it's instantiated in your scene. Cannot load requested sprite.", typeof(AtlasMakerCacheManager)));
                return new NullAtlasMakerCacheHandle<Sprite>();
            }
            
            if (aSpriteData.IsNullExt())
            {
                m_Logger.LogError("ERROR:: Provided SpriteData is null.");
                return new NullAtlasMakerCacheHandle<Sprite>();
            }
            
            if (aTexture.IsNullExt())
            {
                m_Logger.LogError("ERROR:: Provided Texture2D is null.");
                return new NullAtlasMakerCacheHandle<Sprite>();
            }

            // Within this class the renderer map only receives SpriteRendererCacheSpriteHandle
            // instances, created in the pivot overload of FindOrCreateSpriteHandle, so this cast
            // holds.
            SpriteRendererCacheSpriteHandle vHandle = (SpriteRendererCacheSpriteHandle)FindOrCreateSpriteHandle(aSpriteData, aTexture, aPixelPerUnit, aPivotOverride);
            
            // Check to start the load if the Asset is not loaded.
            if (vHandle.State == AtlasMakerCacheState.Null || vHandle.State == AtlasMakerCacheState.Error)
            {
                vHandle.Texture = aTexture;
                s_CacheManagerInstance.Coroutine(vHandle.Load());
            }

            vHandle.IncreaseCount();
            return vHandle;
        }
        #endregion
        
        /// <summary>
        /// Releases every texture handle and every UI sprite storage and empties those maps,
        /// whatever their counts are.
        /// </summary>
        public static void ClearCache()
        {
             // Release textures.
            foreach (AtlasMakerCacheTextureHandle vHandle in s_TextureHandles.Values)
            {
                vHandle.Release();
            }
            s_TextureHandles.Clear();

            // Release Sprites.
            foreach (ICacheSpriteHandleStorage vStorage in s_SpriteVariationHandles.Values)
            {
                vStorage.ReleaseAll();
            }
            s_SpriteVariationHandles.Clear();
        }

        /*************************************************
        * PRIVATE FUNCTIONS
        *************************************************/
        #region PRIVATE FUNCTIONS
        private static AtlasMakerCacheSpriteHandle FindOrCreateSpriteHandle(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, bool aHorizontalFlip, bool aVerticalFlip)
        {
            ICacheSpriteHandleStorage vVariations;
            // Bordered sprites get a WithBorderSpriteStorage and others a NoBorderSpriteStorage.
            // The type only matters the first time a SpriteData is seen.
            System.Type vType = aSpriteData.HasBorder ? typeof(WithBorderSpriteStorage) : typeof(NoBorderSpriteStorage);
            // UI sprites pass a zero pivot, so their variations differ only by the flip flags.
            AbstractAtlasMakerCacheHandle<Sprite> vHandle = TryFindSpriteHandle(vType, s_SpriteVariationHandles, aSpriteData, aHorizontalFlip, aVerticalFlip, Vector2.zero, out vVariations);

            // The out parameter is set by the lookup either to the existing storage or to a newly
            // registered one, so the new handle can be added to it directly.
            if (vHandle == null)
            {
                vHandle = new AtlasMakerCacheSpriteHandle(aSpriteData, aTexture, aPixelPerUnit, aHorizontalFlip, aVerticalFlip);
                vVariations.Add(vHandle);
            }

            return (AtlasMakerCacheSpriteHandle)vHandle;
        }
        
        private static AbstractAtlasMakerCacheHandle<Sprite> FindOrCreateSpriteHandle(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, Vector2 aPivotOverride)
        {
            ICacheSpriteHandleStorage vVariations;
            // Sprite-renderer variations are requested without flips here, so they differ only by
            // pivot.
            AbstractAtlasMakerCacheHandle<Sprite> vHandle = TryFindSpriteHandle<PivotOverrideSpriteStorage>(s_SpriteRendererVariationHandles, aSpriteData, false, false, aPivotOverride, out vVariations);

            if (vHandle == null)
            {
                vHandle = new SpriteRendererCacheSpriteHandle(aSpriteData, aTexture, aPixelPerUnit, aPivotOverride);
                vVariations.Add(vHandle);
            }

            return vHandle;
        }

        private static AbstractAtlasMakerCacheHandle<Sprite> TryFindSpriteHandle(System.Type aHandleStorageType, Dictionary<SpriteData, ICacheSpriteHandleStorage> aCache, SpriteData aSpriteData, bool aHorizontalFlip, bool aVerticalFlip, Vector2 aPivotOverride, out ICacheSpriteHandleStorage aHandleStorage)
        {
            AbstractAtlasMakerCacheHandle<Sprite> vResult = null;
            // For an unseen SpriteData, a storage of the given type is created through its
            // parameterless constructor and registered. The search is skipped and null is
            // returned, which tells the caller to create a handle.
            if (!aCache.TryGetValue(aSpriteData, out aHandleStorage))
            {
                aHandleStorage = System.Activator.CreateInstance(aHandleStorageType) as ICacheSpriteHandleStorage;

                aCache.Add(aSpriteData, aHandleStorage);            
            }
            else
            {
                vResult = aHandleStorage.Find(aHorizontalFlip, aVerticalFlip, aPivotOverride);
            }
            
            return vResult;
        }
        
        private static AbstractAtlasMakerCacheHandle<Sprite> TryFindSpriteHandle<T>(Dictionary<SpriteData, ICacheSpriteHandleStorage> aCache, SpriteData aSpriteData, bool aHorizontalFlip, bool aVerticalFlip, Vector2 aPivotOverride, out ICacheSpriteHandleStorage aHandleStorage) where T : ICacheSpriteHandleStorage
        {
            return TryFindSpriteHandle(typeof(T), aCache, aSpriteData, aHorizontalFlip, aVerticalFlip, aPivotOverride, out aHandleStorage);
        }

        /// <summary>
        /// Calls to this method are compiled out unless the SPRITE_CACHE_LOG symbol is defined.
        /// </summary>
        [System.Diagnostics.Conditional("SPRITE_CACHE_LOG")]
        private static void DebugPrintCacheContent()
        {
            StringBuilder vLogBuilder = new StringBuilder();
            vLogBuilder.AppendLine();
            foreach (KeyValuePair<SpriteData, ICacheSpriteHandleStorage> vPairs in s_SpriteVariationHandles)
            {
                vLogBuilder.AppendFormat("'{0}' ({1})\n", vPairs.Key.m_Name, vPairs.Value.GetType().Name);
                vPairs.Value.DebugPrintInfos(vLogBuilder);
            }
            
            foreach (KeyValuePair<SpriteData, ICacheSpriteHandleStorage> vPairs in s_SpriteRendererVariationHandles)
            {
                vLogBuilder.AppendFormat("'{0}' ({1})\n", vPairs.Key.m_Name, vPairs.Value.GetType().Name);
                vPairs.Value.DebugPrintInfos(vLogBuilder);
            }

            m_Logger.Log(vLogBuilder.ToString());
        }
        #endregion
    }

    internal static class AtlasMakerCacheHandleExtension
    {
        /// <summary>
        /// Returns true for a real null as well as for the null-object handles that the sprite
        /// loads return on failure.
        /// </summary>
        internal static bool IsNullHandle<T>(this IAtlasMakerCacheHandle<T> aHandle) where T : class
        {
            return aHandle.IsNullExt() || aHandle is NullAtlasMakerCacheHandle<T>;
        }
    }
}
