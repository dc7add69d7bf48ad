using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alsanor.HiddenGame.Constants;

/// <summary>
/// Helpers on lists and arrays. Random picks use Unity's random generator.
/// </summary>
public static class ListExtensions
{
	/// <summary>
	/// A new list of clones of the elements.
	/// </summary>
	public static List<T> Clone<T>(this List<T> list) where T : ICloneable
	{
		return list.Select(item => (T)item.Clone()).ToList();
	}

	/// <summary>
	/// Shuffles in place.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}

	/// <summary>
	/// A random element, taken out of the list when remove is set; the list must not be empty.
	/// </summary>
	public static T RandomElement<T>(this IList<T> list, bool remove = false)
	{
		int index = UnityEngine.Random.Range(0, list.Count);
		T element = list[index];
		if (remove)
		{
			list.RemoveAt(index);
		}
		return element;
	}

	public static T RemoveAndGetAt<T>(this IList<T> list, int index)
	{
		T element = list[index];
		list.RemoveAt(index);
		return element;
	}

	/// <summary>
	/// Adds the item unless the collection holds it already; returns whether it was added.
	/// </summary>
	public static bool AddIfNotAlreadyPresent<T>(this ICollection<T> collection, T item, bool traceIfPresent = true)
	{
		if (collection.Contains(item))
		{
			if (traceIfPresent)
			{
				AlsanorDebug.Trace("already present", item);
			}
			return false;
		}
		collection.Add(item);
		return true;
	}

	/// <summary>
	/// The element at the index, or the last one for an index past the end.
	/// </summary>
	public static T ElementAtOrLastElement<T>(this IList<T> list, int index)
	{
		return list[Math.Min(index, list.Count - 1)];
	}

	/// <summary>
	/// True when no slot of the array holds an element.
	/// </summary>
	public static bool IsEmpty<T>(this T[] array) where T : class
	{
		return array == null || array.All(element => element == null);
	}
}

public static class EnumerableExtensions
{
	public static IEnumerable<T> Yield<T>(this T item)
	{
		yield return item;
	}

	/// <summary>
	/// True for null or for a collection without elements; takes any collection, also queues,
	/// arrays and key collections.
	/// </summary>
	public static bool IsNullOrEmptyCollection(this IEnumerable collection)
	{
		if (collection == null)
		{
			return true;
		}
		var countable = collection as ICollection;
		if (countable != null)
		{
			return countable.Count == 0;
		}
		return !collection.GetEnumerator().MoveNext();
	}

	public static bool IsNullOrEmptyEnumerable<T>(this IEnumerable<T> enumerable)
	{
		return enumerable == null || !enumerable.Any();
	}

	public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
	{
		foreach (T item in enumerable.ToList())
		{
			action(item);
		}
	}

	/// <summary>
	/// A random element; the sequence must not be empty.
	/// </summary>
	public static T RandomElementAt<T>(this IEnumerable<T> enumerable)
	{
		return enumerable.ToList().RandomElement();
	}
}

public static class DictionaryExtensions
{
	public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
	{
		TValue value;
		return key != null && dictionary.TryGetValue(key, out value) ? value : defaultValue;
	}

	/// <summary>
	/// Removes the entries of the given keys; keys that are not there are skipped.
	/// </summary>
	public static void RemoveAll<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<TKey> keys)
	{
		foreach (TKey key in keys.ToList())
		{
			dictionary.Remove(key);
		}
	}
}

public static class StringExtensions
{
	/// <summary>
	/// Ordinal comparison ignoring case; two nulls are equal.
	/// </summary>
	public static bool EqualsIgnoreCase(this string text, string other)
	{
		return string.Equals(text, other, StringComparison.OrdinalIgnoreCase);
	}

	public static bool ContainsIgnoreCase(this string text, string part)
	{
		return text != null && part != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
	}

	/// <summary>
	/// Upper case by the rules of the given language, e.g. "i" becomes "İ" in Turkish.
	/// </summary>
	public static string ToLocalUpper(this string text, CultureInfo culture)
	{
		return text == null ? null : text.ToUpper(culture ?? CultureInfo.CurrentCulture);
	}

	public static bool IsBundledEpisode(this string episodeId)
	{
		return GameConstants.IsBundledEpisode(episodeId);
	}
}

public static class TimeSpanExtensions
{
	/// <summary>
	/// "hh:mm:ss", with the days in front when there are any, e.g. "2:03:04:05".
	/// </summary>
	public static string ToSimpleString(this TimeSpan timeSpan)
	{
		if (timeSpan < TimeSpan.Zero)
		{
			timeSpan = TimeSpan.Zero;
		}
		return timeSpan.Days > 0
			? string.Format("{0}:{1:00}:{2:00}:{3:00}", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds)
			: string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
	}
}
