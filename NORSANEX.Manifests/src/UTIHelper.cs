/*
 * Translates between type identifiers and file extensions using one static, hardcoded table, with
 * no call to the operating system. GetFileExtensions goes from an identifier to its extensions and
 * GetUTI goes back from an extension to an identifier; both only read the table, which is built
 * once by the type's static initializer. A value counts as an identifier only if it contains a
 * dot, so plain extensions pass straight through GetFileExtensions. Some extensions appear under
 * more than one key, for example "public.image" repeats the extensions of the individual image
 * types, so the two directions are not exact inverses. All matching is exact and case-sensitive.
 */
using System.Collections.Generic;
using System.Linq;

namespace NORSANEX.Manifests
{
	/// <summary>
	/// Has only static members and no instance state, so every call works on the same shared table
	/// whether or not an instance exists.
	/// </summary>
	public class UTIHelper
	{
		// This is a hardcoded list of the mappings between UTIs and file extensions as re-written from CydatraUTIKits. This is a low-effort band-aid to prevent an
		// uninitialized Process object when getting the matching file extensions for a given UTI from the system instead of just not doing any checking if you
		// don't iOS.
		private static Dictionary<string, List<string>> UTIDatabase = new Dictionary<string, List<string>> {
			// com.apple.text
			{ "public.plain-text", new List<string> { "txt", "text" } },
			{ "public.rtf", new List<string> { "rtf" } },
			// com.apple.xml
			{ "public.html", new List<string> { "html", "htm" } },
			{ "public.xml", new List<string> { "xml" } },
			// com.apple.source-code
			{ "public.c-source", new List<string> { "c" } },
			{ "public.objective-c-source", new List<string> { "m" } },
			{ "public.c-plus-plus-source", new List<string> { "cp", "cpp", "c++", "cc", "cxx" } },
			{ "public.objective-c-plus-plus-source", new List<string> { "mm" } },
			{ "public.c-header", new List<string> { "h" } },
			{ "public.c-plus-plus-header", new List<string> { "hpp", "h++", "hxx" } },
			{ "com.sun.java-source", new List<string> { "java", "jav" } },
			{ "public.assembly-source", new List<string> { "s" } },
			{ "com.apple.rez-source", new List<string> { "r" } },
			{ "public.mig-source", new List<string> { "defs", "mig" } },
			{ "com.apple.symbol-export", new List<string> { "exp" } },
			// com.apple.scripts
			{ "com.netscape.javascript-source", new List<string> { "js", "jscript", "javascript" } },
			{ "public.shell-script", new List<string> { "sh", "command" } },
			{ "public.csh-script", new List<string> { "csh" } },
			{ "public.perl-script", new List<string> { "pl", "pm" } },
			{ "public.python-script", new List<string> { "py" } },
			{ "public.ruby-script", new List<string> { "rb", "rbw" } },
			{ "public.php-script", new List<string> { "php", "php3", "php4", "ph3", "ph4", "phtml" } },
			{ "com.sun.java-web-start", new List<string> { "jnlp" } },
			{ "com.apple.applescript.text", new List<string> { "applescript" } },
			{ "com.apple.applescript.script", new List<string> { "scpt" } },
			// com.apple.applications
			{ "public.object-code", new List<string> { "o" } },
			{ "com.microsoft.windows-executable", new List<string> { "exe" } },
			{ "com.microsoft.windows-dynamic-link-library", new List<string> { "dll" } },
			{ "com.sun.java-class", new List<string> { "class" } },
			{ "com.sun.java-archive", new List<string> { "jar" } },
			{ "com.apple.quartz-composer-composition", new List<string> { "qtz" } },
			// com.apple.archives
			{ "org.gnu.gnu-tar-archive", new List<string> { "gtar" } },
			{ "public.tar-archive", new List<string> { "tar" } },
			{ "org.gnu.gnu-zip-archive", new List<string> { "gz", "gzip" } },
			{ "org.gnu.gnu-zip-tar-archive", new List<string> { "tgz" } },
			{ "com.apple.binhex-archive", new List<string> { "hqx" } },
			{ "com.apple.macbinary-archive", new List<string> { "bin" } },
			{ "public.vcard", new List<string> { "vCrd", "vcf", "vcard" } },
			{ "public.jpeg", new List<string> { "jpg", "jpeg" } },
			{ "public.jpeg-2000", new List<string> { "jp2" } },
			{ "public.tiff", new List<string> { "tif", "tiff" } },
			{ "com.apple.pict", new List<string> { "pic", "pct", "pict" } },
			{ "com.apple.macpaint-image", new List<string> { "pntg" } },
			{ "public.png", new List<string> { "png" } },
			{ "public.xbitmap-image", new List<string> { "xbm" } },
			{ "com.apple.quicktime-image", new List<string> { "qif", "qtif" } },
			{ "com.apple.icns", new List<string> { "icns" } },
			{ "com.apple.quicktime-movie", new List<string> { "mov", "qt" } },
			{ "public.avi", new List<string> { "avi", "vfw" } },
			{ "public.mpeg", new List<string> { "mpg", "mpeg", "m75", "m15" } },
			{ "public.mpeg-4", new List<string> { "mp4" } },
			{ "public.3gpp", new List<string> { "3gp", "3gpp" } },
			{ "public.3gpp2", new List<string> { "3g2", "3gp2" } },
			{ "public.mp3", new List<string> { "mp3" } },
			{ "public.mpeg-4-audio", new List<string> { "m4a" } },
			{ "com.apple.protected-mpeg-4-audio", new List<string> { "m4p", "m4b" } },
			{ "public.ulaw-audio", new List<string> { "au", "ulw", "snd" } },
			{ "public.aifc-audio", new List<string> { "aifc", "aiff", "aif" } },
			{ "public.aiff-audio", new List<string> { "aiff", "aif" } },
			{ "com.apple.coreaudio-format", new List<string> { "caf" } },
			{ "com.apple.bundle", new List<string> { "bundle" } },
			{ "com.apple.application-bundle", new List<string> { "app" } },
			{ "com.apple.plugin", new List<string> { "plugin" } },
			{ "com.apple.metadata-importer", new List<string> { "mdimporter" } },
			{ "com.apple.dashboard-widget", new List<string> { "wdgt" } },
			{ "public.cpio-archive", new List<string> { "cpio" } },
			{ "com.pkware.zip-archive", new List<string> { "zip" } },
			{ "com.apple.framework", new List<string> { "framework" } },
			{ "com.apple.rtfd", new List<string> { "rtfd" } },
			{ "com.apple.truetype-datafork-suitcase-font", new List<string> { "dfont", "dfon" } },
			{ "public.opentype-font", new List<string> { "otf" } },
			{ "public.truetype-ttf-font", new List<string> { "ttf" } },
			{ "public.truetype-collection-font", new List<string> { "ttc" } },
			{ "com.apple.font-suitcase", new List<string> { "suit" } },
			{ "com.adobe.postscript-pfb-font", new List<string> { "pfb" } },
			{ "com.adobe.postscript.pfa-font", new List<string> { "pfa" } },
			{ "com.apple.colorsync-profile", new List<string> { "icc", "icm", "pf" } },
			{ "com.adobe.pdf", new List<string> { "pdf" } },
			{ "com.adobe.postscript", new List<string> { "ps" } },
			{ "com.adobe.encapsulated-postscript", new List<string> { "eps" } },
			{ "com.adobe.photoshop-image", new List<string> { "psd" } },
			{ "com.adobe.illustrator.ai-image", new List<string> { "ai" } },
			{ "com.compuserve.gif", new List<string> { "gif" } },
			{ "com.microsoft.bmp", new List<string> { "bmp" } },
			{ "com.microsoft.ico", new List<string> { "ico" } },
			{ "com.microsoft.word.doc", new List<string> { "doc" } },
			{ "com.microsoft.excel.xls", new List<string> { "xls" } },
			{ "com.microsoft.powerpoint.ppt", new List<string> { "ppt" } },
			{ "com.microsoft.waveform-audio", new List<string> { "wav", "wave" } },
			{ "com.microsoft.advanced-systems-format", new List<string> { "asf" } },
			{ "com.microsoft.windows-media-wm", new List<string> { "wm" } },
			{ "com.microsoft.windows-media-wmv", new List<string> { "wmv" } },
			{ "com.microsoft.windows-media-wmp", new List<string> { "wmp" } },
			{ "com.microsoft.windows-media-wma", new List<string> { "wma" } },
			{ "com.microsoft.advanced-stream-redirector", new List<string> { "asx" } },
			{ "com.microsoft.windows-media-wmx", new List<string> { "wmx" } },
			{ "com.microsoft.windows-media-wvx", new List<string> { "wvx" } },
			{ "com.microsoft.windows-media-wax", new List<string> { "wax" } },
			{ "com.apple.keynote.key", new List<string> { "key" } },
			{ "com.apple.keynote.kth", new List<string> { "kth" } },
			{ "com.truevision.tga-image", new List<string> { "tga" } },
			{ "com.sgi.sgi-image", new List<string> { "sgi" } },
			{ "com.ilm.openexr-image", new List<string> { "exr" } },
			{ "com.kodak.flashpix.image", new List<string> { "fpx" } },
			{ "com.j2.jfx-fax", new List<string> { "jfx" } },
			{ "com.js.efx-fax", new List<string> { "efx" } },
			{ "com.digidesign.sd2-audio", new List<string> { "sd2" } },
			{ "com.real.realmedia", new List<string> { "rm" } },
			{ "com.real.realaudio", new List<string> { "ram", "ra" } },
			{ "com.real.smil", new List<string> { "smil" } },
			{ "com.allume.stuffit-archive", new List<string> { "sit", "sitx" } },
			// ImagesUTIKit
			{ "public.image", new List<string> { "jpg", "jpeg", "jp2", "tif", "tiff", "pic", "pct", "pict", "pntg", "png", "xbm", "qif", "qtif", "icns", "psd", "ai", "gif", "bmp", "ico", "tga", "sgi", "exr", "fpx" } },
			// CertUTIKit
			{ "com.rsa.pkcs-12", new List<string> { "p12", "pfx" } },
			{ "public.x509-certificate", new List<string> { "cer", "der", "crt", "pem" } },
			// PropertyListDataUTIKit
			{ "com.apple.property-list", new List<string> { "plist" } }
		};

