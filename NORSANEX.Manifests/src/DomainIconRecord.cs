/*
 * Holds an icon's image bytes together with a flag saying whether it is a template.
 */
namespace NORSANEX.Manifests
{
	public class DomainIconRecord
	{
		public byte[] Data { get; private set; }
		public bool IsTemplate { get; private set; }

		public DomainIconRecord(byte[] data, bool isTemplate)
		{
			this.Data = data;
			this.IsTemplate = isTemplate;
		}
	}

}
