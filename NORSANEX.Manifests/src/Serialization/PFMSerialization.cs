using System;
using System.Buffers.Binary;
using System.Buffers.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Claunia.PropertyList;

namespace NORSANEX.Manifests.Serialization
{
	/// <summary>
	/// Provides methods to serialize and deserialize PFM manifests (including support for PFMX).
	/// </summary>
	public static class PFMSerialization
	{

		// MARK: - Serialization

		/// <summary>
		/// Serializes the given manifest to an XML plist with the default extensions (Preferences.framework, cydaTra, PFMX,
		/// and Profile Creator), with an optional override for which extensions are to be included, creating a new plist
		/// file (or overwriting the existing one) at path.
		/// </summary>
		/// <param name="manifest">The manifest that should be serialized.</param>
		/// <param name="path">Where to save the manifest.</param>
		/// <param name="extensions">
		///		Which extensions should be supported — which determines which keys are serialized. This defaults to being all
		///		supported extensions.
		/// </param>
		/// <exception cref="ArgumentException">
		///		If the path cannot be written.
		/// </exception>
		/// <exception cref="UnauthorizedAccessException">
		///		If the caller doesn't have the required permissions for writing the manifest at the given path.
		/// </exception>
		/// <exception cref="PFMSerializationEncounteredPlistIncompatibleNonStringKey">
		///		If a dictionary is encountered with a non-string key.
		/// </exception>
		/// <exception cref="PFMSerializationEncounteredPlistIncompatibleULong">
		///		If a ulong is encountered.
		/// </exception>
		/// <exception cref="PFMSerializationEncounteredPlistIncompatibleDecimal">
		///		If a decimal is encountered.
		/// </exception>
		/// <exception cref="PFMSerializationTypeEncounteredNotPlistCompatible">
		///		If an unrecognized type is encountered.
		/// </exception>
		public static void SerializeToXMLPlistFile(Manifest manifest, string path, PFMExtensions extensions = PFMExtensions.Unknown | PFMExtensions.cydaTra | PFMExtensions.PFMX | PFMExtensions.ProfileCreator)
		{
			// Conversion happens before saving, so an incompatible value throws before the file is
			// created or overwritten.
			PropertyListParser.SaveAsXml(NSObject.Wrap(PlistCompatibleDictionary(PFMSerializer.SerializeToDictionary(manifest, extensions))), new FileInfo(path));
		}

		/// <summary>
		/// Serializes the given manifest to an NSDictionary representing an XML plist with the default extensions
		/// (Preferences.framework, cydaTra, PFMX, and Profile Creator), with an optional override for which extensions are
		/// to be included.
		/// </summary>
		/// <param name="manifest">The manifest that should be serialized.</param>
		/// <param name="extensions">
		///		Which extensions should be supported — which determines which keys are serialized. This defaults to being all
		///		supported extensions.
		/// </param>
		/// <returns>
		///		The serialized dictionary that can be set directly as an XML plist value.
		/// </returns>
		/// <exception cref="PFMSerializationEncounteredPlistIncompatibleNonStringKey">
		///		If a dictionary is encountered with a non-string key.
		/// </exception>
		/// <exception cref="PFMSerializationEncounteredPlistIncompatibleULong">
		///		If a ulong is encountered.
		/// </exception>
		/// <exception cref="PFMSerializationEncounteredPlistIncompatibleDecimal">
		///		If a decimal is encountered.
		/// </exception>
		/// <exception cref="PFMSerializationTypeEncounteredNotPlistCompatible">
		///		If an unrecognized type is encountered.
		/// </exception>
		public static NSDictionary SerializeToXMLPlistDictionary(Manifest manifest, PFMExtensions extensions = PFMExtensions.Unknown | PFMExtensions.cydaTra | PFMExtensions.PFMX | PFMExtensions.ProfileCreator)
		{
			// Wrap of a string-keyed dictionary yields an NSDictionary.
			return NSObject.Wrap(
				PlistCompatibleDictionary(PFMSerializer.SerializeToDictionary(manifest, extensions))
			);
		}

