/*
 * Represents one update outcome (a status, a domain and two optional times) and converts it to and
 * from a string-keyed dictionary. Status is written as a lowercase tag and read back by comparing
 * it with the updated tag, so any other or missing value becomes Removed. Times are written only
 * when present.
 */
using NORSANEX.Manifests.Extensions;

namespace NORSANEX.Manifests
{
	public struct UpdateResultsItem
	{
		public enum UpdateStatuses
		{
			Updated,
			Removed
		}
		
		public UpdateStatuses Status { get; set; }
		public string? Domain { get; set; }
		public DateTime? FileModificationDate { get; set; }
		public DateTime? ModificationTime { get; set; }
		
		/// <summary>
		/// Returns the short date in the current culture for an Updated item that has a
		/// modification time; every other case, including Updated without a time, gives Removed.
		/// </summary>
		public string ModificationString
		{
			get
			{
				switch(this.Status)
				{
					case UpdateStatuses.Updated when this.ModificationTime is not null:
						return this.ModificationTime.Value.ToShortDateString();
					
					default:
						return "Removed";
				}
			}
		}
		
		public Dictionary<string, object> ToPropertyList()
		{
			var propertyList = new Dictionary<string, object>();
			
			switch(this.Status)
			{
				case UpdateStatuses.Updated:
					propertyList[StatusTag] = UpdatedTag;
					break;
				case UpdateStatuses.Removed:
					propertyList[StatusTag] = RemovedTag;
					break;
			}
			
			// Written even when null, so the key is present with a null value.
			propertyList[DomainTag] = this.Domain;
			
			if(this.FileModificationDate is not null)
				propertyList[FileModificationTimeTag] = this.FileModificationDate;
			
			if(this.ModificationTime is not null)
				propertyList[ManifestModificationTimeTag] = this.ModificationTime;
			
			return propertyList;
		}
		
		public static UpdateResultsItem FromPropertyList(Dictionary<string, object> propertyList)
		{
			var status = propertyList.Get(StatusTag) as string == UpdatedTag ? UpdateStatuses.Updated : UpdateStatuses.Removed;
			
			return new UpdateResultsItem
			{
				Status = status,
				Domain = propertyList.Get(DomainTag) as string,
				FileModificationDate = propertyList.Get(FileModificationTimeTag) as DateTime?,
				ModificationTime = propertyList.Get(ManifestModificationTimeTag) as DateTime?,
			};
		}
		
		const string StatusTag = "Status";
		const string UpdatedTag = "updated";
		const string RemovedTag = "removed";
		const string DomainTag = "Domain";
		const string FileModificationTimeTag = "FileModificationTime";
		const string ManifestModificationTimeTag = "ManifestModificationTime";
	}
}
