/*
 * Reads a package's id and version from the nuspec entry inside the zip.
 */
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using UiPath.CommandLine.Core.Exceptions;
using UiPath.CommandLine.Core.Models;
using UiPath.CommandLine.Core.Properties;

namespace UiPath.CommandLine.Core.Extensions
{
    public static class ZipArchiveExtensions
    {
        /// <summary>
        /// Uses the first entry whose name ends with ".nuspec", a case-sensitive match. The
        /// metadata, id and version elements are looked up in the document's default namespace, so
        /// elements in any other namespace count as missing. Each missing piece throws a
        /// CommandException that names the path, such as "metadata/id". The returned model holds
        /// the raw element text of id and version, without trimming or validation.
        /// </summary>
        public static UploadedPackageModel GetVersionIdFromNuspec(this ZipArchive zip)
        {
            var nuspecEntry = zip.Entries.FirstOrDefault(e => e.Name.EndsWith(".nuspec"));
            if (nuspecEntry == null)
            {
                throw new CommandException(UiPath_Extensions_CommandLine_Core.NuspecCannotFindError);
            }

            using var stream = nuspecEntry.Open();

            var nuspec = XElement.Load(stream);
            var namespaceDef = nuspec.GetDefaultNamespace();

            var metadataEl = nuspec.Element(XName.Get("metadata", namespaceDef.NamespaceName));
            if (metadataEl == null)
            {
                throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.NuspecInvalidError, "metadata"));
            }

            var idEl = metadataEl.Element(XName.Get("id", namespaceDef.NamespaceName)) ?? throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.NuspecInvalidError, "metadata/id"));

            var versionEl = metadataEl.Element(XName.Get("version", namespaceDef.NamespaceName)) ?? throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.NuspecInvalidError, "metadata/version"));

            return new UploadedPackageModel {
                Id = idEl.Value,
                Version = versionEl.Value
            };
        }
    }
}
