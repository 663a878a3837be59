using System.IO;
using System.IO.Compression;
using Abp.Dependency;
using UiPath.Orchestrator.AutomationSolutions.Core.Dtos;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Services;

/// <summary>
/// Reads the solution JSON files out of a zip archive without extracting it to disk.
/// </summary>
public class SolutionArchiveExtractor : ISolutionArchiveExtractor, ISingletonDependency
{
    private const string ResourceJsonFileName = "resources.json";
    private const string MetadataJsonFileName = "metadata.json";

    public SolutionArchive Extract(Stream archiveStream, bool leaveOpen)
    {
        var solutionArchive = new SolutionArchive();
        try
        {
            using var zipArchive = new ZipArchive(archiveStream, ZipArchiveMode.Read, leaveOpen);
            foreach (var zipEntry in zipArchive.Entries)
            {
                // Matched on the entry's file name, in any folder of the archive.
                if (zipEntry.Name == ResourceJsonFileName)
                {
                    solutionArchive.ResourcesJson = GetFileContent(zipEntry);
                }
                else if (zipEntry.Name == MetadataJsonFileName)
                {
                    solutionArchive.MetadataJson = GetFileContent(zipEntry);
                }
            }
        }
        catch (InvalidDataException ex)
        {
            throw new BadRequestException(ErrorCode.InvalidInput, LocalizableMessage.Create("Solutions_InvalidArchive"), ex);
        }

        return solutionArchive;
    }

    private static string GetFileContent(ZipArchiveEntry zipEntry)
    {
        using var entryStream = zipEntry.Open();
        using var streamReader = new StreamReader(entryStream);
        return streamReader.ReadToEnd();
    }
}
