/*
 * Holds a single sprite handle: Find returns it whatever flip or pivot is asked for, Add replaces
 * it, and ReleaseAll releases it once and clears it. A handle of any other type is stored as null.
 */
using System.Text;

namespace BelmeZa
{

internal class NoBorderSpriteStorage : ICacheSpriteHandleStorage
{

	private AtlasMakerCacheSpriteHandle m_Handle;

	public void Add( AbstractAtlasMakerCacheHandle<UnityEngine.Sprite> aHandle )
	{
		m_Handle = aHandle as AtlasMakerCacheSpriteHandle;
	}

	public AbstractAtlasMakerCacheHandle<UnityEngine.Sprite> Find( bool aHorizontalFlip, bool aVerticalFlip, UnityEngine.Vector2 aPivotOverride )
	{
		return m_Handle;
	}

	public void ReleaseAll()
	{
		if ( m_Handle.IsNotNullExt() )
		{
			m_Handle.Release();
			m_Handle = null;
		}
	}

	public void DebugPrintInfos( StringBuilder aStringBuilder )
	{
		aStringBuilder.AppendFormat( "\t{0} {1} - Usages: {2} (CachedObject: {3})\n", m_Handle.m_HorizontalFlip, m_Handle.m_VerticalFlip, m_Handle.m_LoadCount, m_Handle.CachedObject );
	}

}

}
