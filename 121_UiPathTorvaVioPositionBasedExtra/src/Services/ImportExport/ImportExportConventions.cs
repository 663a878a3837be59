/*
 * Fixes the names and folder layout used inside an export archive: fixed names for the taxonomy,
 * settings and version files, and per-template paths under a folder built from the sanitized
 * document type id and form name. Each path helper takes an optional folder and falls back to that
 * computed folder when it is null or empty.
 */
using System.IO;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.FileSystem;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services.ImportExport
{
    internal static class ImportExportConventions
    {
        /// <summary>
        /// Written as the content of the version file on export.
        /// </summary>
        public const string MaximumSupportedVersion = "1.1";

        public const string TaxonomyFileName = "taxonomy.json";
        public const string SettingsFileName = "settings.json";
        public const string VersionFileName = "VersionInfo.txt";

        /// <summary>
        /// Shared by the template file name builder and IsTemplateFile, so the names that are
        /// written and the names that are recognized agree.
        /// </summary>
        private const string TemplateFileEnding = "template.json";

        public const string ArchiveExtension = "zip";

        public static string GetTemplateFolderPath(FormTemplate template)
        {
            Check.NotNull(template, nameof(template));
            return Path.Combine(FileSystemUtils.SanitizeFileName(template.DocumentTypeId),
                FileSystemUtils.SanitizeFileName(template.FormName));
        }

        public static string GetOriginalDocumentFileName(FormTemplate template, string templateFolderPath = null)
        {
            Check.NotNull(template, nameof(template));
            if (string.IsNullOrEmpty(templateFolderPath))
            {
                templateFolderPath = GetTemplateFolderPath(template);
            }

            // For example, if sanitizing leaves the names unchanged, a template with
            // DocumentTypeId Invoice, FormName Main, FormId f1 and OriginalFileExtension pdf gives
            // Invoice/Main/f1.original.pdf, using the platform path separator.
            return Path.Combine(templateFolderPath, template.FormId + ".original." + template.OriginalFileExtension);
        }

        public static string GetSerializedTemplateFileName(FormTemplate template, string templateFolderPath = null)
        {
            Check.NotNull(template, nameof(template));
            if (string.IsNullOrEmpty(templateFolderPath))
            {
                templateFolderPath = GetTemplateFolderPath(template);
            }

            return Path.Combine(templateFolderPath, template.FormId + "." + TemplateFileEnding);
        }

        public static string GetOriginalDomFileName(FormTemplate template, string templateFolderPath = null)
        {
            Check.NotNull(template, nameof(template));
            if (string.IsNullOrEmpty(templateFolderPath))
            {
                templateFolderPath = GetTemplateFolderPath(template);
            }

            return Path.Combine(templateFolderPath, template.FormId + ".dom.json");
        }

        public static string GetOriginalRawTextFileName(FormTemplate template, string templateFolderPath = null)
        {
            Check.NotNull(template, nameof(template));
            if (string.IsNullOrEmpty(templateFolderPath))
            {
                templateFolderPath = GetTemplateFolderPath(template);
            }

            return Path.Combine(templateFolderPath, template.FormId + ".text.txt");
        }

        /// <summary>
        /// Matching is a case-insensitive suffix test, so both f1.template.json and
        /// F1.TEMPLATE.JSON count as template files, while f1.dom.json does not.
        /// </summary>
        public static bool IsTemplateFile(string filePath)
        {
            return filePath.EndsWith(TemplateFileEnding, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
