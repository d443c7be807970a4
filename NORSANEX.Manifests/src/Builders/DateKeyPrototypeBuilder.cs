namespace NORSANEX.Manifests.Builders
{
	/// <summary>
	/// Responsible for creating an exportable <c>&lt;date&gt;</c> entry for a <c>PayloadKeys</c> Manifest
	/// </summary>
	public class DateKeyPrototypeBuilder : KeyPrototypeBuilder
	{
		/// <summary>
		/// The type name written for a date key.
		/// </summary>
		protected override string PFMTypeString => "date";
	}
}
