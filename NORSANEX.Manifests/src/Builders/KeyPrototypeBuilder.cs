using Claunia.PropertyList;

namespace NORSANEX.Manifests.Builders
{
	/// <summary>
	/// Responsible for creating an exportable entry for a <c>PayloadKeys</c> Manifest
	/// </summary>
	public abstract class KeyPrototypeBuilder
	{
		/// <summary>
		/// The key's name; null for an array's item template.
		/// </summary>
		public string? Name { get; set; }

		/// <summary>
		/// The type name written into the exported PayloadKeys entry.
		/// </summary>
		protected abstract string PFMTypeString { get; }

		/// <summary>
		/// Builds the key's pfm_subkeys entry.
		/// </summary>
		public virtual NSDictionary Build()
		{
			var pfmKey = new NSDictionary();
			if (Name is string name)
			{
				pfmKey.Add("pfm_name", name);
			}
			pfmKey.Add("pfm_type", PFMTypeString);
			return pfmKey;
		}
	}
}
