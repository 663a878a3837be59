/*
 * Defines per-project test settings and loads a list of them from a .csv or .json file chosen by
 * extension. A missing file and an unknown extension are reported as CommandException. Any failure
 * while parsing is rethrown as CommandException with the path and the original exception.
 */
using System;
using System.Collections.Generic;
using UiPath.CommandLine.Core.Exceptions;

namespace UiPath.CommandLine.Core.Models;

public class TestProjectConfiguration
{
    /// <summary>
    /// 7200 seconds is two hours. It applies when a JSON object has no timeout property.
    /// </summary>
    const int DefaultTimeoutInSeconds = 7200;
    public string ProjectPath { get; set; }
    public int RetryCount { get; set; }
    public string ParametersFilePath { get; set; }
    public bool AttachRobotLogs { get; set; }
    public bool ContinueOnError { get; set; }
    public string ReleaseNotes { get; set; }
    public string RepositoryUrl { get; set; }
    public string RepositoryCommit { get; set; }
    public string RepositoryBranch { get; set; }
    public string RepositoryType { get; set; }
    public string ProjectUrl { get; set; }
    public int Timeout { get; set; } = DefaultTimeoutInSeconds;
}

// This class is used to parse test project configurations from CSV or JSON files.
// We use custom serializer options in case of JSON to ignore empty lines, comments and case.
// For CSV we use CsvHelper as it is more convenient than bultin.
internal static class TestProjectConfigurationParser
{
    internal static IEnumerable<TestProjectConfiguration> GetProjectConfigurations(string filePath)
    {
        // The existence check comes first, so a missing file surfaces as CommandException rather
        // than an IO exception.
        if (!System.IO.File.Exists(filePath))
        {
            throw new CommandException($"Test project configuration file at path '{filePath}' does not exist or access is denied.");
        }

        // Lowercasing lets ".CSV" and ".Json" through. A path without an extension gives an empty
        // string and hits the throwing arm.
        var extension = System.IO.Path.GetExtension(filePath).ToLowerInvariant();

        var projectConfigurations = extension switch
        {
            ".csv" => ParseCsv(filePath),
            ".json" => ParseJson(filePath),
            _ => throw new CommandException($"Unsupported file extension: '{extension}' used for test project configuration file. Supported types are .json and .csv")
        };

        // Both parsers return fully built lists, so all read errors surface here. A JSON file
        // whose content is literally null deserializes to null.
        return projectConfigurations;
    }

    private static List<TestProjectConfiguration> ParseCsv(string filePath)
    {
        try
        {
            // Lines starting with the comment character and blank lines are skipped, and fields
            // are trimmed. A field missing in a row leaves the property at its default. By default
            // CsvHelper matches header names exactly, unlike the case-insensitive JSON path.
            var configuration = new CsvHelper.Configuration.CsvConfiguration(System.Globalization.CultureInfo.InvariantCulture)
            {
                AllowComments = true,
                Mode = CsvHelper.CsvMode.RFC4180,
                TrimOptions = CsvHelper.Configuration.TrimOptions.Trim,
                MissingFieldFound = null,
                IgnoreBlankLines = true,
            };

            using (var reader = new System.IO.StreamReader(filePath, System.Text.Encoding.UTF8))
            using (var csv = new CsvHelper.CsvReader(reader, configuration))
            {
                // The records are fully read while the reader is still open, because GetRecords is
                // lazy.
                return [.. csv.GetRecords<TestProjectConfiguration>()];
            }
        }
        catch (Exception ex)
        {
            throw new CommandException($"Error reading CSV file at '{filePath}'", ex);
        }
    }

    private static List<TestProjectConfiguration> ParseJson(string filePath)
    {
        try
        {
            var fileContent = System.IO.File.ReadAllText(filePath);

            var jsonOptions = new System.Text.Json.JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                ReadCommentHandling = System.Text.Json.JsonCommentHandling.Skip,
                AllowTrailingCommas = true,
                DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
            };

            // The root must be a JSON array; a single object fails and is wrapped below.
            return System.Text.Json.JsonSerializer.Deserialize<List<TestProjectConfiguration>>(fileContent, jsonOptions);
        }
        catch (Exception ex)
        {
            throw new CommandException($"Error reading JSON file at '{filePath}'", ex);
        }
    }
}
