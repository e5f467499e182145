/*
 * A scene singleton that, on Init, registers itself and a new CachePersistencyController with
 * AtlasMakerCache, then runs cache coroutines and forwards clear requests; caching counts as
 * enabled only while it exists in play mode.
 */
using UnityEngine;
using System.Collections;

namespace BelmeZa
{

[ AllalorManager ]
public class AtlasMakerCacheManager : MonoSingleton<AtlasMakerCacheManager>, IAtlasMakerCacheManager
{

	public static bool IsCachingEnabled
	{
		get { return IsInstantiated && Application.isPlaying; }
	}

	public static ICachePersistencyController CachePersistency
	{
		get { return AtlasMakerCache.CachePersistency; }
	}

	protected override void Init()
	{
		AtlasMakerCache.SetCacheManager( this );
		AtlasMakerCache.SetCachePersistencyController( new CachePersistencyController() );
	}

	public void Coroutine( IEnumerator aEnumerator )
	{
		StartCoroutine( aEnumerator );
	}

	public void ClearCache()
	{
		AtlasMakerCache.ClearCache();
	}

}

}
