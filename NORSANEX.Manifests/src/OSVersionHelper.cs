using System;
using System.Collections.Generic;
using System.Linq;

namespace NORSANEX.Manifests
{
	/// <summary>
	/// Helper methods for getting info about OS version history, so we can support a minimum version by listing all the other
	/// version numbers that are >= to the specified minimum version.
	/// </summary>
	public class OSVersionHelper
	{
		/// <summary>
		/// Set of known iOS versions, in sequence. This needs to be updated at some point for any new OS versions released.
		/// </summary>
		private static List<string> iOSVersions = new List<string>
		{
			"1.0.0", "1.0.1", "1.0.2",
			"1.1.0", "1.1.1", "1.1.2", "1.1.3", "1.1.4", "1.1.5",
			"2.0.0", "2.0.1", "2.0.2",
			"2.1.0", "2.1.1",
			"2.2.0", "2.2.1",
			"3.0.0", "3.0.1",
			"3.1.0", "3.1.1", "3.1.2", "3.1.3",
			"3.2.0", "3.2.1", "3.2.2",
			"4.0.0", "4.0.1", "4.0.2",
			"4.1.0",
			"4.2.1", "4.2.5", "4.2.6", "4.2.7", "4.2.8", "4.2.9", "4.2.10",
			"4.3.0", "4.3.1", "4.3.2", "4.3.3", "4.3.4", "4.3.5",
			"5.0.0", "5.0.1",
			"5.1.0", "5.1.1",
			"6.0.0", "6.0.1", "6.0.2",
			"6.1.0", "6.1.1", "6.1.2", "6.1.3", "6.1.4", "6.1.5", "6.1.6",
			"7.0.0", "7.0.1", "7.0.2", "7.0.3", "7.0.4", "7.0.5", "7.0.6",
			"7.1.0", "7.1.1", "7.1.2",
			"8.0.0", "8.0.1", "8.0.2",
			"8.1.0", "8.1.1", "8.1.2", "8.1.3",
			"8.2.0",
			"8.3.0",
			"8.4.0", "8.4.1",
			"9.0.0", "9.0.1", "9.0.2",
			"9.1.0",
			"9.2.0", "9.2.1",
			"9.3.0", "9.3.1", "9.3.2", "9.3.3", "9.3.4", "9.3.5", "9.3.6",
			"10.0.0", "10.0.2", "10.0.3",
			"10.1.0", "10.1.1",
			"10.2.0", "10.2.1",
			"10.3.0", "10.3.1", "10.3.2", "10.3.3", "10.3.4",
			"11.0.0", "11.0.1", "11.0.2", "11.0.3",
			"11.1.0", "11.1.1", "11.1.2",
			"11.2.0", "11.2.1", "11.2.2", "11.2.5", "11.2.6",
			"11.3.0", "11.3.1",
			"11.4.0", "11.4.1",
			"12.0.0", "12.0.1",
			"12.1.0", "12.1.1", "12.1.2", "12.1.3", "12.1.4",
			"12.2.0",
			"12.3.0", "12.3.1", "12.3.2",
			"12.4.0", "12.4.1", "12.4.2", "12.4.3", "12.4.4", "12.4.5", "12.4.6", "12.4.7", "12.4.8", "12.4.9",
			"12.5.0", "12.5.1", "12.5.2", "12.5.3", "12.5.4", "12.5.5", "12.5.6", "12.5.7", "12.5.8",
			"13.0.0",
			"13.1.0", "13.1.1", "13.1.2", "13.1.3",
			"13.2.0", "13.2.1", "13.2.2", "13.2.3",
			"13.3.0", "13.3.1",
			"13.4.0", "13.4.1",
			"13.5.0", "13.5.1",
			"13.6.0", "13.6.1",
			"13.7.0",
			"14.0.0", "14.0.1",
			"14.1.0",
			"14.2.0", "14.2.1",
			"14.3.0",
			"14.4.0", "14.4.1", "14.4.2",
			"14.5.0", "14.5.1",
			"14.6.0",
			"14.7.0", "14.7.1",
			"14.8.0",
			"15.0.0", "15.0.1", "15.0.2",
			"15.1.0", "15.1.1",
			"15.2.0", "15.2.1",
			"15.3.0", "15.3.1",
			"15.4.0", "15.4.1",
			"15.5.0",
			"15.6.0", "15.6.1",
			"15.7.0", "15.7.1", "15.7.2", "15.7.3", "15.7.4", "15.7.5", "15.7.6", "15.7.7", "15.7.8", "15.7.9",
			"16.0.0", "16.0.1", "16.0.2", "16.0.3",
			"16.1.0", "16.1.1", "16.1.2",
			"16.2.0",
			"16.3.0", "16.3.1",
			"16.4.0", "16.4.1",
			"16.5.0", "16.5.1",
			"16.6.0", "16.6.1",
			"17.0.1", "17.0.2", "17.0.3",
			"16.7.0", "16.7.1", "16.7.2", "16.7.3", "16.7.4", "16.7.5", "16.7.6", "16.7.7", "16.7.8", "16.7.9", "16.7.10", "16.7.11", "16.7.12", "16.7.13",
			"17.1.0", "17.1.1", "17.1.2",
			"15.8.0", "15.8.1", "15.8.2", "15.8.3", "15.8.4", "15.8.5", "15.8.6",
			"17.2.0", "17.2.1",
			"17.3.0", "17.3.1",
			"17.4.1",
			"17.5.0", "17.5.1",
			"17.6.0", "17.6.1",
			"18.0.0", "18.0.1",
			"17.7.0", "17.7.1", "17.7.2", "17.7.3", "17.7.4", "17.7.5", "17.7.6", "17.7.7", "17.7.8", "17.7.9",
			"18.1.0", "18.1.1",
			"18.2.0", "18.2.1",
			"18.3.0", "18.3.1", "18.3.2",
			"18.4.0", "18.4.1",
			"18.5.0",
			"18.6.0",
			"18.7.0", "18.7.2", "18.7.3", "18.7.4",
			"26.0.0", "26.0.1",
			"26.1.0",
			"26.2.0", "26.2.1",
		};

