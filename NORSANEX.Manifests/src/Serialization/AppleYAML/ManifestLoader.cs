/*
 * Turns YAML text into a Manifest object graph with YamlDotNet's static deserializer, and gives
 * the model types by-name property access through IObjectAccessor classes. LoadAppleYAML builds
 * the deserializer from ManifestStaticContext and a converter for ValueType values, then
 * deserializes straight into Manifest. In each accessor for a model type, Set casts the target to
 * that type and assigns the named property from a value that must already have the property's
 * type. Read returns the named property boxed as object. Property names must match the case labels
 * exactly: an unknown name throws in Set but yields null in Read.
 */
using System;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace NORSANEX.Manifests.Serialization.AppleYAML
{
	/// <summary>
	/// Reads an Apple device-management YAML schema through the static context, with no reflection.
	/// </summary>
	public static class ManifestLoader
	{
		/// <summary>
		/// A new deserializer is built on every call, so no state carries over from one document to
		/// the next, and the build cost is paid each time. Malformed YAML, or a value that cannot
		/// be converted, surfaces as an exception from Deserialize.
		/// </summary>
		public static Manifest LoadAppleYAML(string yaml)
		{
			// IgnoreUnmatchedProperties makes YAML keys with no matching property get skipped
			// instead of raising an error, so schema files that carry extra keys still load; the
			// converter must be registered before Build for it to take part.
			return new StaticDeserializerBuilder(new ManifestStaticContext())
				.WithTypeConverter(new ValueTypeStringEnumConverter())
				.IgnoreUnmatchedProperties()
				.Build()
				.Deserialize<Manifest>(yaml);
		}
	}

	/// <summary>
	/// Gives by-name access to the five Manifest properties Title, Description, Payload,
	/// PayloadKeys and Notes.
	/// </summary>
	internal class NORSANEX_Manifests_Serialization_AppleYAML_Manifest_325db25c27d448b3903f4a6f4e048aac : global::YamlDotNet.Serialization.IObjectAccessor
	{
		/// <summary>
		/// Each cast only reference-casts or unboxes the value, so a value of another type throws
		/// InvalidCastException, while null passes every cast and clears the property.
		/// </summary>
		public void Set(string propertyName, object target, object value)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.Manifest instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.Manifest)target;
			// The switch compares names ordinally and case-sensitively, so "title" does not match
			// "Title" and falls through to the default branch.
			switch (propertyName)
			{
				case "Title":
					instance.Title = (string)value;
					break;
				case "Description":
					instance.Description = (string)value;
					break;
				case "Payload":
					instance.Payload = (global::NORSANEX.Manifests.Serialization.AppleYAML.Payload)value;
					break;
				case "PayloadKeys":
					instance.PayloadKeys = (global::NORSANEX.Manifests.Serialization.AppleYAML.PayloadKey[])value;
					break;
				case "Notes":
					instance.Notes = (global::NORSANEX.Manifests.Serialization.AppleYAML.Note[])value;
					break;
				default:
					// Throwing here means a misspelled name is reported when setting, whereas Read
					// below quietly answers null for the same name.
					throw new global::System.ArgumentOutOfRangeException("propertyName", propertyName + " does not exist or is not settable");
			}
		}

		/// <summary>
		/// An unknown name yields null, the same result as a known property that is unset, so a
		/// caller cannot tell the two cases apart from the return value alone.
		/// </summary>
		public object Read(string propertyName, object target)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.Manifest instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.Manifest)target;
			switch (propertyName)
			{
				case "Title":
					return instance.Title;
				case "Description":
					return instance.Description;
				case "Payload":
					return instance.Payload;
				case "PayloadKeys":
					return instance.PayloadKeys;
				case "Notes":
					return instance.Notes;
				default:
					return null;
			}
		}
	}

	/// <summary>
	/// Arrays have no named properties: Set leaves the target unchanged and Read returns null for
	/// every name.
	/// </summary>
	internal class NORSANEX_Manifests_Serialization_AppleYAML_PayloadKey___93bc207ce0c345bb853c17979c39c581 : global::YamlDotNet.Serialization.IObjectAccessor
	{
		public void Set(string propertyName, object target, object value)
		{

		}

		public object Read(string propertyName, object target)
		{
			// The cast still checks the target, throwing InvalidCastException for anything other
			// than a PayloadKey array.
			global::NORSANEX.Manifests.Serialization.AppleYAML.PayloadKey[] instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.PayloadKey[])target;
			return null;
		}
	}

	/// <summary>
	/// Same pattern as the PayloadKey array accessor, for Note arrays: no named properties, so Set
	/// changes nothing and Read answers null.
	/// </summary>
	internal class NORSANEX_Manifests_Serialization_AppleYAML_Note___0ba56cb007dc40648e615b41b3db942c : global::YamlDotNet.Serialization.IObjectAccessor
	{
		public void Set(string propertyName, object target, object value)
		{ }

		public object Read(string propertyName, object target)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.Note[] instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.Note[])target;
			return null;
		}
	}

	/// <summary>
	/// Note has two string properties, Title and Content; any other name throws in Set and reads as
	/// null.
	/// </summary>
	internal class NORSANEX_Manifests_Serialization_AppleYAML_Note_b80a20752a6446c4b2e0b9bfb405b4d2 : global::YamlDotNet.Serialization.IObjectAccessor
	{
		public void Set(string propertyName, object target, object value)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.Note instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.Note)target;
			switch (propertyName)
			{
				case "Title":
					instance.Title = (string)value;
					break;
				case "Content":
					instance.Content = (string)value;
					break;
				default:
					throw new global::System.ArgumentOutOfRangeException("propertyName", propertyName + " does not exist or is not settable");
			}
		}

		public object Read(string propertyName, object target)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.Note instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.Note)target;
			switch (propertyName)
			{
				case "Title":
					return instance.Title;
				case "Content":
					return instance.Content;
				default:
					return null;
			}
		}
	}

	/// <summary>
	/// Of the eight Payload properties, all except SupportedOSes are strings, so a scalar such as a
	/// number must already be a string when it reaches Set, or the cast throws.
	/// </summary>
	internal class NORSANEX_Manifests_Serialization_AppleYAML_Payload_bb86b2d3afd844d09cd5913460476be9 : global::YamlDotNet.Serialization.IObjectAccessor
	{
		public void Set(string propertyName, object target, object value)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.Payload instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.Payload)target;
			switch (propertyName)
			{
				case "PayloadType":
					instance.PayloadType = (string)value;
					break;
				case "RequestType":
					instance.RequestType = (string)value;
					break;
				case "DeclarationType":
					instance.DeclarationType = (string)value;
					break;
				case "StatusItemType":
					instance.StatusItemType = (string)value;
					break;
				case "CredentialType":
					instance.CredentialType = (string)value;
					break;
				case "SupportedOSes":
					// SupportedOSes is a nested object; it is handed over whole, with its own
					// properties already filled through the SupportedOSes accessor further down.
					instance.SupportedOSes = (global::NORSANEX.Manifests.Serialization.AppleYAML.SupportedOSes)value;
					break;
				case "Apply":
					instance.Apply = (string)value;
					break;
				case "Content":
					instance.Content = (string)value;
					break;
				default:
					throw new global::System.ArgumentOutOfRangeException("propertyName", propertyName + " does not exist or is not settable");
			}
		}

		public object Read(string propertyName, object target)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.Payload instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.Payload)target;
			switch (propertyName)
			{
				case "PayloadType":
					return instance.PayloadType;
				case "RequestType":
					return instance.RequestType;
				case "DeclarationType":
					return instance.DeclarationType;
				case "StatusItemType":
					return instance.StatusItemType;
				case "CredentialType":
					return instance.CredentialType;
				case "SupportedOSes":
					return instance.SupportedOSes;
				case "Apply":
					return instance.Apply;
				case "Content":
					return instance.Content;
				default:
					return null;
			}
		}
	}

	/// <summary>
	/// Covers the sixteen PayloadKey properties; because Subkeys is itself a PayloadKey array, a
	/// key tree of any depth is filled by repeated Set calls on this same accessor.
	/// </summary>
	internal class NORSANEX_Manifests_Serialization_AppleYAML_PayloadKey_b7f77556790e4010972125d355ffae01 : global::YamlDotNet.Serialization.IObjectAccessor
	{
		public void Set(string propertyName, object target, object value)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.PayloadKey instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.PayloadKey)target;
			switch (propertyName)
			{
				case "Key":
					instance.Key = (string)value;
					break;
				case "Title":
					instance.Title = (string)value;
					break;
				case "SupportedOSes":
					instance.SupportedOSes = (global::NORSANEX.Manifests.Serialization.AppleYAML.SupportedOSes)value;
					break;
				case "Type":
					instance.Type = (string)value;
					break;
				case "Subtype":
					instance.Subtype = (string)value;
					break;
				case "ValueType":
					// The nullable-enum cast unboxes: null leaves ValueType empty, a boxed
					// ValueType is stored, and a string or other reference type throws
					// InvalidCastException.
					instance.ValueType = (global::NORSANEX.Manifests.Serialization.AppleYAML.ValueType?)value;
					break;
				case "Presence":
					instance.Presence = (string)value;
					break;
				case "Rangelist":
					// Elements of Rangelist keep whatever scalar types the deserializer produced,
					// since object[] imposes no element type.
					instance.Rangelist = (object[])value;
					break;
				case "Range":
					instance.Range = (global::NORSANEX.Manifests.Serialization.AppleYAML.Range)value;
					break;
				case "Default":
					// Default is stored with no cast, so it accepts any value, including a nested
					// list or map, as it came from the deserializer.
					instance.Default = value;
					break;
				case "Format":
					instance.Format = (string)value;
					break;
				case "Repetition":
					// Repetition arrives as an object whose Min and Max were set through the
					// Repetition accessor further down.
					instance.Repetition = (global::NORSANEX.Manifests.Serialization.AppleYAML.Repetition)value;
					break;
				case "CombineType":
					instance.CombineType = (string)value;
					break;
				case "Content":
					instance.Content = (string)value;
					break;
				case "Subkeytype":
					instance.Subkeytype = (string)value;
					break;
				case "Subkeys":
					// Nested keys are assigned as a finished array; null clears any previous
					// subkeys.
					instance.Subkeys = (global::NORSANEX.Manifests.Serialization.AppleYAML.PayloadKey[])value;
					break;
				default:
					throw new global::System.ArgumentOutOfRangeException("propertyName", propertyName + " does not exist or is not settable");
			}
		}

		/// <summary>
		/// Mirrors Set over the same sixteen names, returning the stored value or null.
		/// </summary>
		public object Read(string propertyName, object target)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.PayloadKey instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.PayloadKey)target;
			switch (propertyName)
			{
				case "Key":
					return instance.Key;
				case "Title":
					return instance.Title;
				case "SupportedOSes":
					return instance.SupportedOSes;
				case "Type":
					return instance.Type;
				case "Subtype":
					return instance.Subtype;
				case "ValueType":
					return instance.ValueType;
				case "Presence":
					return instance.Presence;
				case "Rangelist":
					return instance.Rangelist;
				case "Range":
					return instance.Range;
				case "Default":
					return instance.Default;
				case "Format":
					return instance.Format;
				case "Repetition":
					return instance.Repetition;
				case "CombineType":
					return instance.CombineType;
				case "Content":
					return instance.Content;
				case "Subkeytype":
					return instance.Subkeytype;
				case "Subkeys":
					return instance.Subkeys;
				default:
					return null;
			}
		}
	}

	/// <summary>
	/// Accessor for object arrays such as Rangelist: no named properties, so Set does nothing and
	/// Read returns null for every name.
	/// </summary>
	internal class System_Object___e1d58afb366847a9a9c95089d6f87a70 : global::YamlDotNet.Serialization.IObjectAccessor
	{
		public void Set(string propertyName, object target, object value)
		{

		}

		public object Read(string propertyName, object target)
		{
			// The cast throws InvalidCastException if the target is not an object array.
			object?[] instance = (object?[])target;
			return null;
		}
	}

	/// <summary>
	/// Range has two untyped bounds, Min and Max, so a range can hold integers, reals or other
	/// scalars alike, each kept as the deserializer produced it.
	/// </summary>
	internal class NORSANEX_Manifests_Serialization_AppleYAML_Range_3bf75a3a2890402a9c1c4de1c54e1bd1 : global::YamlDotNet.Serialization.IObjectAccessor
	{
		public void Set(string propertyName, object target, object value)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.Range instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.Range)target;
			switch (propertyName)
			{
				case "Min":
					// Stored without a cast, so no type check happens on either bound.
					instance.Min = value;
					break;
				case "Max":
					instance.Max = value;
					break;
				default:
					throw new global::System.ArgumentOutOfRangeException("propertyName", propertyName + " does not exist or is not settable");
			}
		}

		public object Read(string propertyName, object target)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.Range instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.Range)target;
			switch (propertyName)
			{
				case "Min":
					return instance.Min;
				case "Max":
					return instance.Max;
				default:
					return null;
			}
		}
	}

	/// <summary>
	/// Repetition bounds are nullable ints, so either bound may be absent.
	/// </summary>
	internal class NORSANEX_Manifests_Serialization_AppleYAML_Repetition_3ab78c5523614ca0a3094f656cd165a6 : global::YamlDotNet.Serialization.IObjectAccessor
	{
		public void Set(string propertyName, object target, object value)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.Repetition instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.Repetition)target;
			switch (propertyName)
			{
				case "Min":
					// Example: a boxed int 3 sets Min to 3 and null sets Min to null, but a boxed
					// long 3 throws InvalidCastException because unboxing needs the exact type.
					instance.Min = (int?)value;
					break;
				case "Max":
					instance.Max = (int?)value;
					break;
				default:
					throw new global::System.ArgumentOutOfRangeException("propertyName", propertyName + " does not exist or is not settable");
			}
		}

		public object Read(string propertyName, object target)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.Repetition instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.Repetition)target;
			switch (propertyName)
			{
				case "Min":
					return instance.Min;
				case "Max":
					return instance.Max;
				default:
					return null;
			}
		}
	}

	/// <summary>
	/// SharedIPad carries four properties: Mode as a string, two nullable booleans and an
	/// AllowedScopes string array.
	/// </summary>
	internal class NORSANEX_Manifests_Serialization_AppleYAML_SharedIPad_970a2065b4204700911e71183ba5b722 : global::YamlDotNet.Serialization.IObjectAccessor
	{
		public void Set(string propertyName, object target, object value)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.SharedIPad instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.SharedIPad)target;
			switch (propertyName)
			{
				case "Mode":
					instance.Mode = (string)value;
					break;
				case "DeviceChannel":
					// Example: a boxed true stores true and null stores null, but the string
					// "true" throws InvalidCastException, so text must be converted to bool before
					// it reaches Set.
					instance.DeviceChannel = (bool?)value;
					break;
				case "UserChannel":
					instance.UserChannel = (bool?)value;
					break;
				case "AllowedScopes":
					// The array is assigned as given; its elements are not checked here.
					instance.AllowedScopes = (string[])value;
					break;
				default:
					throw new global::System.ArgumentOutOfRangeException("propertyName", propertyName + " does not exist or is not settable");
			}
		}

		public object Read(string propertyName, object target)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.SharedIPad instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.SharedIPad)target;
			switch (propertyName)
			{
				case "Mode":
					return instance.Mode;
				case "DeviceChannel":
					return instance.DeviceChannel;
				case "UserChannel":
					return instance.UserChannel;
				case "AllowedScopes":
					return instance.AllowedScopes;
				default:
					return null;
			}
		}
	}

	/// <summary>
	/// Accessor for string arrays such as AllowedScopes: no named properties, so Set does nothing
	/// and Read returns null for every name.
	/// </summary>
	internal class System_String___b20c85f3831e4e9980b51ed6a1c14490 : global::YamlDotNet.Serialization.IObjectAccessor
	{
		public void Set(string propertyName, object target, object value)
		{

		}

		public object Read(string propertyName, object target)
		{
			// The cast throws InvalidCastException if the target is not a string array.
			string[] instance = (string[])target;
			return null;
		}
	}

	/// <summary>
	/// SupportedOS holds fifteen properties: three version strings, eight nullable booleans, two
	/// nested objects and two string arrays.
	/// </summary>
	internal class NORSANEX_Manifests_Serialization_AppleYAML_SupportedOS_7ce769306a5a45d9912317d23dec554b : global::YamlDotNet.Serialization.IObjectAccessor
	{
		public void Set(string propertyName, object target, object value)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.SupportedOS instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.SupportedOS)target;
			switch (propertyName)
			{
				case "Introduced":
					// Versions are kept as text, so a value such as 10.0 has to reach Set as a
					// string; a boxed double would throw here.
					instance.Introduced = (string)value;
					break;
				case "Deprecated":
					instance.Deprecated = (string)value;
					break;
				case "Removed":
					instance.Removed = (string)value;
					break;
				case "DeviceChannel":
					instance.DeviceChannel = (bool?)value;
					break;
				case "UserChannel":
					instance.UserChannel = (bool?)value;
					break;
				case "Supervised":
					instance.Supervised = (bool?)value;
					break;
				case "RequiresDEP":
					instance.RequiresDEP = (bool?)value;
					break;
				case "UserApprovedMDM":
					instance.UserApprovedMDM = (bool?)value;
					break;
				case "AllowManualInstall":
					instance.AllowManualInstall = (bool?)value;
					break;
				case "SharedIPad":
					// SharedIPad and UserEnrollment below are nested objects filled through their
					// own accessors before being assigned here.
					instance.SharedIPad = (global::NORSANEX.Manifests.Serialization.AppleYAML.SharedIPad)value;
					break;
				case "UserEnrollment":
					instance.UserEnrollment = (global::NORSANEX.Manifests.Serialization.AppleYAML.UserEnrollment)value;
					break;
				case "AlwaysSkippable":
					instance.AlwaysSkippable = (bool?)value;
					break;
				case "Multiple":
					instance.Multiple = (bool?)value;
					break;
				case "AllowedEnrollments":
					instance.AllowedEnrollments = (string[])value;
					break;
				case "AllowedScopes":
					instance.AllowedScopes = (string[])value;
					break;
				default:
					throw new global::System.ArgumentOutOfRangeException("propertyName", propertyName + " does not exist or is not settable");
			}
		}

		/// <summary>
		/// Returns the stored value for each of the fifteen names, and null for an unset property
		/// or an unknown name.
		/// </summary>
		public object Read(string propertyName, object target)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.SupportedOS instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.SupportedOS)target;
			switch (propertyName)
			{
				case "Introduced":
					return instance.Introduced;
				case "Deprecated":
					return instance.Deprecated;
				case "Removed":
					return instance.Removed;
				case "DeviceChannel":
					return instance.DeviceChannel;
				case "UserChannel":
					return instance.UserChannel;
				case "Supervised":
					return instance.Supervised;
				case "RequiresDEP":
					return instance.RequiresDEP;
				case "UserApprovedMDM":
					return instance.UserApprovedMDM;
				case "AllowManualInstall":
					return instance.AllowManualInstall;
				case "SharedIPad":
					return instance.SharedIPad;
				case "UserEnrollment":
					return instance.UserEnrollment;
				case "AlwaysSkippable":
					return instance.AlwaysSkippable;
				case "Multiple":
					return instance.Multiple;
				case "AllowedEnrollments":
					return instance.AllowedEnrollments;
				case "AllowedScopes":
					return instance.AllowedScopes;
				default:
					return null;
			}
		}
	}

	/// <summary>
	/// SupportedOSes has one SupportedOS slot for each of five platforms; the names are
	/// case-sensitive, so "iOS" matches but "IOS" throws in Set.
	/// </summary>
	internal class NORSANEX_Manifests_Serialization_AppleYAML_SupportedOSes_e168a11da6544efd8a7061525d1e5e8c : global::YamlDotNet.Serialization.IObjectAccessor
	{
		public void Set(string propertyName, object target, object value)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.SupportedOSes instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.SupportedOSes)target;
			switch (propertyName)
			{
				case "iOS":
					// A null value clears the slot for that platform.
					instance.iOS = (global::NORSANEX.Manifests.Serialization.AppleYAML.SupportedOS)value;
					break;
				case "macOS":
					instance.macOS = (global::NORSANEX.Manifests.Serialization.AppleYAML.SupportedOS)value;
					break;
				case "tvOS":
					instance.tvOS = (global::NORSANEX.Manifests.Serialization.AppleYAML.SupportedOS)value;
					break;
				case "visionOS":
					instance.visionOS = (global::NORSANEX.Manifests.Serialization.AppleYAML.SupportedOS)value;
					break;
				case "watchOS":
					instance.watchOS = (global::NORSANEX.Manifests.Serialization.AppleYAML.SupportedOS)value;
					break;
				default:
					throw new global::System.ArgumentOutOfRangeException("propertyName", propertyName + " does not exist or is not settable");
			}
		}

		public object Read(string propertyName, object target)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.SupportedOSes instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.SupportedOSes)target;
			switch (propertyName)
			{
				case "iOS":
					return instance.iOS;
				case "macOS":
					return instance.macOS;
				case "tvOS":
					return instance.tvOS;
				case "visionOS":
					return instance.visionOS;
				case "watchOS":
					return instance.watchOS;
				default:
					return null;
			}
		}
	}

	/// <summary>
	/// UserEnrollment has two string properties, Mode and Behavior.
	/// </summary>
	internal class NORSANEX_Manifests_Serialization_AppleYAML_UserEnrollment_720439d886184d9db41ff38ab0b5be2b : global::YamlDotNet.Serialization.IObjectAccessor
	{
		public void Set(string propertyName, object target, object value)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.UserEnrollment instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.UserEnrollment)target;
			switch (propertyName)
			{
				case "Mode":
					instance.Mode = (string)value;
					break;
				case "Behavior":
					instance.Behavior = (string)value;
					break;
				default:
					throw new global::System.ArgumentOutOfRangeException("propertyName", propertyName + " does not exist or is not settable");
			}
		}

		/// <summary>
		/// Unknown names return null here, while Set throws for them.
		/// </summary>
		public object Read(string propertyName, object target)
		{
			global::NORSANEX.Manifests.Serialization.AppleYAML.UserEnrollment instance;
			instance = (global::NORSANEX.Manifests.Serialization.AppleYAML.UserEnrollment)target;
			switch (propertyName)
			{
				case "Mode":
					return instance.Mode;
				case "Behavior":
					return instance.Behavior;
				default:
					return null;
			}
		}
	}
}
