namespace NORSANEX.Manifests.Builders
{
	/// <summary>
	/// Responsible for creating an exportable <c>&lt;string&gt;</c> entry for a <c>PayloadKeys</c> Manifest
	/// </summary>
	public class StringKeyPrototypeBuilder : KeyPrototypeBuilder
	{
		protected override string PFMTypeString => "string";

	}
}
