/*
 * Keeps one sprite handle per pivot override and finds a handle by exact pivot equality, ignoring
 * the flip flags. ReleaseAll releases every stored handle and empties the list.
 */
using System.Collections.Generic;
using System.Text;

namespace BelmeZa
{

internal class PivotOverrideSpriteStorage : ICacheSpriteHandleStorage
{

	private readonly List<SpriteRendererCacheSpriteHandle> m_SpriteVariations = new List<SpriteRendererCacheSpriteHandle>();

	public void Add( AbstractAtlasMakerCacheHandle<UnityEngine.Sprite> aHandle )
	{
		// Only SpriteRendererCacheSpriteHandle instances are accepted; any other handle type makes
		// this cast throw.
		m_SpriteVariations.Add( (SpriteRendererCacheSpriteHandle) aHandle );
	}

	public AbstractAtlasMakerCacheHandle<UnityEngine.Sprite> Find( bool aHorizontalFlip, bool aVerticalFlip, UnityEngine.Vector2 aPivotOverride )
	{
		var count = m_SpriteVariations.Count;
		for ( var i = 0; i < count; ++i )
		{
			var handle = m_SpriteVariations[ i ];
			// Vector2.Equals compares the components exactly, so pivots that differ only by
			// rounding count as separate variations.
			if ( handle.m_PivotOverride.Equals( aPivotOverride ) ) return handle;
		}
		return null;
	}

	public void ReleaseAll()
	{
		foreach ( SpriteRendererCacheSpriteHandle handle in m_SpriteVariations ) handle.Release();
		m_SpriteVariations.Clear();
	}

	public void DebugPrintInfos( StringBuilder aStringBuilder )
	{
		var count = m_SpriteVariations.Count;
		for ( var i = 0; i < count; ++i )
		{
			var handle = m_SpriteVariations[ i ];
			aStringBuilder.AppendFormat( "\t{0} - Usages: {1}\n", handle.m_PivotOverride, handle.m_LoadCount );
		}
	}

}

}
