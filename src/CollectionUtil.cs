using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoProtoFramework
{
	public static class CollectionUtil
	{
		/// <summary>
		/// Add an item to a dictionary of collections, if the collection doesn't exist it will be created first
		/// </summary>
		/// <returns>True if the item was added, false if it already existed and thus wasn't added</returns>
		public static bool TryAddToDictionaryCollection<K, C, V>(Dictionary<K, C> dict, K key, V value)
		where C : ICollection<V>, new()
		{
			if (!dict.TryGetValue(key, out C list))
			{
				list = new C();
				dict.Add(key, list);
			}

			if (!list.Contains(value))
			{
				list.Add(value);
				return true; //added ok
			}
			return false; //already existed
		}
	}
}
