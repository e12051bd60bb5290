/*
 * Defines composite keys of two and three typed parts, plus a non-generic base. The base's static
 * Create overloads infer the type arguments and return the matching two-, three- or four-part key.
 * Each derived key hashes by XORing its part hashes. Its equality test first calls the base check,
 * which accepts any non-null key, then compares the parts in position through
 * DataContractBase.Equals.
 */
using System;

using Weldefen.CoolendarCommonApi.DataContracts;


namespace Weldefen.Coolendar2Api.Client.Caches
{
	internal abstract class CacheKey : IEquatable<CacheKey>
	{
		public CacheKey()
		{
		}



		public static CacheKey<TKey, TKey2> Create<TKey, TKey2>(TKey key, TKey2 key2)
		{
			return new CacheKey<TKey, TKey2>(key, key2);
		}



		public static CacheKey<TKey, TKey2, TKey3> Create<TKey, TKey2, TKey3>(TKey key, TKey2 key2, TKey3 key3)
		{
			return new CacheKey<TKey, TKey2, TKey3>(key, key2, key3);
		}



		public static CacheKey<TKey, TKey2, TKey3, TKey4> Create<TKey, TKey2, TKey3, TKey4>(TKey key, TKey2 key2, TKey3 key3, TKey4 key4)
		{
			return new CacheKey<TKey, TKey2, TKey3, TKey4>(key, key2, key3, key4);
		}



		/// <summary>
		/// The base carries no parts, so its hash is constant; derived keys override it with the
		/// XOR of their parts.
		/// </summary>
		public override int GetHashCode()
		{
			return 0;
		}



		public override bool Equals(object obj)
		{
			return Equals(obj as CacheKey);
		}



		/// <summary>
		/// The base holds no state, so any non-null key matches here; derived Equals call this
		/// first and then add their part comparisons.
		/// </summary>
		public bool Equals(CacheKey other)
		{
			if (other == null)
			{
				return false;
			}
			

			return true;
		}
	}



	internal class CacheKey<TKey, TKey2> : CacheKey, IEquatable<CacheKey<TKey, TKey2>>
	{
		public CacheKey(TKey key, TKey2 key2)
		{
			Key = key;
			Key2 = key2;
		}



		public TKey Key
		{
			get;
			private set;
		}



		public TKey2 Key2
		{
			get;
			private set;
		}



		public override int GetHashCode()
		{
			return Key.GetHashCode() ^ Key2.GetHashCode();
		}



		public override bool Equals(object obj)
		{
			// The as cast gives null for any other key type, including a key with equal parts but
			// different type arguments, and null compares unequal.
			return Equals(obj as CacheKey<TKey, TKey2>);
		}



		public bool Equals(CacheKey<TKey, TKey2> other)
		{
			if (other == null)
			{
				return false;
			}
			

			return 
				base.Equals(other) &&
				DataContractBase.Equals(Key, other.Key) &&
				DataContractBase.Equals(Key2, other.Key2);
		}
	}

	internal class CacheKey<TKey, TKey2, TKey3> : CacheKey, IEquatable<CacheKey<TKey, TKey2, TKey3>>
	{
		public CacheKey(TKey key, TKey2 key2, TKey3 key3)
		{
			Key = key;
			Key2 = key2;
			Key3 = key3;
		}



		public TKey Key
		{
			get;
			private set;
		}



		public TKey2 Key2
		{
			get;
			private set;
		}



		public TKey3 Key3
		{
			get;
			private set;
		}



		public override int GetHashCode()
		{
			// Three-part hash, XOR of the parts in the same way as the two-part key.
			return Key.GetHashCode() ^ Key2.GetHashCode() ^ Key3.GetHashCode();
		}



		public override bool Equals(object obj)
		{
			return Equals(obj as CacheKey<TKey, TKey2, TKey3>);
		}



		public bool Equals(CacheKey<TKey, TKey2, TKey3> other)
		{
			if (other == null)
			{
				return false;
			}
			

			return 
				base.Equals(other) &&
				DataContractBase.Equals(Key, other.Key) &&
				DataContractBase.Equals(Key2, other.Key2) &&
				DataContractBase.Equals(Key3, other.Key3);
		}
	}
}
