/*
 * Converts a JSON-schema-style manifest into a pfm property-list dictionary. Convert fills a
 * template from ManifestBuilder.GetPFMTemplate with title, description, domain, subkeys and a
 * modification time. Each property passes through AddPropertyAsSubkey, which resolves a plist
 * type, copies metadata and constraints into pfm_ keys, and recurses through AddItemsAsSubkey for
 * array items and AddPropertiesAsSubkeys for object properties. JSON values such as defaults,
 * enums and bounds go through GetNSObjectFromJsonElement. That method returns null when the JSON
 * kind does not fit the resolved type, so mismatched values are dropped without error.
 */
using System.Text.Json;

using Claunia.PropertyList;

using NORSANEX.Manifests.RenlemexJSON;

namespace NORSANEX.Manifests
{
    public class RenlemexJSONToProfileCreatorPFMConverter
    {
        /// <summary>
        /// Every PlistType member has a case. The empty string is reached only for a value outside
        /// the enum.
        /// </summary>
        static string PlistTypeString(PlistType plistType)
        {
            switch (plistType)
            {
                case PlistType.Array:       return "array";
                case PlistType.Boolean:     return "boolean";
                case PlistType.Date:        return "date";
                case PlistType.Data:        return "data";
                case PlistType.Dictionary:  return "dictionary";
                case PlistType.Integer:     return "integer";
                case PlistType.Real:        return "real";
                case PlistType.String:      return "string";
            }

            return "";
        }

        /// <summary>
        /// Maps JSON schema type names: "object" becomes Dictionary and "number" becomes Real. No
        /// name maps to Date or Data. Unknown names, including "null", return null.
        /// </summary>
        static PlistType? MapRenlemexTypeToPlist(string renlemexType)
        {
            switch (renlemexType)
            {
                case "array":   return PlistType.Array;
                case "boolean": return PlistType.Boolean;
                case "object":  return PlistType.Dictionary;
                case "integer": return PlistType.Integer;
                case "number":  return PlistType.Real;
                case "string":  return PlistType.String;
            }

            return null;
        }

        /// <summary>
        /// Title and description are optional, but pfm_domain is always written from the argument.
        /// pfm_last_modified uses the local current time.
        /// </summary>
        public static NSDictionary Convert(RenlemexJSON.Manifest renlemexManifest, string domain)
        {
            var pfmContent = ManifestBuilder.GetPFMTemplate();

            if (renlemexManifest.Title is string title)
            {
                pfmContent.Add("pfm_title", title);
            }

            if (renlemexManifest.Description is string description)
            {
                pfmContent.Add("pfm_description", description);
            }

            pfmContent.Add("pfm_domain", domain);

            // Without Properties, this method adds no subkeys.
            if (renlemexManifest.Properties is Dictionary<string,Property> properties)
            {
                AddPropertiesAsSubkeys(pfmContent, properties);
            }

            pfmContent.Add("pfm_last_modified", DateTime.Now);
            
            return pfmContent;
        }

        /// <summary>
        /// Collects one subkey per property that resolves to a type, in dictionary order. If
        /// pfm_subkeys already holds an NSArray, the new entries are appended to it; otherwise the
        /// key is set to the new array. Nothing is written when no property produced a subkey.
        /// </summary>
        static void AddPropertiesAsSubkeys(NSDictionary pfmElement, Dictionary<string, Property> properties)
        {
            var subkeys = new NSArray();
            foreach (var (propertyName, property) in properties)
            {
                AddPropertyAsSubkey(property, propertyName, subkeys);
            }

            if (subkeys.Count > 0)
            {
                if (pfmElement.TryGetValue("pfm_subkeys", out NSObject subkeysObject))
                {
                    if (subkeysObject as NSArray is NSArray subkeysArray) 
                    {
                        subkeysArray.AddObjects(subkeys);
                        return;
                    }
                }

                pfmElement["pfm_subkeys"] = subkeys;
            }
        }

        /// <summary>
        /// Handles an array's single items schema the same way. The entry gets no pfm_name because
        /// array elements are unnamed.
        /// </summary>
        static void AddItemsAsSubkey(NSDictionary pfmElement, Property items)
        {
            var subkeys = new NSArray();
            AddPropertyAsSubkey(items, null, subkeys);

            if (subkeys.Count > 0)
            {
                if (pfmElement.TryGetValue("pfm_subkeys", out NSObject subkeysObject))
                {
                    if (subkeysObject as NSArray is NSArray subkeysArray) 
                    {
                        subkeysArray.AddObjects(subkeys);
                        return;
                    }
                }

                pfmElement["pfm_subkeys"] = subkeys;
            }
        }

