/*
 * Gives YamlDotNet a fixed, hand-written property map for the manifest model, so property lists
 * and single-property lookups come from literal tables rather than from reflecting over the types.
 * GetProperties returns the full ordered descriptor set for a type, and GetProperty finds one
 * descriptor by name, first by exact match and then, if asked, ignoring case. The two methods
 * repeat the same property names, types, aliases and constructor arguments. Every descriptor gets
 * the one resolver passed to the constructor and a container object created fresh for that call.
 * Enum text passes through unchanged, with no aliasing.
 */
using YamlDotNet.Serialization;
using System.Collections.Concurrent;


namespace NORSANEX.Manifests.Serialization.AppleYAML;

/// <summary>
/// Holds no mutable state beyond the resolver. Every call builds new container objects and new
/// descriptors, so nothing from one lookup carries over to the next. Types are picked by exact Type
/// equality in an if/else chain, so a subclass of a listed type matches none of the branches.
/// </summary>
public class StaticTypeInspector : ITypeInspector
{
    /// <summary>
    /// Set once in the constructor and never reassigned. It is handed unchanged to every
    /// StaticPropertyDescriptor built here, which is the only place it is used.
    /// </summary>
    private readonly ITypeResolver _typeResolver;

    /// <summary>
    /// Stores the resolver as given, with no null check. A null resolver is not rejected here and
    /// is passed on to every descriptor this inspector later creates.
    /// </summary>
    public StaticTypeInspector(ITypeResolver typeResolver)
    {
        _typeResolver = typeResolver;
    }

