/*
 * Declares an internal Texture2D cache handle that also exposes its atlas data.
 */
namespace BelmeZa
{
    using UnityEngine;

    internal interface ITextureCacheHandle : IAtlasMakerCacheHandle<Texture2D>
    {
        AtlasData AtlasData { get; }
    }
}
