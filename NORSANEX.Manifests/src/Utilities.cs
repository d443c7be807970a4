/*
 * Offers path and URI helpers that end directories with the platform separator. It loads
 * property-list files into plain dictionaries and compares sequences where null counts as a value.
 * It also orders dotted version strings segment by segment.
 */
using Claunia.PropertyList;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORSANEX.Manifests
{
    public static class Utilities
    {
        public static string FastenDirectoryPath(string path) => path is not string _path ? null : _path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? path : $"{_path}{System.IO.Path.DirectorySeparatorChar}";
		/// <summary>
		/// The check uses LocalPath, and when the separator is missing the new Uri is built from
		/// LocalPath and not from the original string.
		/// </summary>
		public static Uri FastenDirectoryUri(Uri uri) => uri is not Uri _uri ? null : _uri.LocalPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? _uri : new Uri($"{_uri.LocalPath}{System.IO.Path.DirectorySeparatorChar}");

		/// <summary>
		/// Files whose root is not a dictionary are skipped without error, and the rest keep the
		/// order of the input list.
		/// </summary>
		internal static List<Dictionary<string, object>> LoadManifests(List<Uri> uris) {
			var dictionaries = new List<Dictionary<string, object>>();
			foreach (Uri uri in uris) {
				if (PropertyListParser.Parse(uri.LocalPath) is NSDictionary manifest) {
					dictionaries.Add(manifest.ToDictionary());
				}
			}
			return dictionaries;
		}

		/// <summary>
		/// Two null sequences count as equal, one null counts as unequal, and otherwise elements
		/// are compared in order with default equality.
		/// </summary>
		public static bool SequencesEqualOrBothNull<TSource>(IEnumerable<TSource> first, IEnumerable<TSource> second) {
			if (first == null) {
				return second == null;
			} else if (second == null) {
				return false;
			}
			return first.SequenceEqual(second);
		}

		public enum ComparisonResult { OrderedAscending = -1, OrderedSame = 0, OrderedDescending = 1 }
		public static ComparisonResult CompareVersionStrings(string firstString, string secondString) {
			var firstVersionInts = firstString.Split('.').Select(segment => int.TryParse(segment, out int segmentInt) ? segmentInt : 0).ToList();
			var secondVersionInts = secondString.Split('.').Select(segment => int.TryParse(segment, out int segmentInt) ? segmentInt : 0).ToList();
			if (firstVersionInts.Count > secondVersionInts.Count) {
				secondVersionInts.AddRange(Enumerable.Repeat(0, firstVersionInts.Count - secondVersionInts.Count).ToList());
			}
			if (firstVersionInts.Count < secondVersionInts.Count) {
				firstVersionInts.AddRange(Enumerable.Repeat(0, secondVersionInts.Count - firstVersionInts.Count).ToList());
			}
			for (int i = 0; i < firstVersionInts.Count; i++) {
				if (firstVersionInts[i] != secondVersionInts[i]) {
					return firstVersionInts[i] < secondVersionInts[i] ? ComparisonResult.OrderedAscending : ComparisonResult.OrderedDescending;
				}
			}
			return ComparisonResult.OrderedSame;
		}
	}
}
