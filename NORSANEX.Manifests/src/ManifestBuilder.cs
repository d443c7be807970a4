using Claunia.PropertyList;

using NORSANEX.Manifests.Builders;
using NORSANEX.Manifests.Defaults;
using NORSANEX.Manifests.Serialization;

namespace NORSANEX.Manifests
{
	/// <summary>
	/// Builds a manifest for a domain from key prototypes, under the payload keys every manifest holds.
	/// </summary>
	public class ManifestBuilder(string domain)
	{
		public string? Title { get; set; }

		public string? Description { get; set; }

		private readonly List<KeyPrototypeBuilder> keyPrototypeBuilders = new();

		public void AddKeyPrototype(KeyPrototypeBuilder keyPrototypeBuilder) => keyPrototypeBuilders.Add(keyPrototypeBuilder);

		/// <summary>
		/// Builds the PFM and gives it in the dialect of <paramref name="outputFormat"/> (cydaTraJSON gives its cydaTra
		/// plist form). A prototype named like a template key is left out, the template's key standing for it.
		/// </summary>
		public NSDictionary Build(OutputFormat outputFormat)
		{
			var pfm = GetPFMTemplate();
			pfm.Add("pfm_domain", domain);
			if (Title is string title)
			{
				pfm.Add("pfm_title", title);
			}
			if (Description is string description)
			{
				pfm.Add("pfm_description", description);
			}
			var subkeys = (NSArray)pfm["pfm_subkeys"];
			var templateNames = subkeys.Select(subkey => ((NSDictionary)subkey)["pfm_name"].ToString()).ToHashSet();
			foreach (var keyPrototypeBuilder in keyPrototypeBuilders.Where(builder => !templateNames.Contains(builder.Name)))
			{
				subkeys.Add(keyPrototypeBuilder.Build());
			}

			return PFMSerialization.SerializeToXMLPlistDictionary(PFMSerialization.DeserializeFromDictionaryPlist(pfm), outputFormat.PFMExtensions());
		}

		/// <summary>
		/// A new PFM whose pfm_subkeys hold the payload keys every manifest holds; title, description, domain and
		/// modification date are left for the caller to add.
		/// </summary>
		public static NSDictionary GetPFMTemplate()
		{
			NSDictionary StringKey(string name, string title) => new() { { "pfm_name", name }, { "pfm_title", title }, { "pfm_type", "string" } };

			return new NSDictionary
			{
				{ "pfm_subkeys", new NSArray(
					StringKey(TopLevel.PayloadDisplayName, "Payload Display Name"),
					StringKey(TopLevel.PayloadDescription, "Payload Description"),
					StringKey(TopLevel.PayloadType, "Payload Type"),
					StringKey(TopLevel.PayloadIdentifier, "Payload Identifier")) },
			};
		}
	}
}