		/// <summary>
		/// Serializes the given manifest to a string representing an XML plist with the default extensions
		/// (Preferences.framework, cydaTra, PFMX, and Profile Creator), with an optional override for which extensions are
		/// to be included.
		/// </summary>
		/// <param name="manifest">The manifest that should be serialized.</param>
		/// <param name="extensions">
		///		Which extensions should be supported — which determines which keys are serialized. This defaults to being all
		///		supported extensions.
		/// </param>
		/// <remarks>
		///		Note that ms-resource keys are *not* localized, and remain "ms-resource:"-prefixed relative-keypaths. These
		///		extensions are not plist-native, hence why the spec officially defines that such extended manifests are only
		///		valid as JSON, or when otherwise in binary form with all extensions fully materialized and localized into
		///		standard compliance, and that such may be transiently stored as a Property List, but does not guarantee
		///		roundtrip compatibility with other tools. Such extensions may be useful for Property List interchange within
		///		your own system, however.
		/// </remarks>
		/// <returns>
		///		The serialized plist XML string representation.
		/// </returns>
		/// <exception cref="PFMSerializationEncounteredPlistIncompatibleNonStringKey">
		///		If a dictionary is encountered with a non-string key.
		/// </exception>
		/// <exception cref="PFMSerializationEncounteredPlistIncompatibleULong">
		///		If a ulong is encountered.
		/// </exception>
		/// <exception cref="PFMSerializationEncounteredPlistIncompatibleDecimal">
		///		If a decimal is encountered.
		/// </exception>
		/// <exception cref="PFMSerializationTypeEncounteredNotPlistCompatible">
		///		If an unrecognized type is encountered.
		/// </exception>
		public static string SerializeToXMLPlistString(Manifest manifest, PFMExtensions extensions = PFMExtensions.Unknown | PFMExtensions.cydaTra | PFMExtensions.PFMX | PFMExtensions.ProfileCreator)
		{
			// This goes through the same checks as the dictionary form, so it throws the same
			// incompatibility exceptions.
			return SerializeToXMLPlistDictionary(manifest, extensions).ToXmlPropertyList();
		}

		/// <summary>
		/// Serializes the given manifest to a JSON file with the default extensions
		/// (Preferences.framework, cydaTra, PFMX, and Profile Creator), with an optional override for which extensions are
		/// to be included, creating a new JSON file (or overwriting the existing one) at path.
		/// </summary>
		/// <param name="manifest">The manifest that should be serialized.</param>
		/// <param name="path">Where to save the manifest.</param>
		/// <param name="extensions">
		///		Which extensions should be supported — which determines which keys are serialized. This defaults to being all
		///		supported extensions.
		/// </param>
		/// <exception cref="ArgumentException">
		///		If the path cannot be written.
		/// </exception>
		/// <exception cref="UnauthorizedAccessException">
		///		If the caller doesn't have the required permissions for writing the manifest at the given path.
		/// </exception>
		/// <exception cref="PFMSerializationTypeEncounteredNotJSONCompatible">
		///		If an unrecognized type is encountered.
		/// </exception>
		/// <exception cref="JsonException">
		///		If the objects within the manifest' graph could not be properly serialized by the JSON serializer.
		/// </exception>
		public static void SerializeToJSONFile(Manifest manifest, string path, PFMExtensions extensions = PFMExtensions.Unknown | PFMExtensions.cydaTra | PFMExtensions.PFMX | PFMExtensions.ProfileCreator)
		{
			// The full JSON is built in memory before the file is opened, so a serialization error
			// leaves any existing file untouched.
			string jsonString = SerializeToJSONString(manifest, extensions);
			// Encoding.UTF8 writes a byte-order mark at the start of the file.
			File.WriteAllText(path, jsonString, Encoding.UTF8);
		}

