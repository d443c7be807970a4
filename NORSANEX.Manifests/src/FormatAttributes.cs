namespace NORSANEX.Manifests
{
	/// <summary>
	/// The name of an input or output format as it is shown to users.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class FormatDisplayNameAttribute(string displayName) : Attribute
	{
		public string DisplayName { get; } = displayName;
	}

	/// <summary>
	/// The token that names an input or output format on the command line.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class FormatCommandLineNameAttribute(string commandLineName) : Attribute
	{
		public string CommandLineName { get; } = commandLineName;
	}
}
