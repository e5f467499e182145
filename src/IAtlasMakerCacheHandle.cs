namespace BelmeZa
{
    using System;
    using System.Collections;

    /// <summary>
    /// A counted handle on one cached object: every user calls IncreaseCount once and Release once.
    /// </summary>
    internal interface IAtlasMakerCacheHandle<T> where T : class
    {
        /// <summary>
        /// Raised when a load ends.
        /// </summary>
        event Action LoadComplete;

        void Release();

        void IncreaseCount();

        T CachedObject { get; }

        bool IsLoaded { get; }

        AtlasMakerCacheState State { get; }

        IEnumerator Load();
    }
}
