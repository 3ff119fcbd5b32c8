/*
 * Gives typed reads from loosely typed lists and dictionaries. Each getter fetches the raw object
 * by index or by key, and passes it to the matching Tools conversion. The raw object is null when
 * the index is past the end or the key is absent. The string-array getters convert to an ArrayList
 * first and then to a string array. Shuffle reorders a generic list in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Random = System.Random;


namespace Ixvirex
{
	public static class DataExtension
	{
		/// <summary>
		/// An index at or past Count gives null instead of an out-of-range exception, and that null
		/// is handed to the Tools converter.
		/// </summary>
		private static object GetObject(IList _container, int _pk)
		{
			if(_pk >= _container.Count)
			{
				return null;
			}

			return _container[_pk];
		}

		public static bool GetBool(this IList _container, int _pk)
		{
			return Tools.ToBoolean(GetObject(_container, _pk));
		}

		public static string GetString(this IList _container, int _pk)
		{
			return Tools.ToString(GetObject(_container, _pk));
		}

		/// <summary>
		/// The default-taking overloads pass the default to the Tools converter together with the
		/// raw object.
		/// </summary>
		public static string GetString(this IList _container, int _pk, string _default)
		{
			return Tools.ToStringDefault(GetObject(_container, _pk), _default);
		}

		public static int GetInt(this IList _container, int _pk)
		{
			return Tools.ToInt32(GetObject(_container, _pk));
		}

		public static int GetInt(this IList _container, int _pk, int _default)
		{
			return Tools.ToInt32Default(GetObject(_container, _pk), _default);
		}

		public static float GetSingle(this IList _container, int _pk)
		{
			return Tools.ToSingle(GetObject(_container, _pk));
		}

		public static string[] GetStringArray(this IList _container, int _pk)
		{
			ArrayList _arrayList = Tools.ToArrayList(GetObject(_container, _pk));
			return Tools.ToStringArray(_arrayList);
		}

		public static Hashtable GetHashtable(this IList _container, int _pk)
		{
			return Tools.ToHashtable(GetObject(_container, _pk));
		}

		public static ArrayList GetArrayList(this IList _container, int _pk)
		{
			return Tools.ToArrayList(GetObject(_container, _pk));
		}

		/// <summary>
		/// A missing key gives null, the same as a past-the-end index in the list overloads.
		/// </summary>
		private static object GetObject(IDictionary _container, string _pk)
		{
			if(_container.Contains(_pk))
			{
				return _container[_pk];
			}

			return null;
		}

		public static bool GetBool(this IDictionary _container, string _pk)
		{
			return Tools.ToBoolean(GetObject(_container, _pk));
		}

		public static string GetString(this IDictionary _container, string _pk)
		{
			return Tools.ToString(GetObject(_container, _pk));
		}

		public static int GetInt(this IDictionary _container, string _pk)
		{
			return Tools.ToInt32(GetObject(_container, _pk));
		}

		public static float GetSingle(this IDictionary _container, string _pk)
		{
			return Tools.ToSingle(GetObject(_container, _pk));
		}

		public static string[] GetStringArray(this IDictionary _container, string _pk)
		{
			ArrayList _arrayList = Tools.ToArrayList(GetObject(_container, _pk));
			return Tools.ToStringArray(_arrayList);
		}

		public static Hashtable GetHashtable(this IDictionary _container, string _pk)
		{
			return Tools.ToHashtable(GetObject(_container, _pk));
		}

		public static ArrayList GetArrayList(this IDictionary _container, string _pk)
		{
			return Tools.ToArrayList(GetObject(_container, _pk));
		}

		/// <summary>
		/// Fisher–Yates shuffle working from the end. For 3 items, slot 2 swaps with a random slot
		/// from 0 to 2, then slot 1 swaps with slot 0 or 1. Lists of zero or one item are left
		/// unchanged. A new Random is created on every call.
		/// </summary>
		public static void Shuffle<T>(this List<T> _list)
		{
			int n = _list.Count;
			Random rng = new Random();
			while (n > 1) {
				n--;
				int k = rng.Next(n + 1);
				T value = _list[k];
				_list[k] = _list[n];
				_list[n] = value;
			}
		}
	}
}