		/// <summary>
		/// Set of known macOS versions, in sequence. This needs to be updated at some point for any new OS versions released.
		/// </summary>
		private static List<string> macOSVersions = new List<string>
		{
			"10.0.0", "10.0.1", "10.0.2", "10.0.3", "10.0.4",
			"10.1.0", "10.1.1", "10.1.2", "10.1.3", "10.1.4", "10.1.5",
			"10.2.0", "10.2.1", "10.2.2", "10.2.3", "10.2.4", "10.2.5", "10.2.6", "10.2.7", "10.2.8",
			"10.3.0", "10.3.1", "10.3.2", "10.3.3", "10.3.4", "10.3.5", "10.3.6", "10.3.7", "10.3.8", "10.3.9",
			"10.4.0", "10.4.1", "10.4.2", "10.4.3", "10.4.4", "10.4.5", "10.4.6", "10.4.7", "10.4.8", "10.4.9", "10.4.10", "10.4.11",
			"10.5.0", "10.5.1", "10.5.2", "10.5.3", "10.5.4", "10.5.5", "10.5.6", "10.5.7", "10.5.8",
			"10.6.0", "10.6.1", "10.6.2", "10.6.3", "10.6.4", "10.6.5", "10.6.6", "10.6.7", "10.6.8",
			"10.7.0", "10.7.1", "10.7.2", "10.7.3", "10.7.4", "10.7.5",
			"10.8.0", "10.8.1", "10.8.2", "10.8.3", "10.8.4", "10.8.5",
			"10.9.0", "10.9.1", "10.9.2", "10.9.3", "10.9.4", "10.9.5",
			"10.10.0", "10.10.1", "10.10.2", "10.10.3", "10.10.4", "10.10.5",
			"10.11.0", "10.11.1", "10.11.2", "10.11.3", "10.11.4", "10.11.5", "10.11.6",
			"10.12.0", "10.12.1", "10.12.2", "10.12.3", "10.12.4", "10.12.5", "10.12.6",
			"10.13.0", "10.13.1", "10.13.2", "10.13.3", "10.13.4", "10.13.5", "10.13.6",
			"11.0.0", "11.0.1",
			"11.1.0",
			"11.2.0", "11.2.1", "11.2.2", "11.2.3",
			"11.3.0", "11.3.1",
			"11.4.0",
			"11.5.0", "11.5.1", "11.5.2",
			"11.6.0",
			"12.0.0",
			"12.1.0",
			"12.2.0", "12.2.1",
			"12.3.0", "12.3.1",
			"12.4.0",
			"12.5.0", "12.5.1",
			"12.6.0", "12.6.1",
			"13.0.0", "13.0.1",
			"13.1.0",
			"13.2.0", "13.2.1",
			"13.3.0", "13.3.1",
			"13.4.0", "13.4.1",
			"13.5.0", "13.5.1", "13.5.2",
			"14.0.0", // There's no reference to 14.0.1.
			"14.1.0", "14.1.1", "14.1.2",
			"14.2.0", "14.2.1",
			"14.3.0", "14.3.1",
			"14.4.0", "14.4.1",
			"14.5.0",
			"14.6.0", "14.6.1",
			"15.0.0", "15.0.1",
			"15.1.0", "15.1.1",
			"15.2.0", // There's no 15.2.1.
			"15.3.0", "15.3.1", "15.3.2",
			"15.4.0", "15.4.1",
			"15.5.0",
			"15.6.0",
			"26.0.0", "26.0.1",
			"26.1.0",
			"26.2.0",
		};

