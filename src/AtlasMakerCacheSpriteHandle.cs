/*
 * Wraps one sprite cut from an atlas texture as a reference-counted cache entry. Load sets
 * Loading, builds the sprite with ImageIglooUtils.CreateSprite and raises completion. Release and
 * SetSprite both ask ShouldUnload, which also keeps the sprite when the persistency controller
 * marks its atlas/sprite pair as persistent. Unloading destroys the sprite only if it was Loaded,
 * then resets the count and the state to Null.
 */
using UnityEngine;
using System.Collections;

namespace BelmeZa
{

internal class AtlasMakerCacheSpriteHandle : AbstractAtlasMakerCacheHandle<Sprite>
{

	protected readonly SpriteData m_SpriteData;
	internal readonly float m_PixelPerUnit;

	internal readonly bool m_HorizontalFlip;
	internal readonly bool m_VerticalFlip;

	public AtlasMakerCacheSpriteHandle( SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, bool aHorizontalFlip = false, bool aVerticalFlip = false )
	{
		m_SpriteData = aSpriteData;
		Texture = aTexture;

		m_PixelPerUnit = aPixelPerUnit;

		m_HorizontalFlip = aHorizontalFlip;
		m_VerticalFlip = aVerticalFlip;
	}

	public Texture2D Texture { get; set; }

	public override void Release()
	{
		base.Release();
		// The sprite is destroyed once no user holds it, unless the atlas/sprite pair is marked
		// persistent. A release during the load leaves that to SetSprite, so no second load starts.
		if ( ShouldUnload() && State != AtlasMakerCacheState.Loading ) UnloadSprite();
	}

	protected void SetSprite( Sprite aSprite )
	{
		CachedObject = aSprite;
		SetState( AtlasMakerCacheState.Loaded );
		if ( ShouldUnload() ) UnloadSprite();
	}

	private void UnloadSprite()
	{
		if ( State == AtlasMakerCacheState.Loaded )
		{
			CachedObject.Destroy();
			CachedObject = null;
		}
		m_LoadCount = 0;
		SetState( AtlasMakerCacheState.Null );
	}

	protected override bool ShouldUnload()
	{
		// If the controller, the texture or the sprite data is missing, persistency cannot be
		// checked, so the base rule alone decides.
		return base.ShouldUnload()
				&& ( CachePersistency == null || Texture == null || m_SpriteData == null
						|| !CachePersistency.IsPersistent( Texture.name, m_SpriteData.m_Name ) );
	}

	public override IEnumerator Load()
	{
		SetState( AtlasMakerCacheState.Loading );
		// Waiting one frame lets the Loading state be seen before the sprite is built.
		yield return null;
		SetSprite( ImageIglooUtils.CreateSprite( m_SpriteData, Texture, m_PixelPerUnit, m_HorizontalFlip, m_VerticalFlip ) );
		SafeInvokeLoadComplete();
	}

}

}