		/// <summary>
		/// Serializes the given manifest to a JSON string with the default extensions
		/// (Preferences.framework, cydaTra, PFMX, and Profile Creator), with an optional override for which extensions are
		/// to be included.
		/// </summary>
		/// <param name="manifest">The manifest that should be serialized.</param>
		/// <param name="extensions">
		///		Which extensions should be supported — which determines which keys are serialized. This defaults to being all
		///		supported extensions.
		/// </param>
		/// <returns>
		///		The serialized JSON string.
		/// </returns>
		/// <exception cref="PFMSerializationTypeEncounteredNotJSONCompatible">
		///		If an unrecognized type is encountered.
		/// </exception>
		/// <exception cref="JsonException">
		///		If the objects within the manifest' graph could not be properly serialized by the JSON serializer.
		/// </exception>
		public static string SerializeToJSONString(Manifest manifest, PFMExtensions extensions = PFMExtensions.Unknown | PFMExtensions.cydaTra | PFMExtensions.PFMX | PFMExtensions.ProfileCreator)
		{
			// Any type rejected here throws before JSON serialization starts, so the
			// source-generated context only ever sees primitives, strings, lists and sorted
			// dictionaries.
			SortedDictionary<string, object?> rootDictionaryForSerialization = JSONCompatibleDictionary(
				PFMSerializer.SerializeToDictionary(manifest, extensions)
			);
				
			JsonSerializerOptions options = new JsonSerializerOptions
			{
				Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
				WriteIndented = true
			};
			// The translation to a JSON-compatible structure leaves only known types in the object graph, so a
			// source-generated context can serialize it.
			var jsonGenerationContext = new DictionaryStringObjectGenerationContext(options);
			// The declared type must match the root's runtime type, so the context can pick its
			// generated metadata for the SortedDictionary.
			return JsonSerializer.Serialize(rootDictionaryForSerialization, typeof(SortedDictionary<string, object?>), jsonGenerationContext);
		}

		// MARK: - Deserialization
		// Shortcut/convenience methods.

		/// <summary>
		/// Deserializes the property-list (in .plist XML form (Apple-style) at path into a manifest.
		/// </summary>
		/// <param name="path">The path to the property-list file.</param>
		/// <returns>
		///		The deserialized manifest.
		/// </returns>
		/// <exception cref="ArgumentException">
		///		If the path cannot be read.
		/// </exception>
		/// <exception cref="UnauthorizedAccessException">
		///		If the caller doesn't have the required permissions for reading the manifest at the given path.
		/// </exception>
		/// <exception cref="ManifestPropertyListDeserializationException">
		/// 	Encountered an error while parsing the manifest.
		/// </exception>
		public static Manifest DeserializeFromXMLPlistFile(string path)
		{
			// All readers delegate to PFMDeserializer, so parsing rules and exceptions are the
			// same whether the input is a path, a stream or a parsed dictionary.
			return new PFMDeserializer(path).Deserialize();
		}

		/// <summary>
		/// Deserializes the property-list (in .plist XML form (Apple-style) from the given stream into a manifest.
		/// </summary>
		/// <param name="stream">The stream containing the property-list's data.</param>
		/// <returns>
		///		The deserialized manifest.
		/// </returns>
		/// <exception cref="ArgumentException">
		///		If the stream cannot be read.
		/// </exception>
		/// <exception cref="ManifestPropertyListDeserializationException">
		/// 	Encountered an error while parsing the manifest.
		/// </exception>
		public static Manifest DeserializeFromXMLPlistStream(Stream stream)
		{
			// The stream is passed on as-is. Its position and lifetime stay with the caller.
			return new PFMDeserializer(stream).Deserialize();
		}

