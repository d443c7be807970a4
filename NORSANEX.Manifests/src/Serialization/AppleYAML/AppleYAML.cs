/*
 * Reads a YAML manifest into plain classes and converts them into the library's own manifest and
 * key-schema model. YamlDotNet fills Manifest, Payload, PayloadKey, Note, Range and Repetition.
 * ManifestStaticContext tells YamlDotNet which types it may build without reflection, and
 * ValueTypeStringEnumConverter handles the valuetype scalar. Manifest.ToModel then copies the
 * top-level fields and passes the key array to PayloadKey.PayloadKeysToModel. That method walks
 * the key tree recursively and builds one KeySchema per key. A shared stack of the subkey arrays
 * being visited stops self-referencing key trees from recursing without end.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.ObjectFactories;

namespace NORSANEX.Manifests.Serialization.AppleYAML {

    /// <summary>
    /// Reads and writes ValueType through the FromYAMLValue and YAMLValue extension mappings, so
    /// the YAML spelling comes from those methods and not from the enum member names.
    /// </summary>
    public class ValueTypeStringEnumConverter : IYamlTypeConverter {

        public bool Accepts(Type type) {

            // Both the plain enum and its nullable form are claimed, because PayloadKey.ValueType
            // is declared nullable.
            return type == typeof(ValueType?) || type == typeof(ValueType);
        }

        public object ReadYaml(IParser parser, Type type, ObjectDeserializer rootDeserializer) {

            // Consume<Scalar> requires the next event to be a scalar, so a mapping or sequence
            // under valuetype fails here before any lookup.
            var scalar = parser.Consume<Scalar>();

            // FromYAMLValue yields a nullable result; the pattern match treats null, meaning an
            // unknown string, as a failure.
            if (ValueTypeExtensions.FromYAMLValue(scalar.Value) is ValueType result) {

                return result;
            } else {

                // The exception carries the scalar's start and end marks, so the parse error
                // points at the offending text in the document.
                throw new YamlException(scalar.Start, scalar.End, $"Value '{scalar.Value}' not found in enum '{type.Name}'");
            }
        }

        public void WriteYaml(IEmitter emitter, object value, Type type, ObjectSerializer serializer) {

            switch (value) {

            // Emits only when the value is a ValueType whose YAMLValue maps to a string; a null
            // value or an unmapped member falls to the default branch and throws.
            case ValueType valueAsEnum when valueAsEnum.YAMLValue() is string valueAsString:

                emitter.Emit(new YamlDotNet.Core.Events.Scalar(valueAsString)); return;

            default:

                // With a null value the message names "object", because GetType cannot be called
                // on null.
                throw new Exception("Could not emit '" + (value?.GetType().Name ?? "object") + "' to YAML");
            }
        }
    }

    // MARK: -

    [YamlDotNet.Serialization.YamlStaticContext, YamlDotNet.Serialization.YamlSerializable(typeof(Manifest))]
    public partial class ManifestStaticContext : StaticContext {

        /// <summary>
        /// One factory, resolver and inspector per context instance, handed out unchanged by the
        /// getters below.
        /// </summary>
        private readonly StaticObjectFactory _objectFactory;
        private readonly ITypeResolver _typeResolver;
        private readonly ITypeInspector _typeInspector;

        public ManifestStaticContext() {

            _objectFactory = new StaticObjectFactory();
            // The resolver is built around this context and the inspector around the resolver, so
            // this order of construction is required.
            _typeResolver = new StaticTypeResolver(this);
            _typeInspector = new StaticTypeInspector(_typeResolver);
        }

        public override StaticObjectFactory GetFactory() => _objectFactory;
        public override ITypeInspector GetTypeInspector() => _typeInspector;
        public override ITypeResolver GetTypeResolver() => _typeResolver;

        /// <summary>
        /// Whitelist for the static context: each DTO type is accepted in its plain, array,
        /// IEnumerable, List and string-keyed Dictionary forms, and any type not listed returns
        /// false.
        /// </summary>
        public override bool IsKnownType(Type type) {

            if (type == typeof(Manifest)) { return true; }
            if (type == typeof(Manifest[])) { return true; }
            if (type == typeof(System.Collections.Generic.IEnumerable<Manifest>)) { return true; }
            if (type == typeof(System.Collections.Generic.List<Manifest>)) { return true; }
            if (type == typeof(System.Collections.Generic.Dictionary<string, Manifest>)) { return true; }

            if (type == typeof(PayloadKey[])) { return true; }

            if (type == typeof(Note[])) { return true; }

            if (type == typeof(Note)) { return true; }
            if (type == typeof(Note[])) { return true; }
            if (type == typeof(System.Collections.Generic.IEnumerable<Note>)) { return true; }
            if (type == typeof(System.Collections.Generic.List<Note>)) { return true; }
            if (type == typeof(System.Collections.Generic.Dictionary<string, Note>)) { return true; }

            if (type == typeof(Payload)) { return true; }
            if (type == typeof(Payload[])) { return true; }
            if (type == typeof(System.Collections.Generic.IEnumerable<Payload>)) { return true; }
            if (type == typeof(System.Collections.Generic.List<Payload>)) { return true; }
            if (type == typeof(System.Collections.Generic.Dictionary<string, Payload>)) { return true; }

            if (type == typeof(PayloadKey)) { return true; }
            if (type == typeof(PayloadKey[])) { return true; }
            if (type == typeof(System.Collections.Generic.IEnumerable<PayloadKey>)) { return true; }
            if (type == typeof(System.Collections.Generic.List<PayloadKey>)) { return true; }
            if (type == typeof(System.Collections.Generic.Dictionary<string, PayloadKey>)) { return true; }

            // object[] is needed for the untyped rangelist sequence.
            if (type == typeof(object[])) { return true; }

            if (type == typeof(Range)) { return true; }
            if (type == typeof(Range[])) { return true; }
            if (type == typeof(System.Collections.Generic.IEnumerable<Range>)) { return true; }
            if (type == typeof(System.Collections.Generic.List<Range>)) { return true; }
            if (type == typeof(System.Collections.Generic.Dictionary<string, Range>)) { return true; }

            if (type == typeof(Repetition)) { return true; }
            if (type == typeof(Repetition[])) { return true; }
            if (type == typeof(System.Collections.Generic.IEnumerable<Repetition>)) { return true; }
            if (type == typeof(System.Collections.Generic.List<Repetition>)) { return true; }
            if (type == typeof(System.Collections.Generic.Dictionary<string, Repetition>)) { return true; }

            if (type == typeof(SharedIPad)) { return true; }
            if (type == typeof(SharedIPad[])) { return true; }
            if (type == typeof(System.Collections.Generic.IEnumerable<SharedIPad>)) { return true; }
            if (type == typeof(System.Collections.Generic.List<SharedIPad>)) { return true; }
            if (type == typeof(System.Collections.Generic.Dictionary<string, SharedIPad>)) { return true; }

            if (type == typeof(string[])) { return true; }

            if (type == typeof(SupportedOS)) { return true; }
            if (type == typeof(SupportedOS[])) { return true; }
            if (type == typeof(System.Collections.Generic.IEnumerable<SupportedOS>)) { return true; }
            if (type == typeof(System.Collections.Generic.List<SupportedOS>)) { return true; }
            if (type == typeof(System.Collections.Generic.Dictionary<string, SupportedOS>)) { return true; }

            if (type == typeof(SupportedOSes)) { return true; }
            if (type == typeof(SupportedOSes[])) { return true; }
            if (type == typeof(System.Collections.Generic.IEnumerable<SupportedOSes>)) { return true; }
            if (type == typeof(System.Collections.Generic.List<SupportedOSes>)) { return true; }
            if (type == typeof(System.Collections.Generic.Dictionary<string, SupportedOSes>)) { return true; }

            if (type == typeof(UserEnrollment)) { return true; }
            if (type == typeof(UserEnrollment[])) { return true; }
            if (type == typeof(System.Collections.Generic.IEnumerable<UserEnrollment>)) { return true; }
            if (type == typeof(System.Collections.Generic.List<UserEnrollment>)) { return true; }
            if (type == typeof(System.Collections.Generic.Dictionary<string, UserEnrollment>)) { return true; }

            // Dictionary<object, object> is the shape YamlDotNet gives an untyped mapping, for
            // example a mapping under default, min or max.
            if (type == typeof(System.Collections.Generic.Dictionary<object, object>)) { return true; }

            return false;
        }
    }

    // MARK: -

    [YamlDotNet.Serialization.YamlSerializable]
    public class Manifest {

        /// <summary>
        /// Each alias is the exact, case-sensitive YAML key; a key spelled differently in the
        /// document is not bound to the property.
        /// </summary>
        [YamlDotNet.Serialization.YamlMember(Alias = "title")]
        public string? Title { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "description")]
        public string? Description { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "payload")]
        public Payload? Payload { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "payloadkeys")]
        public PayloadKey[]? PayloadKeys { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "notes")]
        public Note[]? Notes { get; set; }

        // MARK: - Convenience

        public NORSANEX.Manifests.Manifest ToModel() {

            // Title and description are copied as they stand, null included.
            var manifest = new NORSANEX.Manifests.Manifest {
                Title = Title,
                Description = Description
            };

            // Only the first note's content is kept; a null or empty notes list leaves the model's
            // note unset.
            if (this.Notes?.FirstOrDefault() is Note note) {

                manifest.Note = note.Content;
            };

            if (this.Payload is Payload payload) {

                // Only payloadtype reaches the model, as its domain; the other payload fields are
                // not read here.
                manifest.Domain = payload.PayloadType;

                // Null is passed as the inherited OS set because the manifest is the root; keys
                // below pass their parent's set instead.
                if (payload.SupportedOSes?.ToModel(null) is NORSANEX.Manifests.SupportedOSes supportedOSes) {

                    manifest.SupportedOSes = supportedOSes;
                }
            }

            if (PayloadKeys is PayloadKey[] payloadKeys) {

                // The manifest itself is the target, so top-level keys become its direct subkeys.
                PayloadKey.PayloadKeysToModel(payloadKeys, manifest);
            }

            return manifest;
        }
    }

    // MARK: -

    [YamlDotNet.Serialization.YamlSerializable]
    public class Note: IEquatable<Note> {

        [YamlDotNet.Serialization.YamlMember(Alias = "title")]
        public string? Title { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "content")]
        public string? Content { get; set; }

        // MARK: - IEquatable

        public bool Equals(Note? other) {

            // Two notes are equal when both title and content match by string equality; a null
            // title equals only another null title.
            if (other == null) { return false; }

            return Title == other.Title && Content == other.Content;
        }
    }

    [YamlDotNet.Serialization.YamlSerializable]
    public class Payload {

        [YamlDotNet.Serialization.YamlMember(Alias = "payloadtype")]
        public string? PayloadType { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "requesttype")]
        public string? RequestType { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "declarationtype")]
        public string? DeclarationType { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "statusitemtype")]
        public string? StatusItemType { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "credentialtype")]
        public string? CredentialType { get; set; }

        /// <summary>
        /// This alias is camel-cased, unlike the all-lowercase aliases around it.
        /// </summary>
        [YamlDotNet.Serialization.YamlMember(Alias = "supportedOS")]
        public SupportedOSes? SupportedOSes { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "apply")]
        public string? Apply { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "content")]
        public string? Content { get; set; }
    }

    [YamlDotNet.Serialization.YamlSerializable]
    public class PayloadKey {

        [YamlDotNet.Serialization.YamlMember(Alias = "key")]
        public string? Key { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "title")]
        public string? Title { get; set; }

        /// <summary>
        /// Defaults to an empty string, which MapYAMLTypeToModel maps to no data type; such a key
        /// still gets a name, title and description but no typed values.
        /// </summary>
        [YamlDotNet.Serialization.YamlMember(Alias = "type")]
        public string Type { get; set; } = "";

        [YamlDotNet.Serialization.YamlMember(Alias = "supportedOS")]
        public SupportedOSes? SupportedOSes { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "subtype")]
        public string? Subtype { get; set; }

        /// <summary>
        /// Read through ValueTypeStringEnumConverter; an unknown string fails the whole parse.
        /// </summary>
        [YamlDotNet.Serialization.YamlMember(Alias = "valuetype")]
        public ValueType? ValueType { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "presence")]
        public string? Presence { get; set; }

        /// <summary>
        /// Items stay untyped here; only string items survive conversion to the key's data type.
        /// </summary>
        [YamlDotNet.Serialization.YamlMember(Alias = "rangelist")]
        public object[]? Rangelist { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "range")]
        public Range? Range { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "default")]
        public object? Default { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "format")]
        public string? Format { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "repetition")]
        public Repetition? Repetition { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "combinetype")]
        public string? CombineType { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "content")]
        public string? Content { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "subkeytype")]
        public string? Subkeytype { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "subkeys")]
        public PayloadKey[]? Subkeys { get; set; }

        // MARK: - Convenience

        public PayloadKey ShallowCopy() {
            
            // MemberwiseClone copies member references, so the copy shares arrays such as Subkeys
            // and objects such as Range with the source; only reassigned properties diverge.
            return (PayloadKey) MemberwiseClone();
        }

        /// <summary>
        /// The stack is seeded with the top-level array, so a subkey that points back at the root
        /// already counts one visit.
        /// </summary>
        public static void PayloadKeysToModel(PayloadKey[] sources, KeySchemaBase target) {

            AddPayloadKeyElements(target, sources, new([sources]));
        }

        private enum PayloadKeyAddingResult { Success, RecursionStopped }

        /// <summary>
        /// A subkey array may be entered while it is already on the stack at most once. For
        /// example, root R is on the stack; a key in R whose subkeys are R finds a count of 1,
        /// which is within the limit, so R is pushed again. One level deeper the count is 2, and
        /// the subkeys are skipped.
        /// </summary>
        static private readonly int MaxReferenceRecursion = 1;

        /// <summary>
        /// Every key is tried even after one fails. RecursionStopped is returned only if some key
        /// failed and the target then holds no subkeys. A null Subkeys collection compares unequal
        /// to 0, so it reports Success.
        /// </summary>
        static private PayloadKeyAddingResult AddPayloadKeyElements(KeySchemaBase target, PayloadKey[] yamlPayloadKeys, Stack<PayloadKey[]> subkeyCollectionStack) {

            bool hasFailed = false;

            foreach (var yamlPayloadKey in yamlPayloadKeys) {

                var result = AddPayloadKeyElement(target, yamlPayloadKey, subkeyCollectionStack);
                hasFailed = hasFailed || result != PayloadKeyAddingResult.Success;
            }

            if (hasFailed && target.Subkeys?.Count == 0) {

                return PayloadKeyAddingResult.RecursionStopped;
            }

            return PayloadKeyAddingResult.Success;
        }

        static private PayloadKeyAddingResult AddPayloadKeyElement(KeySchemaBase target,
            PayloadKey yamlPayloadKey, Stack<PayloadKey[]> subkeyCollectionStack)
        {
            // Name, title and description are set for every key, whatever its type.
            var subkey = new KeySchema {
                Name = yamlPayloadKey.Key,
                Title = yamlPayloadKey.Title,
                Description = yamlPayloadKey.Content
            };

            // Default, range list, format and range are handled only when the type string maps to
            // a known data type; otherwise they are all ignored.
            if (yamlPayloadKey.Type is string yamlTypeString && MapYAMLTypeToModel(yamlTypeString) is KeySchema.DataTypes subkeyDataType) {
                subkey.DataType = subkeyDataType;

                // A default that cannot be converted to the key's type is dropped, not kept raw.
                if (yamlPayloadKey.Default is object yamlDefaultObject
                    && GetFrameworkObjectFromYAML(yamlDefaultObject, subkeyDataType) is object frameworkDefaultObject)
                {
                    subkey.DefaultValue = frameworkDefaultObject;
                }

                if (yamlPayloadKey.Rangelist is object[] yamlRangelist) {

                    // Unconvertible items are skipped. For an integer key, a list of "1", "x" and
                    // "3" becomes 1 and 3 as longs.
                    var rangelistBuilder = ImmutableArray.CreateBuilder<object>();

                    foreach (var yamlItem in yamlRangelist) {

                        if (GetFrameworkObjectFromYAML(yamlItem, subkeyDataType) is object frameworkRangelistItem) {

                            rangelistBuilder.Add(frameworkRangelistItem);
                        }
                    }
                    // If no item converts, RangeList stays unset rather than becoming an empty
                    // list.
                    if (rangelistBuilder.Count() > 0) {

                        subkey.RangeList = rangelistBuilder.ToImmutable();
                    }
                }

                // Don't set format for NESTING, otherwise the preferences won't display the subkey properly

                if (subkeyDataType == KeySchema.DataTypes.String) {

                    // Sources are tried in a fixed order: an explicit format wins, then valuetype,
                    // then subtype, and only the first one present is used.
                    if (yamlPayloadKey.Format is string format) {

                        subkey.Format = format;

                    } else if (yamlPayloadKey.ValueType is ValueType valueType) {

                        switch (valueType) {

                        case AppleYAML.ValueType.Email:

                            // Accepts text with exactly one @ and something on each side of it.
                            subkey.Format = "^[^@]+@[^@]+$";
                                break;

                        case AppleYAML.ValueType.Localtime:

                            // A date, a T, then a time, with no zone suffix allowed.
                            subkey.Format = @"^\d\d\d\d-[01]\d-[0-3]\dT[0-2]\d:[0-5]\d:[0-5]\d$";
                            break;

                        case AppleYAML.ValueType.Timestamp:

                            // The same shape as localtime but with a required Z or a four-digit
                            // signed offset.
                            subkey.Format = @"^\d\d\d\d-[01]\d-[0-3]\dT[0-2]\d:[0-5]\d:[0-5]\d(Z|[\+\-]\d{4})$";
                            break;

                        case AppleYAML.ValueType.URL:

                            // Only http and https schemes, followed by at least one character.
                            subkey.Format = @"^https?://.+$";
                            break;

                        case AppleYAML.ValueType.UUID:

                            // Five groups of letters and digits in the 8-4-4-4-12 pattern, joined
                            // by hyphens.
                            subkey.Format = @"^[0-9A-Za-z]{8}-[0-9A-Za-z]{4}-[0-9A-Za-z]{4}-[0-9A-Za-z]{4}-[0-9A-Za-z]{12}$";
                            break;

                        // Other value types leave Format unset.
                        default:

                            break;
                        }
                    } else if (yamlPayloadKey.Subtype is string subType) {

                        // Only these two subtype tags set a format, reusing the valuetype
                        // patterns; any other subtype is ignored.
                        switch (subType) {

                        case "<email>":

                            subkey.Format = "^[^@]+@[^@]+$";
                            break;

                        case "<url>":

                            subkey.Format = @"^https?://.+$";
                            break;

                        default:

                            break;
                        }
                    }
                }

                // Min and max are converted separately, so one can be set while the other fails
                // and stays unset.
                if (yamlPayloadKey.Range is Range yamlRange) {

                    if (yamlRange.Min is object yamlMin && GetFrameworkObjectFromYAML(yamlMin, subkeyDataType) is object frameworkMin) {

                        subkey.RangeMin = frameworkMin;
                    }
                    if (yamlRange.Max is object yamlMax && GetFrameworkObjectFromYAML(yamlMax, subkeyDataType) is object frameworkMax) {

                        subkey.RangeMax = frameworkMax;
                    }
                }
            }

            // Only the exact string "required" sets a requirement; any other presence value leaves
            // the model's default.
            if (yamlPayloadKey.Presence is string presence && presence == "required") {

                subkey.Requirement = KeySchema.RequirementType.Always;
            }

            // A key without its own OS list shares the parent's object, and a list of its own is
            // resolved against the parent's.
            subkey.SupportedOSes = yamlPayloadKey.SupportedOSes?.ToModel(target.SupportedOSes) ?? target.SupportedOSes;

            // The == inside the lambda compares array references, not contents. When the limit is
            // reached, the subkeys are skipped and the key is still added without them.
            if (yamlPayloadKey.Subkeys is PayloadKey[] yamlSubkeys
                && subkeyCollectionStack.Where(collection => collection == yamlSubkeys).Count() <= MaxReferenceRecursion)
            {
                // The push before recursing and the pop after it keep the stack equal to the
                // current path, so sibling branches do not count against each other.
                subkeyCollectionStack.Push(yamlSubkeys);
                bool hasFailed = false;

                if (subkey.DataType == KeySchema.DataTypes.Dictionary && AreSubkeysCustomDictionary(yamlSubkeys)) {

                    // The rewritten two-element array is not pushed, but the pushed original still
                    // guards recursion, and the shallow copy shares its Subkeys reference.
                    var modifiedYamlSubkeys = SubkeysForCustomDictionary(subkey, yamlSubkeys);
                    hasFailed = AddPayloadKeyElements(subkey, modifiedYamlSubkeys, subkeyCollectionStack) != PayloadKeyAddingResult.Success;

                } else {

                    hasFailed = AddPayloadKeyElements(subkey, yamlSubkeys, subkeyCollectionStack) != PayloadKeyAddingResult.Success;
                }

                subkeyCollectionStack.Pop();

                // A failed array or dictionary is left out of the target, which can empty the
                // parent and make it fail in turn; other types are added despite a failure.
                if (hasFailed && subkey.DataType is KeySchema.DataTypes subkeyType
                    && (subkeyType == KeySchema.DataTypes.Array || subkeyType == KeySchema.DataTypes.Dictionary))
                {
                    return PayloadKeyAddingResult.RecursionStopped;
                }
            }

            target.AddSubkey(subkey);
            return PayloadKeyAddingResult.Success;
        }

        /// <summary>
        /// Turns a dictionary's single ANY key into a {{key}}/{{value}} pair. The caller guarantees
        /// exactly one element, so First cannot throw.
        /// </summary>
        static private PayloadKey[] SubkeysForCustomDictionary(KeySchema subkey, PayloadKey[] yamlPayloadKeys) {

            var yamlPayloadKey = yamlPayloadKeys.First();

            // The key side is always a string and copies only presence and repetition from the ANY
            // entry.
            var yamlSubkeyKeyPayloadKey = new PayloadKey {
                Content = "",
                Key = "{{key}}",
                Type = "<string>",
                Presence = yamlPayloadKey.Presence,
                Repetition = yamlPayloadKey.Repetition
            };

            // The value side is the ANY entry under a new name. For example, an ANY of type
            // <integer> yields a string {{key}} and an integer {{value}}.
            var yamlSubkeyValuePayloadKey = yamlPayloadKey.ShallowCopy();
            yamlSubkeyValuePayloadKey.Key = "{{value}}";

            return [yamlSubkeyKeyPayloadKey, yamlSubkeyValuePayloadKey];
        }

        static private KeySchema.DataTypes? MapYAMLTypeToModel(string yamlType) {

            // Matching is exact and case-sensitive on the angle-bracketed names; any other string
            // yields null.
            return yamlType switch {
                "<array>" => KeySchema.DataTypes.Array,
                "<boolean>" => KeySchema.DataTypes.Boolean,
                "<data>" => KeySchema.DataTypes.Data,
                "<date>" => KeySchema.DataTypes.Date,
                "<dictionary>" => KeySchema.DataTypes.Dictionary,
                "<integer>" => KeySchema.DataTypes.Integer,
                "<real>" => KeySchema.DataTypes.Real,
                "<string>" => KeySchema.DataTypes.String,
                _ => null,
            };
        }

        /// <summary>
        /// Only strings convert; any other object, such as a mapping, yields null. Data, array and
        /// dictionary types also yield null.
        /// </summary>
        static private object? GetFrameworkObjectFromYAML(object yamlObject, KeySchema.DataTypes supposedType) {

            if (yamlObject is string yamlString) {

                switch (supposedType) {

                case KeySchema.DataTypes.Boolean:

                    // Only lowercase "true" and "false" are recognised; other spellings yield
                    // null.
                    if (yamlString == "false") { return false; }
                    if (yamlString == "true") { return true; }
                    break;

                case KeySchema.DataTypes.Date:

                // Two layouts are tried: an ISO-style T separator with an optional zone marker
                // (K), or a space-separated form with an offset. A parse failure is caught and
                // yields null.
                try {
                        return DateTime.ParseExact(yamlString,
                            ["yyyy-MM-dd'T'HH:mm:ssK", "yyyy-MM-dd HH:mm:ss zzz"],
                            CultureInfo.InvariantCulture, DateTimeStyles.None);

                    } catch {

                        break;
                    }

                case KeySchema.DataTypes.Integer:

                    // YAML numbers are culture-free, so the invariant culture reads them.
                    if (long.TryParse(yamlString, CultureInfo.InvariantCulture, out long lResult)) {

                        return lResult;
                    }
                    break;

                case KeySchema.DataTypes.Real:

                    // The invariant culture here too, so 1.5 stays 1.5 under comma decimals.
                    if (double.TryParse(yamlString, CultureInfo.InvariantCulture, out double dResult)) {

                        return dResult;
                    }
                    break;

                case KeySchema.DataTypes.String:

                    // Strings pass through unchanged, so any string is a valid value for a string
                    // key.
                    return yamlString;
                }
            }

            return null;
        }

        static private bool AreSubkeysCustomDictionary(PayloadKey[] subkeys) {

            // Exactly one subkey, named literally ANY, marks a dictionary whose key names are
            // free-form.
            if (subkeys.Length != 1) { return false; }

            return subkeys.First().Key == "ANY";
        }
    }

    [YamlDotNet.Serialization.YamlSerializable]
    public class Range {

        [YamlDotNet.Serialization.YamlMember(Alias = "min")]
        public object? Min { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "max")]
        public object? Max { get; set; }
    }

    [YamlDotNet.Serialization.YamlSerializable]
    public class Repetition {

        [YamlDotNet.Serialization.YamlMember(Alias = "min")]
        public int? Min { get; set; }

        [YamlDotNet.Serialization.YamlMember(Alias = "max")]
        public int? Max { get; set; }
    }
}
