using System;
using System.Collections.Generic;

namespace NORSANEX.Manifests.Extensions
{
	public static class DictionaryExtensions
	{
		/// <summary>
		/// Gets the value under the key name specified by the <c>keyName</c> argument
		/// </summary>
		/// <param name="baseDictionary">
		/// A <c>Dictionary&lt;string, object&gt;</c>
		/// </param>
		/// <param name="keyName">
		/// The name of the key
		/// </param>
		/// <returns>
		/// The value under the specified key name in the base dictionary, or <c>null</c> if there is no such key.
		/// </returns>
		public static Object? Get(this Dictionary<string, Object> baseDictionary, string keyName)
		{
			// A stored null value and a missing key both come back as null.
			return baseDictionary.TryGetValue(keyName, out var value)
				? value
				: null;
		}
		/// <summary>
		/// Sets an object under the key name specified by the <c>keyName</c> argument
		/// <para>Unlike <see cref = "Dictionary{TKey,TValue}"/>, the extension method will NOT throw an exception if an item already exists for the given key.
		/// Instead, the existing value will be simply be overwritten.
		/// </para>
		/// Furthermore, if <c>value</c> is <c>null</c>, nothing happens.
		/// </summary>
		/// <param name="baseDictionary">
		/// A <c>Dictionary&lt;string, object&gt;</c>
		/// </param>
		/// <param name="keyName">
		/// The name of the key
		/// </param>
		/// <param name="value">
		/// The object to store
		/// </param>
		public static void Set(this Dictionary<string, Object> baseDictionary, string keyName, Object value)
		{
			// A null value leaves any existing entry in place rather than removing it or storing
			// null.
			if(value != null)
			{
				// The indexer adds the key or replaces its value, so a repeated key never throws.
				baseDictionary[keyName] = value;
			}
		}
	}
}
