namespace NORSANEX.Manifests.Builders
{
	/// <summary>
	/// Responsible for creating an exportable <c>&lt;integer&gt;</c> entry for a <c>PayloadKeys</c> Manifest
	/// </summary>
	public class IntegerKeyPrototypeBuilder : KeyPrototypeBuilder
	{
		protected override string PFMTypeString => "integer";
	}
}
