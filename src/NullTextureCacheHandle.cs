/*
 * The null texture handle, which also reports no atlas data.
 */
using UnityEngine;

namespace BelmeZa
{

internal class NullTextureCacheHandle : NullAtlasMakerCacheHandle<Texture2D>, ITextureCacheHandle
{

	public AtlasData AtlasData { get { return null; } }

}

}