    /// <summary>
    /// Returns every serializable member of a known type as a fresh array, in the order the
    /// literals are written. The serializer sees properties in that order, so reordering the
    /// entries changes the key order of the YAML output. The container argument is not read, so the
    /// result depends only on type. A type that matches no branch gets an empty list. Each
    /// descriptor pairs a C# member name with a YamlMemberAttribute whose Alias gives the key as it
    /// is spelled in YAML.
    /// </summary>
    public IEnumerable<IPropertyDescriptor> GetProperties(Type type, object container)
    {
        // The root type. Its Payload, PayloadKeys and Notes members have types that are handled by
        // later branches of this same chain, so a full document is described by following the
        // chain from here.
        if (type == typeof(Manifest))
        {
            // One container instance is created per call, and the same instance is passed to all
            // five descriptors below. A second call gets a different instance.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_Manifest_325db25c27d448b3903f4a6f4e048aac();
            // Five members, each with a lowercase alias: for example, Title is written as "title"
            // and PayloadKeys as "payloadkeys". Any change here needs the same change in the
            // Manifest branch of GetProperty, in both its exact and its case-insensitive chains,
            // or lookups will disagree with listings.
            return new IPropertyDescriptor[] {
                new StaticPropertyDescriptor(_typeResolver, static_container, "Title", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "title" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Description", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "description" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Payload", true, typeof(Payload), new Attribute[] {new YamlMemberAttribute() { Alias = "payload" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "PayloadKeys", true, typeof(PayloadKey[]), new Attribute[] {new YamlMemberAttribute() { Alias = "payloadkeys" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Notes", true, typeof(Note[]), new Attribute[] {new YamlMemberAttribute() { Alias = "notes" }}, true, false, null),
            };
        }
        else if (type == typeof(PayloadKey[]))
        {
            new NORSANEX_Manifests_Serialization_AppleYAML_PayloadKey___93bc207ce0c345bb853c17979c39c581();
            // An array type has no named members of its own in this map, so the result is an empty
            // set. The element type, PayloadKey, is described by its own branch further down.
            return new IPropertyDescriptor[] {
            };
        }
        else if (type == typeof(Note[]))
        {
            new NORSANEX_Manifests_Serialization_AppleYAML_Note___0ba56cb007dc40648e615b41b3db942c();
            // As with PayloadKey[], the array of notes exposes no properties here. The descriptors
            // for each element come from the Note branch below.
            return new IPropertyDescriptor[] {
            };
        }
        else if (type == typeof(Note))
        {
            // One container is created for this call and shared by both Note descriptors.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_Note_b80a20752a6446c4b2e0b9bfb405b4d2();
            // A note carries just two string members, aliased "title" and "content".
            return new IPropertyDescriptor[] {
                new StaticPropertyDescriptor(_typeResolver, static_container, "Title", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "title" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Content", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "content" }}, true, false, null),
            };
        }
        else if (type == typeof(Payload))
        {
            // One container is created for this call and shared by all eight Payload descriptors.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_Payload_bb86b2d3afd844d09cd5913460476be9();
            // Eight members. Seven are strings. SupportedOSes is the one nested object, and its
            // key is "supportedOS", not the property name lowercased. The same alias is used for
            // PayloadKey.SupportedOSes, so both places refer to the SupportedOSes branch for their
            // platform data.
            return new IPropertyDescriptor[] {
                new StaticPropertyDescriptor(_typeResolver, static_container, "PayloadType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "payloadtype" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "RequestType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "requesttype" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "DeclarationType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "declarationtype" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "StatusItemType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "statusitemtype" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "CredentialType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "credentialtype" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "SupportedOSes", true, typeof(SupportedOSes), new Attribute[] {new YamlMemberAttribute() { Alias = "supportedOS" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Apply", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "apply" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Content", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "content" }}, true, false, null),
            };
        }
        else if (type == typeof(PayloadKey))
        {
            // One container is created for this call and shared by all sixteen PayloadKey
            // descriptors.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_PayloadKey_b7f77556790e4010972125d355ffae01();
            // Sixteen members, the largest set here. Subkeys is typed PayloadKey[], so keys can
            // nest inside keys to any depth, and each level is resolved again through the array
            // and PayloadKey branches. ValueType is declared as a nullable type, which C# allows
            // only for structs and enums, so this name is not System.ValueType. Default is typed
            // object and Rangelist is typed object[], so neither descriptor names a specific
            // element type.
            return new IPropertyDescriptor[] {
                new StaticPropertyDescriptor(_typeResolver, static_container, "Key", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "key" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Title", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "title" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "SupportedOSes", true, typeof(SupportedOSes), new Attribute[] {new YamlMemberAttribute() { Alias = "supportedOS" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Type", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "type" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Subtype", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "subtype" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "ValueType", true, typeof(ValueType?), new Attribute[] {new YamlMemberAttribute() { Alias = "valuetype" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Presence", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "presence" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Rangelist", true, typeof(object[]), new Attribute[] {new YamlMemberAttribute() { Alias = "rangelist" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Range", true, typeof(Range), new Attribute[] {new YamlMemberAttribute() { Alias = "range" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Default", true, typeof(object), new Attribute[] {new YamlMemberAttribute() { Alias = "default" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Format", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "format" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Repetition", true, typeof(Repetition), new Attribute[] {new YamlMemberAttribute() { Alias = "repetition" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "CombineType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "combinetype" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Content", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "content" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Subkeytype", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "subkeytype" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Subkeys", true, typeof(PayloadKey[]), new Attribute[] {new YamlMemberAttribute() { Alias = "subkeys" }}, true, false, null),
            };
        }
        else if (type == typeof(object[]))
        {
            new System_Object___e1d58afb366847a9a9c95089d6f87a70();
            // A plain object array has no listed members. The same empty result covers the
            // Rangelist member of PayloadKey.
            return new IPropertyDescriptor[] {
            };
        }
        else if (type == typeof(Range))
        {
            // One container is created for this call and shared by both Range descriptors.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_Range_3bf75a3a2890402a9c1c4de1c54e1bd1();
            // Min and Max are typed object, so a range bound is not tied to a number type here.
            // Compare Repetition below, whose Min and Max are int?.
            return new IPropertyDescriptor[] {
                new StaticPropertyDescriptor(_typeResolver, static_container, "Min", true, typeof(object), new Attribute[] {new YamlMemberAttribute() { Alias = "min" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Max", true, typeof(object), new Attribute[] {new YamlMemberAttribute() { Alias = "max" }}, true, false, null),
            };
        }
        else if (type == typeof(Repetition))
        {
            // One container is created for this call and shared by both Repetition descriptors.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_Repetition_3ab78c5523614ca0a3094f656cd165a6();
            // Both bounds are nullable ints, so either bound can be absent. The aliases "min" and
            // "max" are the same as in Range; the parent's key, "range" or "repetition", decides
            // which branch applies.
            return new IPropertyDescriptor[] {
                new StaticPropertyDescriptor(_typeResolver, static_container, "Min", true, typeof(int?), new Attribute[] {new YamlMemberAttribute() { Alias = "min" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Max", true, typeof(int?), new Attribute[] {new YamlMemberAttribute() { Alias = "max" }}, true, false, null),
            };
        }
        else if (type == typeof(SharedIPad))
        {
            // One container is created for this call and shared by the four SharedIPad
            // descriptors.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_SharedIPad_970a2065b4204700911e71183ba5b722();
            // The AllowedScopes key is hyphenated, "allowed-scopes", unlike the plain lowercase
            // aliases elsewhere. SupportedOS uses the same alias for its own AllowedScopes member.
            return new IPropertyDescriptor[] {
                new StaticPropertyDescriptor(_typeResolver, static_container, "Mode", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "mode" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "DeviceChannel", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "devicechannel" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "UserChannel", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "userchannel" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "AllowedScopes", true, typeof(string[]), new Attribute[] {new YamlMemberAttribute() { Alias = "allowed-scopes" }}, true, false, null),
            };
        }
        else if (type == typeof(string[]))
        {
            new System_String___b20c85f3831e4e9980b51ed6a1c14490();
            // A string array has no named members. This branch serves the AllowedScopes and
            // AllowedEnrollments members.
            return new IPropertyDescriptor[] {
            };
        }
        else if (type == typeof(SupportedOS))
        {
            // One container is created for this call and shared by all fifteen SupportedOS
            // descriptors.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_SupportedOS_7ce769306a5a45d9912317d23dec554b();
            // Fifteen members. Most of the flags are bool?, so a missing flag can be told apart
            // from an explicit false. SharedIPad and UserEnrollment lead to their own branches.
            // Two aliases are hyphenated: "always-skippable" and "allowed-enrollments", plus
            // "allowed-scopes".
            return new IPropertyDescriptor[] {
                new StaticPropertyDescriptor(_typeResolver, static_container, "Introduced", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "introduced" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Deprecated", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "deprecated" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Removed", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "removed" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "DeviceChannel", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "devicechannel" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "UserChannel", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "userchannel" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Supervised", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "supervised" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "RequiresDEP", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "requiresdep" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "UserApprovedMDM", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "userapprovedmdm" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "AllowManualInstall", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "allowmanualinstall" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "SharedIPad", true, typeof(SharedIPad), new Attribute[] {new YamlMemberAttribute() { Alias = "sharedipad" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "UserEnrollment", true, typeof(UserEnrollment), new Attribute[] {new YamlMemberAttribute() { Alias = "userenrollment" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "AlwaysSkippable", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "always-skippable" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Multiple", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "multiple" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "AllowedEnrollments", true, typeof(string[]), new Attribute[] {new YamlMemberAttribute() { Alias = "allowed-enrollments" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "AllowedScopes", true, typeof(string[]), new Attribute[] {new YamlMemberAttribute() { Alias = "allowed-scopes" }}, true, false, null),
            };
        }
        else if (type == typeof(SupportedOSes))
        {
            // One container is created for this call and shared by the five platform descriptors.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_SupportedOSes_e168a11da6544efd8a7061525d1e5e8c();
            // Five platforms, each typed SupportedOS. Here the aliases keep the mixed case of the
            // member names ("iOS", "macOS" and so on) instead of being lowercased, so these keys
            // must appear in YAML with exactly that spelling.
            return new IPropertyDescriptor[] {
                new StaticPropertyDescriptor(_typeResolver, static_container, "iOS", true, typeof(SupportedOS), new Attribute[] {new YamlMemberAttribute() { Alias = "iOS" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "macOS", true, typeof(SupportedOS), new Attribute[] {new YamlMemberAttribute() { Alias = "macOS" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "tvOS", true, typeof(SupportedOS), new Attribute[] {new YamlMemberAttribute() { Alias = "tvOS" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "visionOS", true, typeof(SupportedOS), new Attribute[] {new YamlMemberAttribute() { Alias = "visionOS" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "watchOS", true, typeof(SupportedOS), new Attribute[] {new YamlMemberAttribute() { Alias = "watchOS" }}, true, false, null),
            };
        }
        else if (type == typeof(UserEnrollment))
        {
            // One container is created for this call and shared by both UserEnrollment
            // descriptors.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_UserEnrollment_720439d886184d9db41ff38ab0b5be2b();
            // Two string members, aliased "mode" and "behavior". The "mode" key is also used in
            // SharedIPad, and the enclosing key decides which branch applies.
            return new IPropertyDescriptor[] {
                new StaticPropertyDescriptor(_typeResolver, static_container, "Mode", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "mode" }}, true, false, null),
                new StaticPropertyDescriptor(_typeResolver, static_container, "Behavior", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "behavior" }}, true, false, null),
            };
        }

        // Reached for any type not listed above, including derived types and System types such as
        // string. The caller gets an empty collection, not null and not an exception.
        return new List<IPropertyDescriptor>();
    }

    /// <summary>
    /// Finds a single descriptor by C# member name. An exact ordinal comparison is tried first, and
    /// a case-insensitive ordinal comparison only if caseInsensitivePropertyMatching is set. The
    /// comparison is against the member name, not the Alias: "payloadtype" matches PayloadType only
    /// on the case-insensitive pass. If nothing matches, ignoreUnmatched decides between returning
    /// null and throwing. The container argument is ignored.
    /// </summary>
    public IPropertyDescriptor GetProperty(Type type, object container, string name, bool ignoreUnmatched, bool caseInsensitivePropertyMatching)
    {
        // Each type branch either returns a descriptor or falls out of the chain to the shared
        // unmatched handling at the end of the method.
        if (type == typeof(Manifest))
        {
            // This container is built before the name is checked, so it is allocated even when no
            // member matches.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_Manifest_325db25c27d448b3903f4a6f4e048aac();
            // Exact, case-sensitive pass. For example, "Title" returns at once. "title" matches
            // none of these and moves on to the case-insensitive block.
            if (name == "Title") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Title", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "title" }}, true, false, null);
            } else if (name == "Description") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Description", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "description" }}, true, false, null);
            } else if (name == "Payload") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Payload", true, typeof(Payload), new Attribute[] {new YamlMemberAttribute() { Alias = "payload" }}, true, false, null);
            } else if (name == "PayloadKeys") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "PayloadKeys", true, typeof(PayloadKey[]), new Attribute[] {new YamlMemberAttribute() { Alias = "payloadkeys" }}, true, false, null);
            } else if (name == "Notes") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Notes", true, typeof(Note[]), new Attribute[] {new YamlMemberAttribute() { Alias = "notes" }}, true, false, null);
            }
            // Used only when the caller asks for it. With the flag off, "title" skips this block
            // and ends in the unmatched handling, which returns null or throws. If name is null,
            // the exact checks above all fail and name.Equals throws NullReferenceException here.
            if (caseInsensitivePropertyMatching) {
                // OrdinalIgnoreCase compares the whole string, not a prefix. "TITLE" and "title"
                // both return the Title descriptor, but "titles" matches nothing.
                if (name.Equals("Title", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Title", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "title" }}, true, false, null);
                } else if (name.Equals("Description", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Description", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "description" }}, true, false, null);
                } else if (name.Equals("Payload", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Payload", true, typeof(Payload), new Attribute[] {new YamlMemberAttribute() { Alias = "payload" }}, true, false, null);
                } else if (name.Equals("PayloadKeys", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "PayloadKeys", true, typeof(PayloadKey[]), new Attribute[] {new YamlMemberAttribute() { Alias = "payloadkeys" }}, true, false, null);
                } else if (name.Equals("Notes", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Notes", true, typeof(Note[]), new Attribute[] {new YamlMemberAttribute() { Alias = "notes" }}, true, false, null);
                }
            }
        }
        else if (type == typeof(PayloadKey[]))
        {
            // This array type has no members to look up, so every name falls through to the
            // unmatched handling.
            new NORSANEX_Manifests_Serialization_AppleYAML_PayloadKey___93bc207ce0c345bb853c17979c39c581();
        }
        else if (type == typeof(Note[]))
        {
            new NORSANEX_Manifests_Serialization_AppleYAML_Note___0ba56cb007dc40648e615b41b3db942c();
        }
        else if (type == typeof(Note))
        {
            // This container is built before any name is tested.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_Note_b80a20752a6446c4b2e0b9bfb405b4d2();
            // Only "Title" and "Content" match exactly. Any other spelling needs the
            // case-insensitive block below.
            if (name == "Title") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Title", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "title" }}, true, false, null);
            } else if (name == "Content") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Content", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "content" }}, true, false, null);
            }
            // "content" or "CONTENT" resolves to the Content descriptor here once the flag is set.
            if (caseInsensitivePropertyMatching) {
                if (name.Equals("Title", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Title", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "title" }}, true, false, null);
                } else if (name.Equals("Content", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Content", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "content" }}, true, false, null);
                }
            }
        }
        else if (type == typeof(Payload))
        {
            // This container is built before any name is tested.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_Payload_bb86b2d3afd844d09cd5913460476be9();
            // The eight names and descriptors here must stay identical to the Payload entries in
            // GetProperties, down to type and alias.
            if (name == "PayloadType") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "PayloadType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "payloadtype" }}, true, false, null);
            } else if (name == "RequestType") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "RequestType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "requesttype" }}, true, false, null);
            } else if (name == "DeclarationType") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "DeclarationType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "declarationtype" }}, true, false, null);
            } else if (name == "StatusItemType") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "StatusItemType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "statusitemtype" }}, true, false, null);
            } else if (name == "CredentialType") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "CredentialType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "credentialtype" }}, true, false, null);
            } else if (name == "SupportedOSes") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "SupportedOSes", true, typeof(SupportedOSes), new Attribute[] {new YamlMemberAttribute() { Alias = "supportedOS" }}, true, false, null);
            } else if (name == "Apply") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Apply", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "apply" }}, true, false, null);
            } else if (name == "Content") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Content", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "content" }}, true, false, null);
            }
            // The member name SupportedOSes is compared, not its alias. "supportedoses" matches
            // case-insensitively, but "supportedOS" is a different length from "SupportedOSes", so
            // it matches neither pass.
            if (caseInsensitivePropertyMatching) {
                if (name.Equals("PayloadType", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "PayloadType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "payloadtype" }}, true, false, null);
                } else if (name.Equals("RequestType", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "RequestType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "requesttype" }}, true, false, null);
                } else if (name.Equals("DeclarationType", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "DeclarationType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "declarationtype" }}, true, false, null);
                } else if (name.Equals("StatusItemType", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "StatusItemType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "statusitemtype" }}, true, false, null);
                } else if (name.Equals("CredentialType", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "CredentialType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "credentialtype" }}, true, false, null);
                } else if (name.Equals("SupportedOSes", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "SupportedOSes", true, typeof(SupportedOSes), new Attribute[] {new YamlMemberAttribute() { Alias = "supportedOS" }}, true, false, null);
                } else if (name.Equals("Apply", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Apply", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "apply" }}, true, false, null);
                } else if (name.Equals("Content", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Content", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "content" }}, true, false, null);
                }
            }
        }
        else if (type == typeof(PayloadKey))
        {
            // This container is built before any name is tested.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_PayloadKey_b7f77556790e4010972125d355ffae01();
            // Sixteen exact checks in a fixed order. Each returns at its first match, so the order
            // matters only for speed, never for which descriptor is chosen.
            if (name == "Key") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Key", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "key" }}, true, false, null);
            } else if (name == "Title") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Title", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "title" }}, true, false, null);
            } else if (name == "SupportedOSes") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "SupportedOSes", true, typeof(SupportedOSes), new Attribute[] {new YamlMemberAttribute() { Alias = "supportedOS" }}, true, false, null);
            } else if (name == "Type") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Type", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "type" }}, true, false, null);
            } else if (name == "Subtype") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Subtype", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "subtype" }}, true, false, null);
            } else if (name == "ValueType") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "ValueType", true, typeof(ValueType?), new Attribute[] {new YamlMemberAttribute() { Alias = "valuetype" }}, true, false, null);
            } else if (name == "Presence") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Presence", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "presence" }}, true, false, null);
            } else if (name == "Rangelist") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Rangelist", true, typeof(object[]), new Attribute[] {new YamlMemberAttribute() { Alias = "rangelist" }}, true, false, null);
            } else if (name == "Range") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Range", true, typeof(Range), new Attribute[] {new YamlMemberAttribute() { Alias = "range" }}, true, false, null);
            } else if (name == "Default") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Default", true, typeof(object), new Attribute[] {new YamlMemberAttribute() { Alias = "default" }}, true, false, null);
            } else if (name == "Format") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Format", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "format" }}, true, false, null);
            } else if (name == "Repetition") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Repetition", true, typeof(Repetition), new Attribute[] {new YamlMemberAttribute() { Alias = "repetition" }}, true, false, null);
            } else if (name == "CombineType") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "CombineType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "combinetype" }}, true, false, null);
            } else if (name == "Content") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Content", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "content" }}, true, false, null);
            } else if (name == "Subkeytype") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Subkeytype", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "subkeytype" }}, true, false, null);
            } else if (name == "Subkeys") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Subkeys", true, typeof(PayloadKey[]), new Attribute[] {new YamlMemberAttribute() { Alias = "subkeys" }}, true, false, null);
            }
            // Worked example: name "RANGE" with the flag set. The exact pass fails. Here "Key"
            // through "Presence" differ, "Rangelist" has a different length and so differs, and
            // "Range" matches. The Range descriptor is returned, with alias "range" and type
            // Range.
            if (caseInsensitivePropertyMatching) {
                // Every comparison below uses full-string equality, so names that share a prefix,
                // like Range and Rangelist, or Subtype, Subkeytype and Subkeys, cannot be mistaken
                // for one another.
                if (name.Equals("Key", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Key", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "key" }}, true, false, null);
                } else if (name.Equals("Title", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Title", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "title" }}, true, false, null);
                } else if (name.Equals("SupportedOSes", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "SupportedOSes", true, typeof(SupportedOSes), new Attribute[] {new YamlMemberAttribute() { Alias = "supportedOS" }}, true, false, null);
                } else if (name.Equals("Type", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Type", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "type" }}, true, false, null);
                } else if (name.Equals("Subtype", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Subtype", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "subtype" }}, true, false, null);
                } else if (name.Equals("ValueType", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "ValueType", true, typeof(ValueType?), new Attribute[] {new YamlMemberAttribute() { Alias = "valuetype" }}, true, false, null);
                } else if (name.Equals("Presence", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Presence", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "presence" }}, true, false, null);
                } else if (name.Equals("Rangelist", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Rangelist", true, typeof(object[]), new Attribute[] {new YamlMemberAttribute() { Alias = "rangelist" }}, true, false, null);
                } else if (name.Equals("Range", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Range", true, typeof(Range), new Attribute[] {new YamlMemberAttribute() { Alias = "range" }}, true, false, null);
                } else if (name.Equals("Default", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Default", true, typeof(object), new Attribute[] {new YamlMemberAttribute() { Alias = "default" }}, true, false, null);
                } else if (name.Equals("Format", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Format", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "format" }}, true, false, null);
                } else if (name.Equals("Repetition", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Repetition", true, typeof(Repetition), new Attribute[] {new YamlMemberAttribute() { Alias = "repetition" }}, true, false, null);
                } else if (name.Equals("CombineType", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "CombineType", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "combinetype" }}, true, false, null);
                } else if (name.Equals("Content", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Content", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "content" }}, true, false, null);
                } else if (name.Equals("Subkeytype", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Subkeytype", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "subkeytype" }}, true, false, null);
                } else if (name.Equals("Subkeys", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Subkeys", true, typeof(PayloadKey[]), new Attribute[] {new YamlMemberAttribute() { Alias = "subkeys" }}, true, false, null);
                }
            }
        }
        else if (type == typeof(object[]))
        {
            // A plain object array has no members, so the name falls through to the unmatched
            // handling.
            new System_Object___e1d58afb366847a9a9c95089d6f87a70();
        }
        else if (type == typeof(Range))
        {
            // This container is built before any name is tested.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_Range_3bf75a3a2890402a9c1c4de1c54e1bd1();
            // Min and Max here return object-typed descriptors. The matching names in Repetition
            // return int? descriptors, because the branch is chosen by type before the name is
            // looked at.
            if (name == "Min") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Min", true, typeof(object), new Attribute[] {new YamlMemberAttribute() { Alias = "min" }}, true, false, null);
            } else if (name == "Max") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Max", true, typeof(object), new Attribute[] {new YamlMemberAttribute() { Alias = "max" }}, true, false, null);
            }
            // "min" or "MAX" resolves here only with case-insensitive matching on.
            if (caseInsensitivePropertyMatching) {
                if (name.Equals("Min", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Min", true, typeof(object), new Attribute[] {new YamlMemberAttribute() { Alias = "min" }}, true, false, null);
                } else if (name.Equals("Max", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Max", true, typeof(object), new Attribute[] {new YamlMemberAttribute() { Alias = "max" }}, true, false, null);
                }
            }
        }
        else if (type == typeof(Repetition))
        {
            // This container is built before any name is tested.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_Repetition_3ab78c5523614ca0a3094f656cd165a6();
            // Same two names as Range, but typed int?, matching the Repetition entries in
            // GetProperties.
            if (name == "Min") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Min", true, typeof(int?), new Attribute[] {new YamlMemberAttribute() { Alias = "min" }}, true, false, null);
            } else if (name == "Max") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Max", true, typeof(int?), new Attribute[] {new YamlMemberAttribute() { Alias = "max" }}, true, false, null);
            }
            // Case-insensitive fallback for the two bounds, for example "Min" matched from "MIN".
            if (caseInsensitivePropertyMatching) {
                if (name.Equals("Min", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Min", true, typeof(int?), new Attribute[] {new YamlMemberAttribute() { Alias = "min" }}, true, false, null);
                } else if (name.Equals("Max", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Max", true, typeof(int?), new Attribute[] {new YamlMemberAttribute() { Alias = "max" }}, true, false, null);
                }
            }
        }
        else if (type == typeof(SharedIPad))
        {
            // This container is built before any name is tested.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_SharedIPad_970a2065b4204700911e71183ba5b722();
            // AllowedScopes is found by its member name. Its hyphenated alias, "allowed-scopes",
            // is never compared here.
            if (name == "Mode") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Mode", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "mode" }}, true, false, null);
            } else if (name == "DeviceChannel") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "DeviceChannel", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "devicechannel" }}, true, false, null);
            } else if (name == "UserChannel") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "UserChannel", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "userchannel" }}, true, false, null);
            } else if (name == "AllowedScopes") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "AllowedScopes", true, typeof(string[]), new Attribute[] {new YamlMemberAttribute() { Alias = "allowed-scopes" }}, true, false, null);
            }
            // With the flag set, "devicechannel" or "DEVICECHANNEL" returns the DeviceChannel
            // descriptor typed bool?.
            if (caseInsensitivePropertyMatching) {
                if (name.Equals("Mode", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Mode", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "mode" }}, true, false, null);
                } else if (name.Equals("DeviceChannel", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "DeviceChannel", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "devicechannel" }}, true, false, null);
                } else if (name.Equals("UserChannel", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "UserChannel", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "userchannel" }}, true, false, null);
                } else if (name.Equals("AllowedScopes", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "AllowedScopes", true, typeof(string[]), new Attribute[] {new YamlMemberAttribute() { Alias = "allowed-scopes" }}, true, false, null);
                }
            }
        }
        else if (type == typeof(string[]))
        {
            // A string array has no members, so the name falls through to the unmatched handling.
            new System_String___b20c85f3831e4e9980b51ed6a1c14490();
        }
        else if (type == typeof(SupportedOS))
        {
            // This container is built before any name is tested.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_SupportedOS_7ce769306a5a45d9912317d23dec554b();
            // Fifteen exact checks, matching the fifteen SupportedOS entries in GetProperties in
            // both order and content.
            if (name == "Introduced") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Introduced", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "introduced" }}, true, false, null);
            } else if (name == "Deprecated") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Deprecated", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "deprecated" }}, true, false, null);
            } else if (name == "Removed") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Removed", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "removed" }}, true, false, null);
            } else if (name == "DeviceChannel") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "DeviceChannel", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "devicechannel" }}, true, false, null);
            } else if (name == "UserChannel") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "UserChannel", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "userchannel" }}, true, false, null);
            } else if (name == "Supervised") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Supervised", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "supervised" }}, true, false, null);
            } else if (name == "RequiresDEP") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "RequiresDEP", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "requiresdep" }}, true, false, null);
            } else if (name == "UserApprovedMDM") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "UserApprovedMDM", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "userapprovedmdm" }}, true, false, null);
            } else if (name == "AllowManualInstall") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "AllowManualInstall", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "allowmanualinstall" }}, true, false, null);
            } else if (name == "SharedIPad") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "SharedIPad", true, typeof(SharedIPad), new Attribute[] {new YamlMemberAttribute() { Alias = "sharedipad" }}, true, false, null);
            } else if (name == "UserEnrollment") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "UserEnrollment", true, typeof(UserEnrollment), new Attribute[] {new YamlMemberAttribute() { Alias = "userenrollment" }}, true, false, null);
            } else if (name == "AlwaysSkippable") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "AlwaysSkippable", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "always-skippable" }}, true, false, null);
            } else if (name == "Multiple") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Multiple", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "multiple" }}, true, false, null);
            } else if (name == "AllowedEnrollments") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "AllowedEnrollments", true, typeof(string[]), new Attribute[] {new YamlMemberAttribute() { Alias = "allowed-enrollments" }}, true, false, null);
            } else if (name == "AllowedScopes") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "AllowedScopes", true, typeof(string[]), new Attribute[] {new YamlMemberAttribute() { Alias = "allowed-scopes" }}, true, false, null);
            }
            // Acronym casing varies in these member names, as in RequiresDEP and UserApprovedMDM.
            // So "requiresdep" or "userapprovedmdm" resolve only in this block, never in the exact
            // pass.
            if (caseInsensitivePropertyMatching) {
                if (name.Equals("Introduced", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Introduced", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "introduced" }}, true, false, null);
                } else if (name.Equals("Deprecated", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Deprecated", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "deprecated" }}, true, false, null);
                } else if (name.Equals("Removed", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Removed", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "removed" }}, true, false, null);
                } else if (name.Equals("DeviceChannel", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "DeviceChannel", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "devicechannel" }}, true, false, null);
                } else if (name.Equals("UserChannel", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "UserChannel", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "userchannel" }}, true, false, null);
                } else if (name.Equals("Supervised", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Supervised", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "supervised" }}, true, false, null);
                } else if (name.Equals("RequiresDEP", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "RequiresDEP", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "requiresdep" }}, true, false, null);
                } else if (name.Equals("UserApprovedMDM", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "UserApprovedMDM", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "userapprovedmdm" }}, true, false, null);
                } else if (name.Equals("AllowManualInstall", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "AllowManualInstall", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "allowmanualinstall" }}, true, false, null);
                } else if (name.Equals("SharedIPad", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "SharedIPad", true, typeof(SharedIPad), new Attribute[] {new YamlMemberAttribute() { Alias = "sharedipad" }}, true, false, null);
                } else if (name.Equals("UserEnrollment", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "UserEnrollment", true, typeof(UserEnrollment), new Attribute[] {new YamlMemberAttribute() { Alias = "userenrollment" }}, true, false, null);
                } else if (name.Equals("AlwaysSkippable", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "AlwaysSkippable", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "always-skippable" }}, true, false, null);
                } else if (name.Equals("Multiple", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Multiple", true, typeof(bool?), new Attribute[] {new YamlMemberAttribute() { Alias = "multiple" }}, true, false, null);
                } else if (name.Equals("AllowedEnrollments", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "AllowedEnrollments", true, typeof(string[]), new Attribute[] {new YamlMemberAttribute() { Alias = "allowed-enrollments" }}, true, false, null);
                } else if (name.Equals("AllowedScopes", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "AllowedScopes", true, typeof(string[]), new Attribute[] {new YamlMemberAttribute() { Alias = "allowed-scopes" }}, true, false, null);
                }
            }
        }
        else if (type == typeof(SupportedOSes))
        {
            // This container is built before any name is tested.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_SupportedOSes_e168a11da6544efd8a7061525d1e5e8c();
            // Platform names are compared with their mixed case intact. "iOS" matches here, while
            // "ios" or "IOS" need the case-insensitive block.
            if (name == "iOS") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "iOS", true, typeof(SupportedOS), new Attribute[] {new YamlMemberAttribute() { Alias = "iOS" }}, true, false, null);
            } else if (name == "macOS") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "macOS", true, typeof(SupportedOS), new Attribute[] {new YamlMemberAttribute() { Alias = "macOS" }}, true, false, null);
            } else if (name == "tvOS") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "tvOS", true, typeof(SupportedOS), new Attribute[] {new YamlMemberAttribute() { Alias = "tvOS" }}, true, false, null);
            } else if (name == "visionOS") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "visionOS", true, typeof(SupportedOS), new Attribute[] {new YamlMemberAttribute() { Alias = "visionOS" }}, true, false, null);
            } else if (name == "watchOS") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "watchOS", true, typeof(SupportedOS), new Attribute[] {new YamlMemberAttribute() { Alias = "watchOS" }}, true, false, null);
            }
            // For example, "MACOS" with the flag set fails "iOS", matches "macOS" and returns the
            // macOS descriptor typed SupportedOS.
            if (caseInsensitivePropertyMatching) {
                if (name.Equals("iOS", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "iOS", true, typeof(SupportedOS), new Attribute[] {new YamlMemberAttribute() { Alias = "iOS" }}, true, false, null);
                } else if (name.Equals("macOS", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "macOS", true, typeof(SupportedOS), new Attribute[] {new YamlMemberAttribute() { Alias = "macOS" }}, true, false, null);
                } else if (name.Equals("tvOS", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "tvOS", true, typeof(SupportedOS), new Attribute[] {new YamlMemberAttribute() { Alias = "tvOS" }}, true, false, null);
                } else if (name.Equals("visionOS", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "visionOS", true, typeof(SupportedOS), new Attribute[] {new YamlMemberAttribute() { Alias = "visionOS" }}, true, false, null);
                } else if (name.Equals("watchOS", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "watchOS", true, typeof(SupportedOS), new Attribute[] {new YamlMemberAttribute() { Alias = "watchOS" }}, true, false, null);
                }
            }
        }
        else if (type == typeof(UserEnrollment))
        {
            // This container is built before any name is tested.
            var static_container = new NORSANEX_Manifests_Serialization_AppleYAML_UserEnrollment_720439d886184d9db41ff38ab0b5be2b();
            // Only "Mode" and "Behavior" are members. Other names, such as the SharedIPad keys,
            // are not accepted on this type.
            if (name == "Mode") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Mode", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "mode" }}, true, false, null);
            } else if (name == "Behavior") {
                return new StaticPropertyDescriptor(_typeResolver, static_container, "Behavior", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "behavior" }}, true, false, null);
            }
            // Case-insensitive fallback for the two UserEnrollment members, for example "behavior"
            // matched to Behavior.
            if (caseInsensitivePropertyMatching) {
                if (name.Equals("Mode", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Mode", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "mode" }}, true, false, null);
                } else if (name.Equals("Behavior", StringComparison.OrdinalIgnoreCase)) {
                    return new StaticPropertyDescriptor(_typeResolver, static_container, "Behavior", true, typeof(string), new Attribute[] {new YamlMemberAttribute() { Alias = "behavior" }}, true, false, null);
                }
            }
        }

        // Reached by every miss: an unknown type, an array type, or a known type whose name
        // matched on no enabled pass. With ignoreUnmatched set, the caller gets null and must
        // handle a missing descriptor itself.
        if (ignoreUnmatched) {
            return null;
        }
        // Without ignoreUnmatched, any unknown name stops the operation with an
        // ArgumentOutOfRangeException that includes the offending name.
        throw new ArgumentOutOfRangeException("Field or property not valid: " + name);
    }

    /// <summary>
    /// The type argument is not consulted, and the member name comes back unchanged. So no alias or
    /// naming convention changes enum text here: a member spelled macOS stays "macOS".
    /// </summary>
    public string GetEnumName(Type type, string name)
    {
        // don't use Yaml overriding for enum, just use name. e.g., macOS to macos fails with overriding.
        return name;
    }

    /// <summary>
    /// Formats through the value's own ToString. A named enum member gives its member name, a value
    /// with no named member gives its number as text, and a null value throws
    /// NullReferenceException.
    /// </summary>
    public string GetEnumValue(object value)
    {
        // don't use Yaml overriding for enum, just use name. e.g., macOS to macos fails with overriding.
        return value.ToString();
    }
}
