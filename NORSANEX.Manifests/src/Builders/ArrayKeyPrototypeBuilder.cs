namespace NORSANEX.Manifests.Builders
{
	/// <summary>
	/// Responsible for creating an exportable <c>&lt;array&gt;</c> entry for a <c>PayloadKeys</c> Manifest
	/// </summary>
	public class ArrayKeyPrototypeBuilder : ContainerKeyPrototypeBuilder
	{
		/// <summary>
		/// The type name written into the exported PayloadKeys entry.
		/// </summary>
		protected override string PFMTypeString => "array";
	}
}
