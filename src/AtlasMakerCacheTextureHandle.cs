/*
 * Loads an atlas in two asynchronous steps through the runtime bridge: first the AtlasData asset
 * the reference points to, then the texture that AtlasData references. The load ends in Loaded or
 * Error, and the completion callback is raised on every path. Release and SetTexture unload once
 * ShouldUnload allows it, unless the atlas name is persistent. Unloading frees the texture asset
 * if it was Loaded, disposes both references and resets to Null.
 */
using UnityEngine;
using System.Collections;
using BelmeZa.AtlasMaker.Bridge;
using BelmeZa.CommonInterface.RData;

namespace BelmeZa
{
internal class AtlasMakerCacheTextureHandle : AbstractAtlasMakerCacheHandle<Texture2D>, ITextureCacheHandle
{

	private readonly IRData m_RData;
	public AtlasData AtlasData { get; private set; }

	public AtlasMakerCacheTextureHandle( IRData aAtlasData )
	{
		m_RData = aAtlasData;
	}

	public override void Release()
	{
		base.Release();
		if ( ShouldUnload() ) UnloadTexture();
	}

	private void SetTexture( Texture2D aTexture )
	{
		CachedObject = aTexture;
		// A texture reference that yields no texture ends the load in Error, as missing atlas data
		// does.
		SetState( aTexture == null ? AtlasMakerCacheState.Error : AtlasMakerCacheState.Loaded );
		if ( ShouldUnload() ) UnloadTexture();
	}

	private void UnloadTexture()
	{
		if ( State == AtlasMakerCacheState.Loaded )
		{
			Resources.UnloadAsset( CachedObject );
		}
		if ( AtlasData != null ) AtlasData.m_Texture.Dispose();
		if ( !RData.IsNullOrEmpty( m_RData ) ) m_RData.Dispose();
		m_LoadCount = 0;
		SetState( AtlasMakerCacheState.Null );
	}

	protected override bool ShouldUnload()
	{
		// Persistency cannot be checked without a controller or loaded AtlasData, so only the base
		// rule applies then.
		return base.ShouldUnload() && ( CachePersistency == null || AtlasData == null
				|| !CachePersistency.IsPersistent( AtlasData.name ) );
	}

	public override IEnumerator Load()
	{
		if ( RData.IsNullOrEmpty( m_RData ) )
		{
			SetState( AtlasMakerCacheState.Error );
			SafeInvokeLoadComplete();
		}
		else
		{
			SetState( AtlasMakerCacheState.Loading );

			// Each yield waits for the bridge's load coroutine to finish before GetAsset fetches
			// the result.
			yield return RuntimeBridge.Self.External.LoadAsset( m_RData );

			AtlasData = RuntimeBridge.Self.External.GetAsset<AtlasData>( m_RData, false );
			if ( AtlasData == null )
			{
				SetState( AtlasMakerCacheState.Error );
				SafeInvokeLoadComplete();
			}
			else
			{
				yield return RuntimeBridge.Self.External.LoadAsset( AtlasData.m_Texture );

				SetTexture(RuntimeBridge.Self.External.GetAsset<Texture2D>(AtlasData.m_Texture, false));
				SafeInvokeLoadComplete();
			}
		}
	}

}

}
