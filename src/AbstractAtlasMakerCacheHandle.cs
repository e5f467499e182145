using System;
using System.Collections;
using BelmeZa.Extension.Dotnet;
using UnityEngine;

namespace BelmeZa
{
    internal abstract class AbstractAtlasMakerCacheHandle<T> : IAtlasMakerCacheHandle<T>
        where T : class
    {
        private static readonly ICachePersistencyController s_CachePersistency;

        /// <summary>
        /// Event called when the AtlasMaker Cache handle changes to Loaded state
        /// </summary>
        public event Action LoadComplete;

        /// <summary>
        /// A ushort counter: Release stops it at 0, but IncreaseCount past 65535 wraps to 0.
        /// </summary>
        internal ushort m_LoadCount;

        static AbstractAtlasMakerCacheHandle()
        {
            // Read once per closed generic type, so every handle of the same T shares the value
            // taken at first use.
            s_CachePersistency = AtlasMakerCache.CachePersistency;
        }

        protected AbstractAtlasMakerCacheHandle()
        {
            State = AtlasMakerCacheState.Null;
        }

        /// <summary>
        /// The object held by this cache handle.
        /// </summary>
        public T CachedObject { get; protected set; }

        /// <summary>
        /// The runtime <see cref="AtlasMakerCacheState"/> of the object during the <see cref="AtlasMakerCache"/> process.
        /// </summary>
        public AtlasMakerCacheState State { get; private set; }

        /// <summary>
        /// The shared cache persistency controller
        /// </summary>
        protected static ICachePersistencyController CachePersistency
        {
            get { return s_CachePersistency; }
        }


        /// <summary>
        /// Increases the object's load count.
        /// </summary>
        public virtual void IncreaseCount()
        {
            m_LoadCount++;
        }

        /// <summary>
        /// Safely decreases the object's load count to avoid safety code outside belmeza(or usage error).
        /// The load count never goes below 0.
        /// </summary>
        public virtual void Release()
        {
            if (m_LoadCount > 0)
            {
                m_LoadCount--;
            }
        }
        
        public abstract IEnumerator Load();

        /// <summary>
        /// Add support for ActionExtension.SafeInvokeExt on the LoadComplete event. This is to avoid garbage calls to the LoadComplete event.
        /// </summary>
        protected void SafeInvokeLoadComplete()
        {
            // SafeInvokeExt is used so that invoking with no subscribers does not fail.
            LoadComplete.SafeInvokeExt();
        }
        
        /// <summary>
        /// Enables the underline classes can change the state of each Load operation. This should be used carefully to avoid 
        /// to corrupt the cache state.
        /// </summary>
        /// <param name="aState"></param>
        protected void SetState(AtlasMakerCacheState aState)
        {
            State = aState;
        }

        /// <summary>
        /// Allows the cache handle to know when to trigger the unload of AtlasData if any.
        /// By default it is <value>true</value> once the load count has reached 0.
        /// </summary>
        protected virtual bool ShouldUnload() {
            // Subclasses can override this to unload on a different rule than a zero count.
            return m_LoadCount==0;
        }

        /// <summary>
        /// If the load operation is completed
        /// </summary>
        public bool IsLoaded {
            get { return State == AtlasMakerCacheState.Loaded; }
        }
    }
}
