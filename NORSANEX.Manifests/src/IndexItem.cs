/*
 * Holds one index entry: a required path plus an optional domain, modification time and version.
 */
using System;

namespace NORSANEX.Manifests
{
	public struct IndexItem
	{
		public string? indexDomain;
		public DateTime? Modified;
		public string Path;
		public long? Version;
	}
}
