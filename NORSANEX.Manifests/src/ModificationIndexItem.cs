/*
 * Clone returns a new struct with the same three field values; both Uri fields still refer to the
 * same Uri objects as the source.
 */
namespace NORSANEX.Manifests
{
	public struct ModificationIndexItem
	{
		public Uri RelativeOriginalLocation;
		public Uri RelativeStandardizedLocation;
		public DateTime ModificationTime;
		
		public ModificationIndexItem Clone()
		{
			return new ModificationIndexItem()
			{
				RelativeOriginalLocation = this.RelativeOriginalLocation,
				RelativeStandardizedLocation = this.RelativeStandardizedLocation,
				ModificationTime = this.ModificationTime,
			};
		}
	}
}
