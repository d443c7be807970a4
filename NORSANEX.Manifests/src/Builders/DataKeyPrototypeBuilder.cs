namespace NORSANEX.Manifests.Builders
{
	/// <summary>
	/// Responsible for creating an exportable <c>&lt;data&gt;</c> entry for a <c>PayloadKeys</c> Manifest
	/// </summary>
	public class DataKeyPrototypeBuilder : KeyPrototypeBuilder
	{
		/// <summary>
		/// The type name written for a data key.
		/// </summary>
		protected override string PFMTypeString => "data";
	}
}