        /// <summary>
        /// Builds one pfm subkey dictionary and appends it to the given array. Properties without
        /// resolvable type information are skipped entirely, together with their children.
        /// </summary>
        static void AddPropertyAsSubkey(Property property, string? propertyName, NSArray subkeys)
        {
            var propertyToParse = property;
            PlistType propertyType;
            // Type resolution order is: an explicit mappable type, then the first anyOf entry
            // whose type is neither null nor "null", then the presence of Properties. If that
            // first anyOf type is unmappable, later anyOf entries are not tried.
            if (property.Type is string typeName &&
                MapRenlemexTypeToPlist(typeName) is PlistType plistType)
            {
                propertyType = plistType;
            }
            else if (property.AnyOf is IList<Property> anyOfTypes &&
                     anyOfTypes.FirstOrDefault(testedProperty => testedProperty.Type != "null" && testedProperty.Type != null) is Property firstNonNullProperty &&
                     firstNonNullProperty.Type is string anyOfType &&
                     MapRenlemexTypeToPlist(anyOfType) is PlistType anyOfPlistType)
            {
                propertyType = anyOfPlistType;
                // Example: anyOf [{type:"null"},{type:"string"}] resolves to String, and
                // constraints are then read from the string branch. Title, description and links
                // are still read from the outer property.
                propertyToParse = firstNonNullProperty;
            }
            else if (property.Properties is not null)
            {
                // A schema with nested properties but no type is treated as a dictionary.
                propertyType = PlistType.Dictionary;
            }
            else
            {
                // If the spec has no type information, we cannot determine it; skip.
                return;
            }
            
            var pfmProperty = new NSDictionary();

            pfmProperty.Add("pfm_type", PlistTypeString(propertyType));

            if (propertyName is string name)
            {
                pfmProperty.Add("pfm_name", name);
            }

            if (property.Title is string title)
            {
                pfmProperty.Add("pfm_title", title);
            }

            if (property.Description is string description)
            {
                pfmProperty.Add("pfm_description", description);
            }

            // A default whose JSON kind does not fit the resolved type, such as a string default
            // on an integer, is left out.
            if (propertyToParse.Default is JsonElement defaultElement)
            {
                if (GetNSObjectFromJsonElement(defaultElement, propertyType) is NSObject defaultValue)
                {
                    pfmProperty.Add("pfm_default", defaultValue);
                }
            }

            // Declared outside the enum block because the enum-title check further down compares
            // its count. It stays empty when there is no Enum.
            var enumValues = new NSArray();

            if (propertyToParse.Enum is IList<object> enumArray)
            {
                foreach (object enumValue in enumArray)
                {
                    if (enumValue is JsonElement jsonEnum)
                    {
                        if (GetNSObjectFromJsonElement(jsonEnum, propertyType) is NSObject enumObject)
                        {
                            enumValues.Add(enumObject);
                        }
                    }
                }

                // pfm_range_list is written only when at least one enum value converted
                // successfully.
                if (enumValues.Count() > 0)
                {
                    pfmProperty.Add("pfm_range_list", enumValues); 
                }
            }

            // Bounds are kept only for Integer and Real. For Integer, a fractional bound such as
            // 1.5 fails both integer parses and is dropped.
            if (propertyToParse.Minimum is JsonElement minimum)
            {
                if (GetNSObjectFromJsonElement(minimum, propertyType) is NSObject minimumValue)
                {
                    if (propertyType == PlistType.Integer || 
                        propertyType == PlistType.Real)
                    {
                        pfmProperty.Add("pfm_range_min", minimumValue);
                    }
                }
            }

            if (propertyToParse.Maximum is JsonElement maximum)
            {
                if (GetNSObjectFromJsonElement(maximum, propertyType) is NSObject maximumValue)
                {
                    if (propertyType == PlistType.Integer || 
                        propertyType == PlistType.Real)
                    {
                        pfmProperty.Add("pfm_range_max", maximumValue);
                    }
                }
            }

            // The length and item-count limits reuse pfm_range_min and pfm_range_max. Each limit
            // is guarded by a different type (numeric, String, Array), so at most one pair is ever
            // written and the keys are not added twice.
            if (propertyToParse.MinLength is int minLength)
            {
                if (propertyType == PlistType.String)
                {
                    pfmProperty.Add("pfm_range_min", new NSNumber(minLength));
                }
            }

            if (propertyToParse.MaxLength is int maxLength)
            {
                if (propertyType == PlistType.String)
                {
                    pfmProperty.Add("pfm_range_max", new NSNumber(maxLength));
                }
            }

            if (propertyToParse.MinItems is int minItems)
            {
                if (propertyType == PlistType.Array)
                {
                    pfmProperty.Add("pfm_range_min", new NSNumber(minItems));
                }
            }

            if (propertyToParse.MaxItems is int maxItems)
            {
                if (propertyType == PlistType.Array)
                {
                    pfmProperty.Add("pfm_range_max", new NSNumber(maxItems));
                }
            }

            // Pattern is kept only for strings and is stored as pfm_format.
            if (propertyToParse.Pattern is string pattern)
            {
                if (propertyType == PlistType.String)
                {
                    pfmProperty.Add("pfm_format", new NSString(pattern));
                }
            }

            if (propertyToParse.Options is not null)
            {
                if (propertyToParse.Options?.EnumTitles is IList<object> enumTitles)
                {
                    var enumTitlesArray = new NSArray();

                    foreach (object enumValue in enumTitles)
                    {
                        if (enumValue is JsonElement jsonEnumTitle)
                        {
                            if (GetNSObjectFromJsonElement(jsonEnumTitle, PlistType.String) is NSObject enumTitleObject)
                            {
                                enumTitlesArray.Add(enumTitleObject);
                            }
                        }
                    }

                    // Titles pair with enum values by position, so they are written only when both
                    // counts match and are nonzero. Example: three enum values and three titles
                    // are kept, but if one enum value fails to convert, the counts are 2 and 3 and
                    // no titles are written.
                    if (enumTitlesArray.Count == enumValues.Count && 
                        enumTitlesArray.Count != 0)
                    {
                        pfmProperty.Add("pfm_range_list_titles", enumTitlesArray);
                    }
                }

                if (propertyToParse.Options?.InputAttributes?.Placeholder is string placeholder)
                {
                    pfmProperty.Add("pfm_value_placeholder", placeholder);
                }
            }

            if (property.Links is not null)
            {
                // The first link whose Rel is exactly "Documentation" supplies
                // pfm_documentation_url; the comparison is case-sensitive.
                var documentationLink = property.Links.FirstOrDefault(link => link.Rel == "Documentation");
                if (documentationLink is not null)
                {
                    pfmProperty.Add("pfm_documentation_url", documentationLink.Href);
                }
            }

            // Nested schemas are attached under this entry's own pfm_subkeys. Types other than
            // Array and Dictionary get no children.
            switch (propertyType)
            {
                case PlistType.Array:
                {
                    if (propertyToParse.Items is Property items)
                    {
                        AddItemsAsSubkey(pfmProperty, items);
                    }
                    break;
                }
                case PlistType.Dictionary:
                {
                    if (propertyToParse.Properties is Dictionary<string,Property> dictProperties)
                    {
                        AddPropertiesAsSubkeys(pfmProperty, dictProperties);
                    }
                    break;
                }
            }

            // The entry is appended only after its children are attached, so the parent array
            // receives a complete subkey.
            subkeys.Add(pfmProperty);
        }

