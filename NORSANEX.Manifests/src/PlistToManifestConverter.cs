/*
 * Infers a manifest dictionary from one sampled property list by turning each value's plist type
 * into a key prototype builder. Convert takes the domain from a string PayloadType, maps
 * PayloadDisplayName and PayloadDescription onto the title and description, and sends every other
 * top-level key through the recursive GetKeyPrototypeBuilderForNameAndValue. Array elements are
 * folded together by AddBuildersToArray, which calls MergeDictionaryBuilders for dictionaries that
 * IsCompatibleWith accepts. MergeDictionaryBuilders in turn calls AddBuildersToArray for arrays
 * with the same name, so the two methods recurse into each other. The result is that repeated
 * element shapes in samples collapse into shared prototypes.
 */
using Claunia.PropertyList;

using NORSANEX.Manifests.Builders;

namespace NORSANEX.Manifests
{
    public class PlistToManifestConverter
    {
        /// <summary>
        /// Throws PlistRootIsNotDictionaryException unless the root is an NSDictionary. Title and
        /// description fall back to generated values when the payload lacks usable ones, so the
        /// built manifest always has both.
        /// </summary>
        public static NSDictionary Convert(string domain, NSObject plist, OutputFormat outputFormat)
        {
            if (plist is not NSDictionary plistDictionary)
            {
                throw new PlistRootIsNotDictionaryException();
            }

            string effectiveDomain;
            bool foundTitle = false;
            bool foundDescription = false;

            // A PayloadType that is present but not a string is ignored for the domain, and the
            // domain argument is used instead.
            if (plistDictionary.TryGetValue("PayloadType", out NSObject payloadTypeObject))
            {
                if (payloadTypeObject is NSString payloadType)
                {
                    effectiveDomain = payloadType.ToString();
                }
                else
                {
                    effectiveDomain = domain;
                }
            }
            else
            {
                effectiveDomain = domain;
            }

            var builder = new ManifestBuilder(effectiveDomain);

            foreach (var (key, value) in plistDictionary)
            {
                switch (key)
                {
                    case "PayloadDescription":
                    {
                        if (value is not NSString payloadDescription)
                        {
                            // Continue and break act the same here because nothing follows the
                            // switch. Either way, a non-string PayloadDescription is dropped: it
                            // is neither used as the description nor added as a key prototype.
                            continue;
                        }

                        builder.Description = payloadDescription.ToString();
                        foundDescription = true;
                        break;
                    }

                    case "PayloadDisplayName":
                    {
                        if (value is not NSString payloadDisplayName)
                        {
                            continue;
                        }

                        builder.Title = payloadDisplayName.ToString();
                        foundTitle = true;
                        break;
                    }

                    case "PayloadType":
                    {
                        // PayloadType never becomes a key prototype, even when it is not a string
                        // and so was not used as the domain.
                        continue;
                    }

                    default:
                    {
                        // Every remaining key becomes a prototype. A value of an unsupported plist
                        // type throws UnexpectedTypeException and aborts the whole conversion.
                        var subkeyPrototypeBuilder = GetKeyPrototypeBuilderForNameAndValue(key, value);
                        builder.AddKeyPrototype(subkeyPrototypeBuilder);
                        break;
                    }
                }
            }

            // Example: with PayloadType "a.b.c" and no string PayloadDisplayName, the title
            // becomes "a.b.c".
            if (!foundTitle)
            {
                builder.Title = effectiveDomain;
            }

            if (!foundDescription)
            {
                builder.Description = $"Preferences for bundle ID {effectiveDomain} were automatically generated from a sampled configuration profile.";
            }

            return builder.Build(outputFormat);
        }

