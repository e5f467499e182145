using UnityEngine;
using System.Collections;

namespace BelmeZa
{

/// <summary>
/// Cache handle for one sprite of a sprite renderer, keyed by its pivot; it loads and unloads as its base does.
/// </summary>
internal class SpriteRendererCacheSpriteHandle : AtlasMakerCacheSpriteHandle
{

	internal readonly Vector2 m_PivotOverride;

	public SpriteRendererCacheSpriteHandle( SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, Vector2 aPivotOverride )
		: base( aSpriteData, aTexture, aPixelPerUnit )
	{
		m_PivotOverride = aPivotOverride;
	}

	public override IEnumerator Load()
	{
		SetState( AtlasMakerCacheState.Loading );
		yield return null;
		SetSprite( ImageIglooUtils.CreateSprite( m_SpriteData, Texture, m_PixelPerUnit, m_PivotOverride ) );
		SafeInvokeLoadComplete();
	}

}

}
