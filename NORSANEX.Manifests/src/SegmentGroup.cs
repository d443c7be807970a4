/*
 * Public mutable fields holding a group name, its list of keys, and an OriginalControlName value.
 */
namespace NORSANEX.Manifests
{
    public class SegmentGroup
    {
        public string GroupName;
        public List<string> GroupKeys;
        public string OriginalControlName;
    }
}
