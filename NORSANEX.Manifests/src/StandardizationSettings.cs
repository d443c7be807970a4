/*
 * Converts standardization settings to and from a string-keyed dictionary whose keys are the
 * member names. The two booleans are always written, but each optional member is written only when
 * set, so reading back gives null or false for whatever was absent. Directory Uris are stored as
 * unescaped path strings and parsed back into Uris, and Equals compares all six members.
 */
using NORSANEX.Manifests.Extensions;

namespace NORSANEX.Manifests
{
	public struct StandardizationSettings : IEquatable<StandardizationSettings>
	{
		public bool HidePayloadTopLevelKeys;
		public List<string>? SortOrder;
		public bool ScrubThirdPartyPlaceholders;
		public List<Uri>? IconSearchDirectories;
		public Uri? SupportSearchDirectory;
		public string? SupportVersion;
		
		public Dictionary<string, object> ToPropertyList()
		{
			var propertyList = new Dictionary<string, object>()
			{
				[nameof(HidePayloadTopLevelKeys)] = HidePayloadTopLevelKeys,
				[nameof(ScrubThirdPartyPlaceholders)] = ScrubThirdPartyPlaceholders,
			};

			if (this.SortOrder is not null)
				propertyList[nameof(SortOrder)] = this.SortOrder.OfType<object>().ToList();
			if (this.IconSearchDirectories is not null)
				propertyList[nameof(IconSearchDirectories)] = this.IconSearchDirectories.Select(uri => Uri.UnescapeDataString(uri.AbsolutePath)).OfType<object>().ToList();
			if (this.SupportSearchDirectory is not null)
				propertyList[nameof(SupportSearchDirectory)] = Uri.UnescapeDataString(this.SupportSearchDirectory.AbsolutePath);
			if (this.SupportVersion is not null)
				propertyList[nameof(SupportVersion)] = this.SupportVersion;
			
			return propertyList;
		}

		/// <summary>
		/// Missing or mistyped entries are tolerated: booleans fall back to false and everything
		/// else to null.
		/// </summary>
		public static StandardizationSettings FromPropertyList(Dictionary<string, object> propertyList)
		{
			// The list is read back as List<object>, as ToPropertyList writes it; non-strings are
			// skipped.
			var iconSearchDirectoriesStrings = (propertyList.Get(nameof(IconSearchDirectories)) as List<object>)?.OfType<string>();
			// Strings that Uri.TryCreate rejects are dropped, so the list can be shorter than the
			// one that was stored.
			var iconSearchDirectories = iconSearchDirectoriesStrings?.Select(path => Uri.TryCreate(path, UriKind.RelativeOrAbsolute, out Uri? uri) ? uri : null)?.OfType<Uri>()?.ToList();
			var supportSearchDirectoryString = propertyList.Get(nameof(SupportSearchDirectory)) as string;
			// An unparseable string yields null, the same as a missing entry.
			Uri? supportSearchDirectory = supportSearchDirectoryString is not null && Uri.TryCreate(supportSearchDirectoryString, UriKind.RelativeOrAbsolute, out Uri? parsedUri) ? parsedUri : null;
			var sortOrders = propertyList.Get(nameof(SortOrder)) as List<object>;
			// Non-string elements are skipped.
			var sortOrder = sortOrders?.OfType<string>()?.ToList();
			
			return new StandardizationSettings
			{
				HidePayloadTopLevelKeys = (propertyList.Get(nameof(HidePayloadTopLevelKeys)) as bool?) ?? false,
				SortOrder = sortOrder,
				ScrubThirdPartyPlaceholders = (propertyList.Get(nameof(ScrubThirdPartyPlaceholders)) as bool?) ?? false,
				IconSearchDirectories = iconSearchDirectories,
				SupportSearchDirectory = supportSearchDirectory,
				SupportVersion = propertyList.Get(nameof(SupportVersion)) as string,
			};
		}
		
		/// <summary>
		/// Sort order and icon directories are compared element by element, the support directory
		/// with Uri equality.
		/// </summary>
		public bool Equals(StandardizationSettings other)
		{
			return this.HidePayloadTopLevelKeys == other.HidePayloadTopLevelKeys
				&& Utilities.SequencesEqualOrBothNull(this.SortOrder, other.SortOrder)
				&& this.ScrubThirdPartyPlaceholders == other.ScrubThirdPartyPlaceholders
				&& Utilities.SequencesEqualOrBothNull(this.IconSearchDirectories, other.IconSearchDirectories)
				&& this.SupportSearchDirectory == other.SupportSearchDirectory
				&& this.SupportVersion == other.SupportVersion;
		}
	}
}