        /// <summary>
        /// Returns null for Array, Dictionary, Date and Data, and for any JSON kind that does not
        /// match the supposed type. Callers rely on that null to skip the value.
        /// </summary>
        static NSObject? GetNSObjectFromJsonElement(JsonElement jsonElement, PlistType supposedType)
        {
            switch (supposedType)
            {
                case PlistType.Boolean:
                {
                    return jsonElement.ValueKind switch
                    {
                        JsonValueKind.False => NSObject.Wrap(false),
                        JsonValueKind.True  => NSObject.Wrap(true),
                        _                   => null,
                    };
                }

                case PlistType.Integer:
                {
                    // Try to parse as a plist-compatible integer
                    if (jsonElement.ValueKind == JsonValueKind.Number)
                    {
                        // Int64 is tried first, then UInt64. For example, 18446744073709551615
                        // fails Int64 but passes UInt64, while a negative value beyond the Int64
                        // range fails both and yields null.
                        if (jsonElement.TryGetInt64(out long number))
                        {
                            return new NSNumber(number);
                        }
                        else if (jsonElement.TryGetUInt64(out ulong bigNumber))
                        {
                            return new NSNumber(bigNumber);
                        }
                    }

                    break;
                }

                case PlistType.Real:
                {
                    // Try to parse as a double
                    if (jsonElement.ValueKind == JsonValueKind.Number && jsonElement.TryGetDouble(out double number))
                    {
                        return new NSNumber(number);
                    }

                    break;
                }

                case PlistType.String:
                {
                    // Try to parse as a string
                    if (jsonElement.ValueKind == JsonValueKind.String)
                    {
                        // Any exception from reading or wrapping the string is swallowed, and the
                        // method returns null.
                        try
                        {
                            return NSObject.Wrap(jsonElement.GetString()!);
                        }
                        catch
                        {
                        }

                        break;
                    }

                    break;
                }
            }

            return null;
        }

        /// <summary>
        /// Date and Data are used only by PlistTypeString. MapRenlemexTypeToPlist never produces
        /// them.
        /// </summary>
        private enum PlistType
        {
            Array,
            Boolean,
            Date,
            Data,
            Dictionary,
            Integer,
            Real,
            String,
        }
    }
}
