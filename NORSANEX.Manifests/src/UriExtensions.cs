/*
 * Builds a relative URI between two URIs with percent-escapes decoded.
 */
using System;

namespace NORSANEX.Manifests
{
	public static class UriExtensions
	{
		public static Uri MakeRelativeUriUnescaped(this Uri baseUri, Uri fullUri) => new(Uri.UnescapeDataString(baseUri.MakeRelativeUri(fullUri).OriginalString), UriKind.Relative);
	}
}