		/// <summary>
		/// Set of known tv OS versions, in sequence. This needs to be updated at some point for any new OS versions released.
		/// </summary>
		private static List<string> tvOSVersions = new List<string>
		{
			"9.0.0", "9.0.1",
			"9.1.0", "9.1.1",
			"9.2.0", "9.2.1", "9.2.2",
			"10.0.0", "10.0.1",
			"10.1.0", "10.1.1",
			"10.2.0", "10.2.1", "10.2.2",
			"11.0.0",
			"11.1.0",
			"11.2.0", "11.2.1", "11.2.5", "11.2.6",
			"11.3.0",
			"11.4.0", "11.4.1",
			"12.0.0", "12.0.1",
			"12.1.0", "12.1.1", "12.1.2",
			"12.2.0", "12.2.1",
			"12.3.0",
			"12.4.0", "12.4.1",
			"13.0.0",
			"13.2.0",
			"13.3.0", "13.3.1",
			"13.4.0", "13.4.5", "13.4.6", "13.4.8",
			"14.0.0", "14.0.1", "14.0.2", // and 14.0.3 was ommitted because it was never released to the public.
			"14.2.0",
			"14.3.0",
			"14.4.0",
			"14.5.0",
			"14.6.0",
			"14.7.0", // and 14.7.1 was omitted because it was never released to the public.
			"15.0.0",
			"15.1.0", "15.1.1",
			"15.2.0",
			"15.3.0",
			"15.4.0", "15.4.1",
			"15.5.0", "15.5.1",
			"15.6.0",
			"16.0.0", // 16.0.1 was skipped
			"16.1.0",
			"16.2.0",
			"16.3.0", "16.3.1", "16.3.2",
			"16.4.0", "16.4.1",
			"16.5.0",
			"16.6.0",
			"17.0.0",
			"17.1.0",
			"17.2.0",
			"17.3.0",
			"17.4.0",
			"17.5.0", "17.5.1",
			"17.6.0", "17.6.1",
			"18.0.0",
			"18.1.0",
			"18.2.0", "18.2.1",
			"18.3.0",
			"18.4.0", "18.4.1",
			"18.5.0",
			"18.6.0",
			"26.0.0", "26.0.1",
			"26.1.0",
			"26.2.0",
		};

		/// <summary>
		/// Set of known visionOS versions, in sequence. This needs to be updated at some point for any new OS versions released.
		/// </summary>
		private static List<string> visionOSVersions = new List<string>
		{
			"1.0.3",
			"1.1.1", "1.1.2",
			"1.2.0",
			"1.3.0",
			"2.0.0", "2.0.1",
			"2.1.0", "2.1.1",
			"2.2.0",
			"2.3.0", "2.3.1", "2.3.2",
			"2.4.0", "2.4.1",
			"2.5.0",
			"2.6.0",
			"26.0.0", "26.0.1",
			"26.1.0",
			"26.2.0",
		};