		/// <summary>
		/// Deserializes the property-list (in .plist XML form (Apple-style)), already parsed into its dictionary "root" form
		/// (NSDictionary), into a manifest object graph.
		/// </summary>
		/// <returns>
		///		The deserialized manifest.
		/// </returns>
		/// <exception cref="ManifestPropertyListDeserializationException">
		/// 	Encountered an error while parsing the manifest.
		/// </exception>
		public static Manifest DeserializeFromDictionaryPlist(NSDictionary plist)
		{
			return new PFMDeserializer(plist).Deserialize();
		}

		// MARK: - Internal

		internal static string? StringRepresentationForRangeListItem(object rangeListItem, KeySchema.DataTypes valueType) => valueType switch {
			KeySchema.DataTypes.String => rangeListItem as string,
			KeySchema.DataTypes.Integer => (rangeListItem as long?)?.ToString() ?? (rangeListItem as int?)?.ToString(),
			KeySchema.DataTypes.Real => (rangeListItem as double?)?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? (rangeListItem as float?)?.ToString(System.Globalization.CultureInfo.InvariantCulture),
			KeySchema.DataTypes.Boolean => rangeListItem is bool boolVal ? (boolVal ? "true" : "false") : null,
			_ => null
		};

		// MARK: - Private

		// Given a manifest that was produced by the PFM Serializer, outputs a valid dictionary for Apple-style XML plist
		// serialization, for passing to NSObject.Wrap(itemReturnedFromAbove). Throws if the manifest contains unsupported
		// values.
		internal static Dictionary<string, object?> PlistCompatibleDictionary(IDictionary dictionary)
		{
			// Ordinal comparison keeps keys that differ only in case or culture-specific form as
			// separate entries.
			var dictionaryToReturn = new Dictionary<string, object?>(StringComparer.Ordinal);

			foreach (DictionaryEntry kvp in dictionary)
			{
				string? key = kvp.Key as string;
				// Plist dictionary keys must be strings, so any other key stops the whole
				// serialization instead of being skipped. The JSON path treats such keys
				// differently.
				if (key == null) {
					throw new PFMSerializationEncounteredPlistIncompatibleNonStringKey();
				}
				object? value = kvp.Value;
				// Null values are dropped rather than written, because a plist has no null value.
				// The key is therefore absent from the output.
				if (value == null) {
					continue;
				}
				// A later entry with an equal key overwrites an earlier one instead of throwing.
				dictionaryToReturn[key] = PlistCompatibleObject(value);
			}
			return dictionaryToReturn;
		}

		/// <summary>
		/// Signed and unsigned types are widened to long, so every integer reaches the plist writer
		/// as a type it accepts. ulong and decimal are rejected because they can hold values that a
		/// plist integer or real cannot represent exactly. For example, 18446744073709551615 does
		/// not fit in a long.
		/// </summary>
		private static object? PlistCompatibleObject(object item) => item switch {
			bool val => val,
			sbyte val => Convert.ToInt64(val),
			byte val => val,
			short val => val,
			ushort val => Convert.ToInt64(val),
			int val => val,
			uint val => Convert.ToInt64(val),
			long val => val,
			ulong val => throw new PFMSerializationEncounteredPlistIncompatibleULong(),
			float val => val,
			double val => val,
			decimal val => throw new PFMSerializationEncounteredPlistIncompatibleDecimal(),
			string val => val,
			DateTime val => val,
			Uri val => val.AbsoluteUri,

			// These cases might not actually be needed in practice, since we should've hit the IDictionary case:
			// Null values are dropped, as PlistCompatibleDictionary drops them.
			IDictionary<string, object?> sd => sd.Where(kvp => kvp.Value != null).ToDictionary(
				kvp => kvp.Key,
				kvp => PlistCompatibleObject(kvp.Value!)
			),
			IDictionary d => PlistCompatibleDictionary(d),

			ICollection<byte> byteSeq => byteSeq as byte[] ?? byteSeq.ToArray(),
			IEnumerable<byte> byteSeq => byteSeq.ToArray(),