		/// <summary>
		/// Returns the extensions for an identifier, or the input itself wrapped in a one-item list
		/// when it has no dot. For example "public.jpeg" gives ["jpg", "jpeg"], "png" gives
		/// ["png"], and an unknown identifier such as "com.example.thing" gives null, so callers
		/// must handle a null result. A null argument throws at the Contains check, and a
		/// differently cased key such as "public.JPEG" is not found.
		/// </summary>
		public static List<string> GetFileExtensions(string allowedType)
		{
			// The dot test alone decides the path: an extension written with a leading dot, like
			// ".png", or a compound one like "tar.gz" is looked up as an identifier, finds no key
			// and yields null.
			if (!allowedType.Contains("."))
			{
				// Not a UTI, so it's probably already a file extension, so just return that.
				return new List<string> { allowedType };
			}

			List<string> result;
			// The bool from TryGetValue is not checked; on a miss it leaves result as null, which
			// is what the method then returns.
			UTIDatabase.TryGetValue(allowedType, out result);
			// On a hit this is the list object stored in the table, not a copy, so a caller that
			// adds to or removes from it changes what every later call for that identifier sees.
			return result;
		}

		/// <summary>
		/// Finds an identifier whose list contains the exact extension, or null when none does,
		/// because the default pair that FirstOrDefault yields on no match has a null key. Matching
		/// is case-sensitive: "png" gives "public.png" but "PNG" gives null, and "vCrd" only
		/// matches in that exact casing.
		/// </summary>
		public static string GetUTI(string fileExtension)
		{
			// Several extensions sit under more than one key, such as "jpg" under both
			// "public.jpeg" and "public.image", or "aif" under both AIFF entries; the answer is
			// whichever pair enumeration reaches first, and Dictionary does not define that order.
			// Each call scans every entry and its list in turn.
			return UTIDatabase.FirstOrDefault(kvp => kvp.Value.Contains(fileExtension)).Key;
		}
	}
}
