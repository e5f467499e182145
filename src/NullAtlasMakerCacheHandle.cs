/*
 * A do-nothing cache handle: it holds no object, reports the Null state, ignores release and count
 * calls, never raises LoadComplete, and its Load only waits one frame.
 */
using System;
using UnityEngine;
using System.Collections;

namespace BelmeZa
{

internal class NullAtlasMakerCacheHandle<T> : IAtlasMakerCacheHandle<T> where T : class
{

	public event Action LoadComplete;

	public void Release() { }

	public void IncreaseCount() { }

	public T CachedObject { get { return null; } }
	public bool IsLoaded { get { return false; } }
	public AtlasMakerCacheState State { get { return AtlasMakerCacheState.Null; } }

	public IEnumerator Load()
	{
		yield return null;
	}

}

}
