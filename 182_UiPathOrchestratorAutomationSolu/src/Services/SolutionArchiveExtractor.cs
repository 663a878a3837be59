/*
 * Reads a solution zip archive into its three known JSON documents: resources, metadata and
 * settings. Any failure while reading is logged and reported through a false return value.
 */
using System.IO.Compression;
using Abp.Dependency;
using Castle.Core.Logging;
using UiPath.Orchestrator.AutomationSolutions.Dtos;

namespace UiPath.Orchestrator.AutomationSolutions.Services
{
    public class SolutionArchiveExtractor : ISolutionArchiveExtractor, ISingletonDependency
    {
        private const string ResourceJsonFileName = "resources.json";
        private const string MetadataJsonFileName = "metadata.json";
        private const string SettingsJsonFileName = "settings.json";
        private readonly ILogger _logger;

        public SolutionArchiveExtractor(ILogger logger)
        {
            _logger = logger;
        }

        public bool TryExtract(Stream archiveStream, out SolutionArchive solutionArchive)
        {
            // The out value is assigned before the try, so callers always get an object, even on
            // failure, when it may be partly filled.
            solutionArchive = new SolutionArchive();
            try
            {
                // Disposing the ZipArchive also closes archiveStream, so the caller cannot reuse
                // the stream afterwards.
                using var zipArchive = new ZipArchive(archiveStream, ZipArchiveMode.Read);
                foreach (var zipEntry in zipArchive.Entries)
                {
                    // Entries match on the file name alone, so a matching file in any folder
                    // counts. If two entries share a name, the later one wins. A file that is
                    // absent leaves its property unset.
                    if (zipEntry.Name == ResourceJsonFileName)
                    {
                        solutionArchive.ResourcesJson = GetFileContent(zipEntry);
                        continue;
                    }

                    if (zipEntry.Name == MetadataJsonFileName)
                    {
                        solutionArchive.MetadataJson = GetFileContent(zipEntry);
                        continue;
                    }

                    if (zipEntry.Name == SettingsJsonFileName)
                    {
                        solutionArchive.SettingsJson = GetFileContent(zipEntry);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // A stream that is not a readable zip lands here and the method returns false.
                _logger.Error("Invalid solution archive", ex);
            }

            return false;
        }

        /// <summary>
        /// Reads the whole entry as text with StreamReader's default encoding handling.
        /// </summary>
        private static string GetFileContent(ZipArchiveEntry zipEntry)
        {
            using var entryStream = zipEntry.Open();
            using var streamReader = new StreamReader(entryStream);
            return streamReader.ReadToEnd();
        }
    }
}
