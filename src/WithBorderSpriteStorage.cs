/*
 * Holds the cached handles of one bordered sprite in a plain list. Add appends, Find returns the
 * first handle whose two flip flags match, ReleaseAll releases each handle and empties the list,
 * and DebugPrintInfos writes one line per handle.
 */
using System.Collections.Generic;
using System.Text;

namespace BelmeZa
{

/// <summary>
/// Keeps one handle per flip pair, since flipping a bordered sprite swaps its borders; pivots are not used.
/// </summary>
internal class WithBorderSpriteStorage : ICacheSpriteHandleStorage
{

	private readonly List<AtlasMakerCacheSpriteHandle> m_SpriteVariations = new List<AtlasMakerCacheSpriteHandle>();

	public void Add( AbstractAtlasMakerCacheHandle<UnityEngine.Sprite> aHandle )
	{
		// The cast throws for a handle of any other type, so only sprite handles may be added.
		m_SpriteVariations.Add( (AtlasMakerCacheSpriteHandle) aHandle );
	}

	public AbstractAtlasMakerCacheHandle<UnityEngine.Sprite> Find( bool aHorizontalFlip, bool aVerticalFlip, UnityEngine.Vector2 aPivotOverride )
	{
		// The pivot is not compared, and List.Find gives null when no handle has both flips.
		return m_SpriteVariations.Find( aHandle => aHandle.m_HorizontalFlip == aHorizontalFlip && aHandle.m_VerticalFlip == aVerticalFlip );
	}

	public void ReleaseAll()
	{
		foreach ( AtlasMakerCacheSpriteHandle handle in m_SpriteVariations ) handle.Release();
		m_SpriteVariations.Clear();
	}

	public void DebugPrintInfos( StringBuilder aStringBuilder )
	{
		foreach ( AtlasMakerCacheSpriteHandle handle in m_SpriteVariations )
		{
			aStringBuilder.AppendFormat( "\t{0} {1} - Usages: {2} (CachedObject: {3})\n", handle.m_HorizontalFlip, handle.m_VerticalFlip, handle.m_LoadCount, handle.CachedObject );
		}
	}

}

}
