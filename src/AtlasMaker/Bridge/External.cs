/*
 * Resolves asset references for the atlas maker. GetMainAtlasData reads entry 0 of an atlas.
 * GetAtlasData logs a warning and returns null when the entry is missing. GetAsset returns the
 * reference's target as the requested type.
 */
using System;
using UnityEngine;
using BelmeZa.Logging;
using BelmeZa.Extension.Dotnet;
using BelmeZa.CommonInterface.RData;

namespace BelmeZa.AtlasMaker.Bridge
{
    public class External : IExternal 
    {
        private static readonly TaggedLogger m_Logger = TaggedLogger.Get(typeof(External).ToString());

        public virtual T GetAsset<T>(IRData aRData) where T : UnityEngine.Object
        {
            return GetAsset<T>(aRData, true);
        }
        
        public virtual T GetAsset<T>(IRData aRData, bool aDirectCast) where T : UnityEngine.Object
        {
            if (aRData == null)
            {
                return null;
            }

            // The direct cast throws InvalidCastException on a type mismatch, while the as branch
            // returns null instead. GetAtlasData uses the as branch.
            if (aDirectCast)
            {
                return (T)aRData.target;
            }
            return aRData.target as T;
        }

        public virtual Coroutine LoadAsset(IRData aRData)
        {
            return aRData.Load();
        }

        public virtual AtlasData GetAtlasData(IAtlasIgloo aAtlas, int aEnumIndex)
        {
            RData vData = aAtlas.GetEntry(aEnumIndex);
            if (vData.IsNullExt())
            {
                m_Logger.LogWarning(string.Format("Error retrieving the atlas data for atlas: {0}, enum index: {1}", aAtlas.name, aEnumIndex));
                return null;
            }
            return GetAsset<AtlasData>(vData, false);
        }
        
        public virtual AtlasData GetMainAtlasData(IAtlasIgloo aAtlas)
        {
            return GetAtlasData(aAtlas, 0);
        }
    }
}