        /// <summary>
        /// Chooses a builder from the value's runtime type and recurses into arrays and
        /// dictionaries. Array elements get a null name, while dictionary entries keep their keys.
        /// Any other NSObject subtype throws UnexpectedTypeException.
        /// </summary>
        public static KeyPrototypeBuilder GetKeyPrototypeBuilderForNameAndValue(string? name, NSObject value)
        {
            KeyPrototypeBuilder builder;

            switch (value)
            {
                case NSNumber numberValue:
                {
                    // Numbers are tested as boolean first, then real, and anything else counts as
                    // integer.
                    if (numberValue.isBoolean())
                    {
                        builder = new BooleanKeyPrototypeBuilder();
                    }
                    else if (numberValue.isReal())
                    {
                        builder = new RealKeyPrototypeBuilder();
                    }
                    else
                    {
                        builder = new IntegerKeyPrototypeBuilder();
                    }
                    break;
                }

                case NSString _:    builder = new StringKeyPrototypeBuilder();   break;
                case NSData _:      builder = new DataKeyPrototypeBuilder();     break;
                case NSDate _:      builder = new DateKeyPrototypeBuilder();     break;

                case NSArray arrayValue:
                {
                    var arrayBuilder = new ArrayKeyPrototypeBuilder();

                    // Each element is converted on its own, and the results are then folded into
                    // the empty array builder. For example, [1, 2, "x"] yields one integer
                    // prototype and one string prototype, not three entries.
                    var subkeyBuilders = arrayValue.Select(subkeyValue =>
                        GetKeyPrototypeBuilderForNameAndValue(name: null, subkeyValue)).ToList();

                    AddBuildersToArray(arrayBuilder, subkeyBuilders);

                    builder = arrayBuilder;
                    break;
                }

                case NSDictionary dictValue:
                {
                    var dictionaryBuilder = new DictionaryKeyPrototypeBuilder();

                    var subkeyBuilders = new List<KeyPrototypeBuilder>();

                    foreach (var (subkeyName, subkeyValue) in dictValue)
                    {
                        subkeyBuilders.Add(
                            GetKeyPrototypeBuilderForNameAndValue(subkeyName, subkeyValue));
                    }

                    // Dictionary subkeys are added without merging, because keys inside one plist
                    // dictionary are already distinct.
                    dictionaryBuilder.AddKeyPrototypes(subkeyBuilders);

                    builder = dictionaryBuilder;
                    break;
                }

                default:
                    throw new UnexpectedTypeException();
            }

            // The name is assigned after the branch, so it applies to whichever builder was
            // chosen, including nested ones.
            builder.Name = name;

            return builder;
        }

        /// <summary>
        /// Merges source subkeys into the target by name. A named subkey that collides is merged
        /// only when both sides are dictionaries (recursive merge) or both are arrays (elements
        /// folded in). Any other collision keeps the target and discards the source. Unnamed
        /// subkeys, and subkeys whose name is absent from the target, are appended. The name
        /// mapping is read once, before the loop.
        /// </summary>
        public static void MergeDictionaryBuilders(DictionaryKeyPrototypeBuilder targetBuilder, DictionaryKeyPrototypeBuilder sourceBuilder)
        {
            var mapping = targetBuilder.GetBuilderNameMapping();
            foreach (var sourceSubkeyBuilder in sourceBuilder.SubkeyPrototypeBuilders)
            {
                var sourceSubkeyName = sourceSubkeyBuilder.Name;
                
                if (sourceSubkeyName is not null && 
                    mapping.TryGetValue(sourceSubkeyName, out var collidingTargetSubkeyBuilder))
                {
                    if (collidingTargetSubkeyBuilder as DictionaryKeyPrototypeBuilder is DictionaryKeyPrototypeBuilder targetDictionary &&
                        sourceSubkeyBuilder as DictionaryKeyPrototypeBuilder is DictionaryKeyPrototypeBuilder sourceDictionary)
                    {
                        MergeDictionaryBuilders(targetDictionary, sourceDictionary);
                    }
                    else if (collidingTargetSubkeyBuilder as ArrayKeyPrototypeBuilder is ArrayKeyPrototypeBuilder targetArray &&
                    sourceSubkeyBuilder as ArrayKeyPrototypeBuilder is ArrayKeyPrototypeBuilder sourceArray)
                    {
                        AddBuildersToArray(targetArray, sourceArray.SubkeyPrototypeBuilders);
                    }
                }
                else
                {
                    targetBuilder.AddKeyPrototype(sourceSubkeyBuilder);
                }
            }
        }

