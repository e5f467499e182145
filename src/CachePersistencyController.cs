/*
 * Keeps reference counts of persistent atlases, and of persistent sprites per atlas, so cache
 * handles can ask whether to keep an entry after its last user releases it. Each SetPersistent
 * call adds one count and each RemovePersistency call takes one away. An entry stays persistent
 * until its count is back to zero, so the calls must be paired. Overloads that take an IAtlasIgloo
 * first resolve its atlas name; if no name is found they do nothing, or return false.
 */
using System.Collections.Generic;
using BelmeZa.AtlasMaker.Bridge;
using BelmeZa.Logging;

namespace BelmeZa
{

/// <summary> Example implementation child class for ICachePersistencyController </summary>
public class CachePersistencyController : ICachePersistencyController
{

	/// <summary> Class to set and remove atlases from persistent caching by counting how many images use them </summary>
	private class PersistencyCounterMap<T>
	{
		/// <summary>
		/// An entry exists only while its count is above zero, so IsSet only needs to check whether
		/// the key is present.
		/// </summary>
		private readonly Dictionary<T, int> m_EntryMap = new Dictionary<T, int>();

		public void Set( T aEntry )
		{
			if ( !m_EntryMap.ContainsKey( aEntry ) ) m_EntryMap.Add( aEntry, 1 );
			else m_EntryMap[ aEntry ]++;
		}

		public void Remove( T aEntry )
		{
			// Removing an entry that was never set is ignored, so a count never goes below zero.
			// For example, two Set calls followed by one Remove leave the count at 1, and the
			// entry is still set.
			if ( m_EntryMap.ContainsKey( aEntry ) )
			{
				int count = --m_EntryMap[ aEntry ];
				if ( count == 0 ) m_EntryMap.Remove( aEntry );
			}
		}

		public bool IsSet( T aEntry ) { return m_EntryMap.ContainsKey( aEntry ); }
	}

	private readonly PersistencyCounterMap<string> m_PersistentAtlases = new PersistencyCounterMap<string>();
	/// <summary>
	/// Maps an atlas name to a counter of its sprite names. Sprite persistency is checked
	/// separately from atlas persistency.
	/// </summary>
	private readonly Dictionary<string, PersistencyCounterMap<string>> m_PersistentSprites = new Dictionary<string, PersistencyCounterMap<string>>();

	public void SetPersistent( IAtlasIgloo aAtlas ) { string name = GetCurrentAtlasName( aAtlas ); if ( !string.IsNullOrEmpty( name ) ) SetPersistent( name ); }
	public void SetPersistent( string aAtlasName ) { m_PersistentAtlases.Set( aAtlasName ); }

	public void SetPersistent( IAtlasIgloo aAtlas, string aSpriteName ) { string name = GetCurrentAtlasName( aAtlas ); if ( !string.IsNullOrEmpty( name ) ) SetPersistent( name, aSpriteName ); }

	public void SetPersistent( string aAtlasName, string aSpriteName )
	{
		PersistencyCounterMap<string> entry;
		if ( !m_PersistentSprites.TryGetValue( aAtlasName, out entry ) )
		{
			entry = new PersistencyCounterMap<string>();
			// The per-atlas counter is created on first use and is kept even after all of its
			// sprites have been removed.
			m_PersistentSprites.Add( aAtlasName, entry );
		}
		entry.Set( aSpriteName );
	}

	public void SetPersistent( IAtlasIgloo aAtlas, IList<string> aSpriteNames ) { string name = GetCurrentAtlasName( aAtlas ); if ( !string.IsNullOrEmpty( name ) ) SetPersistent( name, aSpriteNames ); }

	public void SetPersistent( string aAtlasName, IList<string> aSpriteNames )
	{
		// A null or empty list is ignored. Each name in the list counts separately, so a duplicate
		// name adds more than one count.
		if ( aSpriteNames == null || aSpriteNames.Count == 0 ) return;

		for ( var i = 0; i < aSpriteNames.Count; i++ ) SetPersistent( aAtlasName, aSpriteNames[i] );
	}

	public void RemovePersistency( IAtlasIgloo aAtlas ) { string name = GetCurrentAtlasName( aAtlas ); if ( !string.IsNullOrEmpty( name ) ) RemovePersistency( name ); }
	public void RemovePersistency( string aAtlasName ) { m_PersistentAtlases.Remove( aAtlasName ); }

	public void RemovePersistency( IAtlasIgloo aAtlas, string aSpriteName ) { string name = GetCurrentAtlasName( aAtlas ); if ( !string.IsNullOrEmpty( name ) ) RemovePersistency( name, aSpriteName ); }

	public void RemovePersistency( string aAtlasName, string aSpriteName )
	{
		PersistencyCounterMap<string> persistencyCounterMap;
		// An atlas with no sprite entries has nothing to remove.
		if ( !m_PersistentSprites.TryGetValue( aAtlasName, out persistencyCounterMap ) ) return;
		persistencyCounterMap.Remove( aSpriteName );
	}

	public void RemovePersistency( IAtlasIgloo aAtlas, IList<string> aSpriteNames ) { string name = GetCurrentAtlasName( aAtlas ); if ( !string.IsNullOrEmpty( name ) ) RemovePersistency( name, aSpriteNames ); }

	public void RemovePersistency( string aAtlasName, IList<string> aSpriteNames )
	{
		if ( aSpriteNames == null || aSpriteNames.Count == 0 ) return;

		for ( var i = 0; i < aSpriteNames.Count; i++ ) RemovePersistency( aAtlasName, aSpriteNames[i] );
	}

	public bool IsPersistent( IAtlasIgloo aAtlas ) { string name = GetCurrentAtlasName( aAtlas ); return !string.IsNullOrEmpty( name ) && IsPersistent( name ); }
	public bool IsPersistent( string aAtlasName ) { return m_PersistentAtlases.IsSet( aAtlasName ); }

	public bool IsPersistent( IAtlasIgloo aAtlas, string aSpriteName ) { string name = GetCurrentAtlasName( aAtlas ); return !string.IsNullOrEmpty( name ) && IsPersistent( name, aSpriteName ); }

	public bool IsPersistent( string aAtlasName, string aSpriteName )
	{
		PersistencyCounterMap<string> persistencyCounterMap;
		return m_PersistentSprites.TryGetValue( aAtlasName, out persistencyCounterMap ) && persistencyCounterMap.IsSet( aSpriteName );
	}

	private static string GetCurrentAtlasName( IAtlasIgloo aAtlas )
	{
		if ( aAtlas == null ) return null;

		// The name is read from the atlas data at ResolutionManager.BestResolutionIndex, using the
		// value of that index at the time of each call.
		var atlasData = RuntimeBridge.Self.External.GetAtlasData(aAtlas, ResolutionManager.BestResolutionIndex);

		return  atlasData == null ? null : atlasData.name;
	}

}

}