			IEnumerable<object?> list => list.Select(
				listItem => PlistCompatibleObject(listItem!)
			).ToList(),

			IEnumerable enumerable => ProcessIEnumerableObject(enumerable),

			_ => throw new PFMSerializationTypeEncounteredNotPlistCompatible()
		};

		/// <summary>
		/// Handles non-generic sequences whose element type is unknown until each item is
		/// converted. The sequence is enumerated exactly once.
		/// </summary>
		private static object ProcessIEnumerableObject(IEnumerable sequence)
		{
			var objectsMutable = new List<object?>();
			bool allObjectsAreBytes = true;

			foreach (object? listItem in sequence)
			{
				object? result = PlistCompatibleObject(listItem!);
				objectsMutable.Add(result);

				// A bare "is byte" test would also match a null result, so the "== false" form
				// keeps the same meaning. A sequence made only of bytes is returned as a byte[]
				// rather than a list, so it is written as plist data instead of an array of
				// integers.
				if (result is byte == false) {
					allObjectsAreBytes = false;
				}
			}

			// An empty sequence leaves the flag true, so it becomes an empty byte[] rather than an
			// empty array.
			if (allObjectsAreBytes)
			{
				return objectsMutable.OfType<byte>().ToArray();
			}

			return objectsMutable;
		}

		// Given a manifest that was produced by the PFM Serializer, outputs a valid dictionary for JSON serialization.
		// Throws if the manifest contains unsupported values.
		private static SortedDictionary<string, object?> JSONCompatibleDictionary(IDictionary plistDictionary)
		{
			// The SortedDictionary with ordinal comparison makes JSON key order deterministic. For
			// example, "Zeta" is written before "alpha" because uppercase code points sort first.
			var dictionaryToReturn = new SortedDictionary<string, object?>(StringComparer.Ordinal);

			foreach (DictionaryEntry kvp in plistDictionary)
			{
				// Non-string keys are skipped rather than treated as errors.
				if (kvp.Key is not string key) {
					continue;
				}

				// Null values are skipped, so JSON output never contains null members.
				if (kvp.Value is not object pvalue) {
					continue;
				}

				// A null result from the conversion omits the key, matching how null input values
				// are treated.
				object? jvalue = JSONCompatibleObject(pvalue);
				if (jvalue == null) {
					continue;
				}
				dictionaryToReturn[key] = jvalue;
			}
			return dictionaryToReturn;
		}

		// Given a manifest object graph that was produced by the PFM XML plist Serializer, outputs a valid dictionary for
		// JSON serialization. Throws if the manifest contains unsupported values.
		private static object? JSONCompatibleObject(object plistItem) => plistItem switch {
			// Dates are written as UTC.
			DateTime val => val.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ssK"),

			int val => val,
			long val => val,
			uint val => val,
			ulong val => val,
			double val => val,
			float val => val,
			bool val => val,

			string val => val,
			Uri val => val.AbsoluteUri,

			// Data is serialized as a base64 string.
			ICollection<byte> val => Convert.ToBase64String(val as byte[] ?? val.ToArray()),
			IDictionary val => JSONCompatibleDictionary(val),
			IEnumerable val => JSONCompatibleList(val),
			_ => throw new PFMSerializationTypeEncounteredNotJSONCompatible(),
		};

		/// <summary>
		/// Null results are dropped from the list, so the output array can be shorter than the
		/// input sequence. A null sequence yields an empty list.
		/// </summary>
		private static List<object?> JSONCompatibleList(IEnumerable sequence)
		{
			List<object?> listBuilder = new List<object?>();
			if (sequence != null) {
				foreach (object? listItem in sequence)
				{
					object? result = JSONCompatibleObject(listItem!);
					if (result != null) {
						listBuilder.Add(result);
					}
				}
			}
			return listBuilder;
		}
	}
}
