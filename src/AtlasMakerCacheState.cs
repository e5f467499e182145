namespace BelmeZa
{
    /// <summary>
    /// Load state of a cache handle.
    /// </summary>
    internal enum AtlasMakerCacheState
    {
        Null,
        Loading,
        Loaded,
        Error
    }
}