		/// <summary>
		/// Set of known watchOS versions, in sequence. This needs to be updated at some point for any new OS versions released.
		/// </summary>
		private static List<string> watchOSVersions = new List<string>
		{
			"7.0.0", "7.0.1", "7.0.2", "7.0.3", // and 7.0.4 was skipped
			"7.1.0",
			"7.2.0",
			"7.3.0", "7.3.1", "7.3.2", "7.3.3",
			"7.4.0", "7.4.1",
			"7.5.0",
			"7.6.0", "7.6.1", "7.6.2",
			"8.0.0", "8.0.1",
			"8.1.0", "8.1.1",
			"8.3.0",
			"8.4.0", "8.4.1", "8.4.2",
			"8.5.0", "8.5.1",
			"8.6.0",
			"8.7.0", "8.7.1",
			"9.0.0", "9.0.1", "9.0.2",
			"9.1.0", // and 9.1.1 was skipped
			"9.2.0",
			"9.3.0", "9.3.1",
			"9.4.0",
			"9.5.0", "9.5.1", "9.5.2",
			"9.6.0", "9.6.1", "9.6.2", "9.6.3",
			"10.0.1", "10.0.2", // and 10.0.0 was skipped
			"10.1.0", "10.1.1",
			"10.2.0",
			"10.3.0", "10.3.1",
			"10.4.0",
			"10.5.0",
			"10.6.0", "10.6.1",
			"11.0.0", "11.0.1",
			"11.1.0",
			"11.2.0",
			"11.3.0", "11.3.1",
			"11.4.0",
			"11.5.0",
			"11.6.0",
			"26.0.0", "26.0.1", "26.0.2",
			"26.1.0",
			"26.2.0", "26.2.1",
		};

		/// <summary>
		/// Return the version number just before the one given. Used for
		/// getting the set of version numbers that are at or after the given one.
		/// </summary>
		public static string GetVersionPreceding(string version, SupportedOSes.Models onModel)
		{
			return GetVersion(version, onModel, true);
		}

		/// <summary>
		/// Return the version number just after the one given. Used for
		/// getting the set of version numbers that are before and not equal to the one given.
		/// </summary>
		public static string GetVersionSucceeding(string version, SupportedOSes.Models onModel)
		{
			return GetVersion(version, onModel, false);
		}

		/// <summary>
		/// Matching is on the exact string at its position in the list, never by numeric
		/// comparison. The neighbour is simply the adjacent list entry, so list order decides the
		/// answer. In the iOS list, 17.0.3 is followed by 16.7.0, so the version succeeding 17.0.3
		/// comes out as 16.7.0. Returns null for an unknown model, an unknown version, the first
		/// entry when asked for the preceding version, and the last entry when asked for the
		/// succeeding one.
		/// </summary>
		private static string GetVersion(string version, SupportedOSes.Models onModel, bool preceding)
		{
			List<string> available;
			switch (onModel)
			{
				case SupportedOSes.Models.iOS:
					available = iOSVersions;
					break;
				case SupportedOSes.Models.macOS:
					available = macOSVersions;
					break;
				case SupportedOSes.Models.tvOS:
					available = tvOSVersions;
					break;
				case SupportedOSes.Models.visionOS:
					available = visionOSVersions;
					break;
				case SupportedOSes.Models.watchOS:
					available = watchOSVersions;
					break;
				default:
					available = null;
					break;
			}
			if (available == null)
			{
				return null;
			}

			int versionIndex;

			// Do we have this version exactly?
			var exactIndex = available.IndexOf(version);
			if (exactIndex > -1)
			{
				versionIndex = exactIndex;
			}
			else
			{
				// Start by just going with adding ".0" as much as necessary to make this a 3 element version string, and see if that shows up.
				var versionComponents = version.Split('.').Select(segment => { int result; return int.TryParse(segment, out result) ? result : 0; }).ToList();
				// A three-part string already failed the exact lookup, so padding cannot help.
				// Strings with more than three parts fall through, and Repeat then gets a negative
				// count, which throws.
				if (versionComponents.Count() == 3)
				{
					// Nothing we can do; bail out.
					return null;
				}
				else
				{
					// Add ".0" as needed to get to a 3 element version.
					versionComponents.AddRange(Enumerable.Repeat(0, 3 - versionComponents.Count()).ToList());

					// Now try with this exact version string.
					List<string> replacementComponents = versionComponents.Select(number => number.ToString()).ToList();
					string replacementVersion = String.Join(".", replacementComponents);
					var replacementIndex = available.IndexOf(replacementVersion);
					if (replacementIndex == -1)
					{
						// No exact match, not going to guess.
						return null;
					}
					else
					{
						// We found it, using the replaced version string.
						versionIndex = replacementIndex;
					}
				}
			}

			// Return the one just before...
			if (preceding)
			{
				if (versionIndex == 0)
				{
					return null;
				}
				else
				{
					return available[versionIndex - 1];
				}
			}
			// Or make sure it's in the list and return the one just after.
			else if (versionIndex >= available.Count() - 1)
			{
				// No such index (this is the last version we know about).
				return null;
			}
			else
			{
				return available[versionIndex + 1];
			}
		}
	}
}
