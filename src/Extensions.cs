using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MonoProtoFramework
{
	/// <summary>
	/// Holds one process-wide Random used whenever a caller passes none; all callers without their
	/// own rng share it.
	/// </summary>
	public static class Extensions
	{
		public static System.Random ListRNG = new System.Random();

		/// <summary>
		///  Fisher-Yates shuffle
		/// </summary>
		public static void Shuffle<T>(this List<T> list, Random rng=null)
		{
			if (rng == null)
				rng = ListRNG;
			int n = list.Count;
			while (n > 1)
			{
				n--;
				// k is drawn from 0..n inclusive, so an element may swap with itself; drawing from
				// 0..n-1 would bias the shuffle.
				int k = rng.Next(n + 1);
				T value = list[k];
				list[k] = list[n];
				list[n] = value;
			}
		}

		public static T GetRandomItem<T>(this List<T> list, Random rng = null)
		{
			if (rng == null)
				rng = ListRNG;
			// Throws on an empty list, since Next(0, 0) returns 0 and index 0 is out of range.
			return list[rng.Next(0, list.Count)];
		}

		public static T ToEnum<T>(this String str)
		{
			return (T) System.Enum.Parse(typeof(T), str);
		}

		/// <summary>
		/// Converts an object to a type of nullable type
		/// </summary>
		/// <param name="throwException">if true rethrows exceptions</param>
		public static T ConvertTo<T>(this object value, bool throwException = false)
		{
			// Get value of this type
			if (value is T)
				return (T) value;

			try
			{
				// Get the Type's underlying type (in case of nullable)
				Type underlyingType = Nullable.GetUnderlyingType(typeof(T));
				// Convert.ChangeType cannot target Nullable<T>, so nullable targets go through the
				// TypeDescriptor converter instead.
				if (underlyingType != null)
				{
					// nullable type, create the converter
					var converter = TypeDescriptor.GetConverter(typeof(T));

					// Convert to the value
					return (T) converter.ConvertFrom(value);
				}
				else
					return (T) Convert.ChangeType(value, typeof(T));
			}
			catch(Exception)
			{               
				// By default any conversion failure yields default(T), e.g. 0 for int or null for
				// int?.
				if (throwException)
					throw;
				else
					return default(T);			  
			}
		}

		/// <summary>
		/// Returns the index of the specified element in the array
		/// </summary>
		public static bool TryGetIndexOf<T>(this T[] array, T value, out int index)
		{
			// index stays -1 when no match is found; only the first match is reported.
			index = -1;
			for (int i = 0; i < array.Length; i++)
			{
				if (EqualityComparer<T>.Default.Equals(array[i], value))
				{
					index = i;
					return true;
				}
			}

			return false;
		}
	}
}
