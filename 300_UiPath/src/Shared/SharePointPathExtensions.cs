using System;
using System.IO;

namespace UiPath.Shared
{
    /// <summary>
    /// The Office program a shared-site link opens in; its letter in a sharing link ("/:w:/", "/:x:/", "/:p:/").
    /// </summary>
    internal enum OfficeApplicationType
    {
        Word,
        Excel,
        PowerPoint,
    }

    /// <summary>
    /// Local Office file paths versus shared-site (http/https) addresses, and the plain file address of a sharing link.
    /// </summary>
    internal static class SharePointPathExtensions
    {
        /// <summary>
        /// True for a local or network file path; false for an http(s) address. Anything else (another scheme, a
        /// path that is not valid) throws.
        /// </summary>
        public static bool IsPathLocalOfficeFile(this string path)
        {
            if (Uri.TryCreate(path, UriKind.Absolute, out var uri) && !uri.IsFile)
            {
                if (IsWebAddress(uri))
                {
                    return false;
                }
                // Another scheme (ftp:, mailto: ...) names no file that Office opens.
                throw new ArgumentException(path);
            }
            // Throws for a path that is not valid (bad characters, empty).
            Path.GetFullPath(path);
            return true;
        }

        /// <summary>
        /// Turns a sharing link of the given program ("https://host/:p:/r/sites/team/Deck.pptx?d=..&amp;web=1") into the
        /// file's address ("https://host/sites/team/Deck.pptx"). A plain file address comes back without its query.
        /// A web page address (.aspx, as for a document opened in the browser) is refused with htmlNotSupportedMessage,
        /// anything that is no http(s) address with badFormatMessage ({0} is the path).
        /// </summary>
        public static string SanitizeSharePointUrl(this string path, OfficeApplicationType applicationType, string badFormatMessage, string htmlNotSupportedMessage)
        {
            if (!Uri.TryCreate(path, UriKind.Absolute, out var uri) || !IsWebAddress(uri))
            {
                throw new ArgumentException(string.Format(badFormatMessage, path));
            }

            var localPath = Uri.UnescapeDataString(uri.AbsolutePath);
            var marker = "/:" + GetLinkLetter(applicationType) + ":/";
            var markerIndex = localPath.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
            if (markerIndex >= 0)
            {
                // The marker is followed by the link kind ("r" or "s") and then the file's path.
                var rest = localPath.Substring(markerIndex + marker.Length);
                var slash = rest.IndexOf('/');
                if (slash < 0)
                {
                    throw new ArgumentException(string.Format(badFormatMessage, path));
                }
                localPath = localPath.Substring(0, markerIndex) + rest.Substring(slash);
            }

            if (localPath.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException(htmlNotSupportedMessage);
            }

            return uri.GetLeftPart(UriPartial.Authority) + localPath;
        }

        /// <summary>
        /// Whether two paths name the same file: full paths compared without case for local files, the addresses
        /// without case otherwise.
        /// </summary>
        public static bool ArePathsTheSame(this string path, string otherPath)
        {
            if (path == null || otherPath == null)
            {
                return path == otherPath;
            }
            if (path.IsPathLocalOfficeFile() && otherPath.IsPathLocalOfficeFile())
            {
                return string.Equals(Path.GetFullPath(path), Path.GetFullPath(otherPath), StringComparison.OrdinalIgnoreCase);
            }
            return string.Equals(path, otherPath, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsWebAddress(Uri uri)
            => uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;

        private static char GetLinkLetter(OfficeApplicationType applicationType)
        {
            switch (applicationType)
            {
                case OfficeApplicationType.Word:
                    return 'w';
                case OfficeApplicationType.Excel:
                    return 'x';
                default:
                    return 'p';
            }
        }
    }
}
