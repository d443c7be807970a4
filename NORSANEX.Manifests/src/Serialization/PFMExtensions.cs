/*
 * Bit flags for PFM dialects that combine with OR; None is zero.
 */
using System;

namespace NORSANEX.Manifests.Serialization
{
	[Flags]
	public enum PFMExtensions
	{
		None = 0,
        Unknown = 1 << 0,
        cydaTra = 1 << 1,
        PFMX = 1 << 2,
        ProfileCreator = 1 << 3
    }
}
