/*
 * Converts an update record, a time plus a list of result items, to and from a string-keyed
 * dictionary, handing each item to UpdateResultsItem's own conversion. Reading back succeeds only
 * when both tagged entries have the expected types; otherwise null is returned.
 */
using NORSANEX.Manifests.Extensions;

namespace NORSANEX.Manifests
{
	public class LastUpdates : IEquatable<LastUpdates>
	{
		public DateTime UpdateTime;
		public List<UpdateResultsItem> UpdateResultsItems;
		
		public LastUpdates(DateTime updateTime, List<UpdateResultsItem> updateResultsItems)
		{
			UpdateTime = updateTime;
			UpdateResultsItems = updateResultsItems;
		}
		
		public Dictionary<string, object> ToPropertyList()
		{
			return new Dictionary<string, object>()
			{
				[UpdateTimeTag] = UpdateTime,
				[UpdateResultsItemsTag] = UpdateResultsItems.Select(item => item.ToPropertyList()).ToList()
			};
		}
		
		public static LastUpdates? FromPropertyList(Dictionary<string, object> propertyList)
		{
			if(propertyList.Get(UpdateResultsItemsTag) is List<object> resultsList)
			{
				if(propertyList.Get(UpdateTimeTag) is DateTime updateTime)
					return new LastUpdates(
						updateTime: updateTime,
						updateResultsItems: resultsList
							.OfType<Dictionary<string, object>>()
							.Select(item => UpdateResultsItem.FromPropertyList(item))
							.ToList());
			}
			
			return null;
		}
		
		public bool Equals(LastUpdates? other)
		{
			return other is not null
				&& this.UpdateTime == other.UpdateTime
				&& this.UpdateResultsItems.Equals(other.UpdateResultsItems);
		}
		
		static string UpdateTimeTag = "updateTime";
		static string UpdateResultsItemsTag = "updateResultsItems";
	}
}
