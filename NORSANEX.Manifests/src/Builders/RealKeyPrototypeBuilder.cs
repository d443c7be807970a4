namespace NORSANEX.Manifests.Builders
{
	/// <summary>
	/// Responsible for creating an exportable <c>&lt;real&gt;</c> entry for a <c>PayloadKeys</c> Manifest
	/// </summary>
	public class RealKeyPrototypeBuilder : KeyPrototypeBuilder
	{
		protected override string PFMTypeString => "real";
	}
}
