/*
 * Wraps a Dictionary so that every member takes the same private lock before touching it, which
 * makes each single call atomic with respect to the others. A sequence of calls, such as
 * ContainsKey followed by Add, is not atomic as a whole; GetOrCreate and GetKeysArray do their
 * compound work under one lock. The indexer getter, Add and Remove keep Dictionary's behaviour: a
 * missing key throws on get, a duplicate key throws on Add, and Remove on a missing key does
 * nothing.
 */
using System;
using System.Collections.Generic;

namespace Alsanor.Threadsafe {

	/// <summary>
	/// Wrapper for a dictionary. This class is threadsafe and this by prevening any
	/// access to it by any other thread.
	/// </summary>
	public class ConcurrentDictionary<K,V>
		where V: new() {
		
		private readonly object syncLock = new object();
		private Dictionary<K, V> dict;
		
		public ConcurrentDictionary()
		{	
			this.dict = new Dictionary<K, V>();
		}
		
		public V this[K key] {
			get {
				lock ( this.syncLock ) {
					return this.dict[key];
				}
			}
			set {
				lock ( this.syncLock ) {
					this.dict[key] = value;
				}
			}
		}

		public int Count
		{
			get {
				lock ( this.syncLock ) {
					return this.dict.Count;
				}
			}
		}		
		
		public bool ContainsKey(K item)
		{
			lock ( this.syncLock ) {
				return this.dict.ContainsKey( item );
			}
		}
		
		public void Add(K key, V val)
		{
			lock ( this.syncLock ) {
				this.dict.Add( key, val );
			}
		}
		
		public void Remove(K key)
		{
			lock ( this.syncLock ) {
				this.dict.Remove( key );
			}
		}
		
		public void Clear()
		{
			lock ( this.syncLock ) {
				this.dict.Clear();
			}
		}
		
		
		public V GetOrCreate( K key)
		{
			lock ( this.syncLock ) {
				if( this.dict.ContainsKey( key ) == false )
				{
					// For value types default(V) is non-null and is stored as is; for reference
					// types it is null, so a new instance comes from the parameterless constructor
					// required by new(). For example, V=int stores 0, and V=List<string> stores an
					// empty list.
					this.dict[key] = (default(V) != null) ? default(V) : Activator.CreateInstance<V>();
				}
				return this.dict[key];
			}				
		}


		public K[] GetKeysArray()
		{
			lock ( this.syncLock ) {
				// The keys are copied while the lock is held, so the caller iterates a snapshot
				// that later changes to the dictionary do not affect.
				K[] result =  new K[ this.dict.Keys.Count ];
				this.dict.Keys.CopyTo( result, 0 );
				return result;
			}
		}


	}
}
