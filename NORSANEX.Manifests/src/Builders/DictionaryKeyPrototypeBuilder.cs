using System.Collections.Generic;

namespace NORSANEX.Manifests.Builders
{
	/// <summary>
	/// Responsible for creating an exportable <c>&lt;dictionary&gt;</c> entry for a <c>PayloadKeys</c> Manifest
	/// </summary>
	public class DictionaryKeyPrototypeBuilder : ContainerKeyPrototypeBuilder
	{
		protected override string PFMTypeString => "dictionary";

		/// <summary>
		/// Answers whether the provided <paramref name="otherBuilder"/> is compatible with this one.
		/// </summary>
		/// <param name="otherBuilder">
		/// A <see cref="KeyPrototypeBuilder"/>
		/// </param>
		/// <returns>
		/// <c>true</c> if <paramref name="otherBuilder"/> is compatible with this one, otherwise <c>false</c>
		/// </returns>
		internal bool IsCompatibleWith(KeyPrototypeBuilder? otherBuilder)
		{
			// A null or non-dictionary builder is never compatible, whatever its subkeys.
			if (otherBuilder is not DictionaryKeyPrototypeBuilder typedBuilder)
			{
				return false;
			}

			// The lookup is built from this builder's subkeys, and each subkey of the other
			// builder is checked against it.
			var builderNameMapping = GetBuilderNameMapping();
			foreach (var subkeyBuilder in typedBuilder.SubkeyPrototypeBuilders)
			{
				// A subkey of the other builder with no name cannot be matched, so the whole
				// comparison fails.
				if ((subkeyBuilder.Name) is string name)
				{
					// Names found in only one of the two builders are allowed; only subkeys that
					// share a name are compared.
					if (builderNameMapping.TryGetValue(name, out var matchingOtherKeyBuilder))
						{
						// The check recurses into nested dictionaries, so nested subkeys that
						// share a name must match at every depth.
						if(matchingOtherKeyBuilder is DictionaryKeyPrototypeBuilder typedSubkeyBuilder)
						{
							// if the matching builder is also a dictionary, require it to be compatible
							if (!typedSubkeyBuilder.IsCompatibleWith(subkeyBuilder))
							{
								return false;
							}
						}
						else
						{
							// if a key exists with the same name but is not a compatible type, these are not compatible
							if(matchingOtherKeyBuilder.GetType() != subkeyBuilder.GetType())
							{
								return false;
							}
						}
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Subkeys with a null name are skipped, and for a repeated name the last subkey wins.
		/// </summary>
		internal Dictionary<string, KeyPrototypeBuilder> GetBuilderNameMapping()
		{
			var mapping = new Dictionary<string, KeyPrototypeBuilder>();
			foreach (var subkeyBuilder in SubkeyPrototypeBuilders)
			{
				if ((subkeyBuilder.Name) is string name)
				{
					mapping[name] = subkeyBuilder;
				}
			}
			return mapping;
		}
	}
}
