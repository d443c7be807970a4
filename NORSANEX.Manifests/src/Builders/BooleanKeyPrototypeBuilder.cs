namespace NORSANEX.Manifests.Builders
{
	/// <summary>
	/// Responsible for creating an exportable <c>&lt;boolean&gt;</c> entry for a <c>PayloadKeys</c> Manifest
	/// </summary>
	public class BooleanKeyPrototypeBuilder : KeyPrototypeBuilder
	{
		/// <summary>
		/// The type name written for a boolean key.
		/// </summary>
		protected override string PFMTypeString => "boolean";

	}
}
