using System;
using System.Collections.Generic;
using BelmeZa.AtlasMaker.Bridge;
using BelmeZa.CommonInterface.RData;
using BelmeZa.Extension.Dotnet;
using BelmeZa.Logging;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// The base class for an atlas that supports all screen resolutions
    /// </summary>
    /// <typeparam name="T">Screen resolution class (should be an enum)</typeparam>
    [Serializable]
    public abstract class AbstractAtlasIgloo<T> : ScriptableObject, IAtlasIgloo, ISerializationCallbackReceiver
    {
        private static readonly TaggedLogger m_Logger = TaggedLogger.Get(typeof(AbstractAtlasIgloo<T>).ToString());

        public Dictionary<T, RData> m_AtlasByRes;

        [SerializeField] public List<T> m_Resolutions = new List<T>();

        [SerializeField] public List<RData> m_AtlasDatas = new List<RData>();

        /// <summary>
        /// Retrieves the RData for a the enitres RData for a certain resolution of the atlas.
        /// </summary>
        /// <param name="aKey">Screen Resolution</param>
        /// <returns></returns>
        public RData this[T aKey]
        {
            // Unlike GetEntry, this indexer does no rebuild and throws when the key is missing.
            get { return m_AtlasByRes[aKey]; }
        }

        protected AbstractAtlasIgloo()
        {
        }

        /// <summary>
        /// Retrieves the RData for a the enitres RData for a certain resolution of the atlas.
        /// </summary>
        /// <param name="aEnumIndex">Screen Resolution Index</param>
        /// <returns></returns>
        public RData GetEntry(int aEnumIndex)
        {
            // The map is filled on deserialization, but GetEntry rebuilds it if it is still null.
            if (m_AtlasByRes.IsNullExt())
            {
                Rebuild();
            }

            RData lEntry;
            // The int is boxed and unboxed to T, so this only succeeds when T is an enum whose
            // underlying type is int; any other T throws an invalid cast. A missing key leaves the
            // result null.
            m_AtlasByRes.TryGetValue((T) (object) aEnumIndex, out lEntry);
            return lEntry;
        }

        /// <summary>
        /// Retrieves the internal AtlasData for the given resolution.
        /// </summary>
        /// <param name="aEnumIndex">The ResolutionManager Index. </param>
        /// <returns></returns>
        [Obsolete(
            "This method was used internally by iGloo and shouldn't be accessed outside it's internal context. If you need this method in your project, please notify iGloo asap")]
        public AtlasData GetAtlasData(int aEnumIndex)
        {
            RData lRData = GetEntry(aEnumIndex);
            if (lRData.IsNullExt())
            {
                m_Logger.LogWarning($"Error retrieving the atlas data for atlas: {name}, enum index: {aEnumIndex}");
                return null;
            }

            // A data set that is present but not available yields null without a warning, unlike a
            // missing entry.
            if (!lRData.IsAvailable)
            {
                return null;
            }

            return RuntimeBridge.Self.External.GetAsset<AtlasData>(lRData);
        }

        /// <summary>
        /// Gets the iGloo internal atlas data for Default Resolution. This is expected to be used only for initialize textures and check if they exist or not.
        /// </summary>
        [Obsolete(
            "This method was used internally by iGloo and shouldn't be accessed outside it's internal context. If you need this method in your project, please notify iGloo asap")]
        public AtlasData GetMainAtlasData()
        {
            return RuntimeBridge.Self.External.GetAtlasData(this, 0);
        }

        /// <summary>
        /// Rebuilds the atlas. Must be called always when the contents change at runtime.
        /// </summary>
        public void Rebuild()
        {
            // The two lists are paired by index; extra entries in the longer list are ignored.
            // With 3 resolutions and 2 data sets, only the first 2 resolutions are mapped.
            var lCount = Mathf.Min(m_Resolutions.Count, m_AtlasDatas.Count);
            m_AtlasByRes = new Dictionary<T, RData>(lCount);
            for (var i = 0; i < lCount; i++)
            {
                // A repeated resolution keeps its first data set, and later duplicates are skipped
                // instead of throwing.
                if (!m_AtlasByRes.ContainsKey(m_Resolutions[i]))
                {
                    m_AtlasByRes.Add(m_Resolutions[i], m_AtlasDatas[i]);
                }
            }
        }

        public List<RData> AllAtlasRData
        {
            // A copy is returned, so changing it never changes the atlas; edits to m_AtlasDatas
            // need a Rebuild to reach the map.
            get { return new List<RData>(m_AtlasDatas); }
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // Unity fills the serialized lists before this callback runs, so the lookup map is
            // rebuilt from them here.
            Rebuild();
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
        }

        string IAtlasIgloo.name
        {
            get { return name; }
        }
    }
}
