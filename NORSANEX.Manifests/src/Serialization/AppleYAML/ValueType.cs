/*
 * Names the value types an Apple YAML schema can give a field; through YAMLValue, each member
 * carries the exact string used in the YAML, such as 'domain-prefix' for DomainPrefix.
 */
using System.Text.RegularExpressions;

namespace NORSANEX.Manifests.Serialization.AppleYAML
{
    public enum ValueType {
        [YAMLValue("domain")]
        Domain,
        [YAMLValue("domain-prefix")]
        DomainPrefix,
        [YAMLValue("email")]
        Email,
        [YAMLValue("hostname")]
        Hostname,
        [YAMLValue("localtime")]
        Localtime,
        [YAMLValue("regex")]
        Regex,
        [YAMLValue("timestamp")]
        Timestamp,
        [YAMLValue("url")]
        URL,
        [YAMLValue("uuid")]
        UUID
    }
}
