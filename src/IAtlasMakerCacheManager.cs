namespace BelmeZa
{
    using System.Collections;

    /// <summary>
    /// Runs the load coroutines of the cache.
    /// </summary>
    internal interface IAtlasMakerCacheManager
    {
        void Coroutine(IEnumerator aEnumerator);
    }
}
