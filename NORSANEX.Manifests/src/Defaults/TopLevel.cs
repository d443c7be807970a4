/*
 * Key names for top-level payload fields, kept as constants; each value is spelled exactly like
 * its constant's name.
 */
namespace NORSANEX.Manifests.Defaults
{
	public static class TopLevel
	{
		public const string PayloadDescription = "PayloadDescription";
		public const string PayloadDisplayName = "PayloadDisplayName";
		public const string PayloadIdentifier = "PayloadIdentifier";
		public const string PayloadType = "PayloadType";
		public const string PayloadOrganization = "PayloadOrganization";
	}
}
