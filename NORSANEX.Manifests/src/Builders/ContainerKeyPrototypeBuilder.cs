using Claunia.PropertyList;

namespace NORSANEX.Manifests.Builders
{
	/// <summary>
	/// Responsible for creating an exportable entry that holds subkeys for a <c>PayloadKeys</c> Manifest
	/// </summary>
	public abstract class ContainerKeyPrototypeBuilder : KeyPrototypeBuilder
	{
		public List<KeyPrototypeBuilder> SubkeyPrototypeBuilders { get; } = new();

		public void AddKeyPrototype(KeyPrototypeBuilder keyPrototypeBuilder) => SubkeyPrototypeBuilders.Add(keyPrototypeBuilder);

		public void AddKeyPrototypes(IEnumerable<KeyPrototypeBuilder> keyPrototypeBuilders) => SubkeyPrototypeBuilders.AddRange(keyPrototypeBuilders);

		/// <summary>
		/// Adds pfm_subkeys when there are subkeys.
		/// </summary>
		public override NSDictionary Build()
		{
			var pfmKey = base.Build();
			if (SubkeyPrototypeBuilders.Count > 0)
			{
				pfmKey.Add("pfm_subkeys", new NSArray(SubkeyPrototypeBuilders.Select(builder => builder.Build()).ToArray<NSObject>()));
			}
			return pfmKey;
		}
	}
}