        /// <summary>
        /// Folds source element prototypes into an array prototype. Dictionaries merge into the
        /// first compatible dictionary or are appended. Arrays fold into the first nested array,
        /// with no compatibility check. Scalars are added only when no element of the same runtime
        /// type exists yet. Example: a target holding [Integer] plus a source of [Integer, String]
        /// gives [Integer, String].
        /// </summary>
        public static void AddBuildersToArray(ArrayKeyPrototypeBuilder targetArrayBuilder, List<KeyPrototypeBuilder> sourceSubkeyBuilders)
        {
            foreach (var sourceSubkeyBuilder in sourceSubkeyBuilders)
            {
                if (sourceSubkeyBuilder as DictionaryKeyPrototypeBuilder is DictionaryKeyPrototypeBuilder dictionarySubkeyBuilder)
                {
                    // We need to merge the dictionary builder into a compatible dictionary subkey; if one exists.
                    // The first step is to get the array of compatible targets.

                    var compatibleTargetDictionaryBuilders =
                        targetArrayBuilder.SubkeyPrototypeBuilders.Select(builder => builder as DictionaryKeyPrototypeBuilder).OfType<DictionaryKeyPrototypeBuilder>();

                    // Next, we'll check all of the targets. The first one we find 
                    // is the one we'll merge with. If none exist, we'll add 
                    // the source dictionary.
                    DictionaryKeyPrototypeBuilder? mergeTargetDictionaryBuilder = null;
                    // Targets are scanned in their stored order, so the earliest compatible
                    // dictionary wins even if a later one would also match.
                    foreach (var compatibleTargetDictionaryBuilder in compatibleTargetDictionaryBuilders)
                    {
                        if (compatibleTargetDictionaryBuilder.IsCompatibleWith(dictionarySubkeyBuilder))
                        {
                            mergeTargetDictionaryBuilder = compatibleTargetDictionaryBuilder;
                            break;
                        }
                    }

                    // Perform the merge, if necessary
                    if (mergeTargetDictionaryBuilder is not null)
                    {
                        MergeDictionaryBuilders(mergeTargetDictionaryBuilder, dictionarySubkeyBuilder);
                    }
                    else
                    {
                        targetArrayBuilder.AddKeyPrototype(dictionarySubkeyBuilder);
                    }
                }
                else if (sourceSubkeyBuilder as ArrayKeyPrototypeBuilder is ArrayKeyPrototypeBuilder arraySubkeyBuilder)
                {
                    // We'll merge the items into an array in the target builder
                    // if one exists. If none exists, we'll create one for
                    // the source array.

                    var mergeTargetArrayBuilder = targetArrayBuilder.SubkeyPrototypeBuilders
                                                                    .Select(builder => builder as ArrayKeyPrototypeBuilder)
                                                                    .OfType<ArrayKeyPrototypeBuilder>()
                                                                    .FirstOrDefault();


                    if (mergeTargetArrayBuilder is not null)
                    {
                        // This recursion applies the same folding rules one level down, so
                        // differently shaped nested arrays still share a single nested array
                        // prototype.
                        AddBuildersToArray(mergeTargetArrayBuilder, arraySubkeyBuilder.SubkeyPrototypeBuilders);
                    }
                    else
                    {
                        var newArrayBuilder = new ArrayKeyPrototypeBuilder();
                        newArrayBuilder.AddKeyPrototypes(arraySubkeyBuilder.SubkeyPrototypeBuilders);
                        targetArrayBuilder.AddKeyPrototype(newArrayBuilder);
                    }
                }
                else
                {
                    // Skip duplicates
                    var existingBuilderOfSameType = targetArrayBuilder.SubkeyPrototypeBuilders.FirstOrDefault(builder => builder.GetType() == sourceSubkeyBuilder.GetType());

                    // The match is on exact runtime type, so an Integer prototype and a Real
                    // prototype both stay in the array, while a second Integer does not.
                    if (existingBuilderOfSameType is null)
                    {
                        targetArrayBuilder.AddKeyPrototype(sourceSubkeyBuilder);
                    }
                }
            }
        }
    }
}
