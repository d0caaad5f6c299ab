using System;
using System.Collections.Generic;
using System.Linq;

namespace NorraZo.Core.Extensions
{
	public static class StringExtensions
	{
		/// <summary>
		/// Type, message and stack trace of the exception and of each inner one.
		/// </summary>
		public static string ToExtendedString(this Exception ex)
		{
			var text = "";
			for (var e = ex; e != null; e = e.InnerException)
				text += $"{e.GetType().FullName}: {e.Message}\n{e.StackTrace}\n";
			return text;
		}

		public static bool StartsWithAny(this string text, params string[] values)
		{
			return values.Any(v => text.StartsWith(v));
		}

		public static bool EndsWithAny(this string text, params string[] values)
		{
			return values.Any(v => text.EndsWith(v));
		}

		public static bool ContainsAny(this string text, params string[] values)
		{
			return values.Any(v => text.Contains(v));
		}

		/// <summary>
		/// Key: the smallest index at which any of the values occurs, or -1; Value: the length of the value found there.
		/// </summary>
		public static KeyValuePair<int, int> IndexOfAnyIndCount(this string text, params string[] values)
		{
			var found = new KeyValuePair<int, int>(-1, 0);
			foreach (var v in values)
			{
				var i = text.IndexOf(v, StringComparison.Ordinal);
				if (i >= 0 && (found.Key < 0 || i < found.Key))
					found = new KeyValuePair<int, int>(i, v.Length);
			}
			return found;
		}

		public static void Foreach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (var item in items)
				action(item);
		}
	}
}
