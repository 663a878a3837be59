/*
 * Loads the project-type configurations from a JSON resource embedded in this assembly. The
 * resource is read on the first call to GetAll and then cached per reader instance. Keys are made
 * case-insensitive. Template lookups can fall back to the "process" entry when a project type is
 * unknown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UiPath.ResourceBuilder.Config.Projects;

public class EmbeddedProjectConfigurationReader : IProjectConfigurationReader
{
    public const string ProjectsKey = "projectsConfiguration";
    
    /// <summary>
    /// Lazy's default mode runs Init at most once per instance, even across threads. If Init
    /// throws, the same exception is thrown on every later access.
    /// </summary>
    private readonly Lazy<Dictionary<string, ProjectConfiguration>> _all = new(Init);

    /// <summary>
    /// Throws KeyNotFoundException when the JSON has no "process" entry. Keys such as "Process"
    /// also match, because the lookup ignores case.
    /// </summary>
    private ProjectConfiguration _defaultConfiguration => GetAll()["process"];

    /// <summary>
    /// Returns the same mutable dictionary on every call. ProjectConfigurationService writes into
    /// its values.
    /// </summary>
    public Dictionary<string, ProjectConfiguration> GetAll() => _all.Value;

    public IEnumerable<Solutions.Core.Abstractions.ResourceIdentifier> GetTemplateResourcesByType(string projectType, bool fallbackToProcess)
    {
        if (!GetAll().TryGetValue(projectType, out var projectConfiguration))
        {
            // For example, the type "library" with no entry returns the templates of "process"
            // when fallbackToProcess is true, and an empty sequence otherwise.
            return fallbackToProcess
                ? _defaultConfiguration.TemplateResources
                : Array.Empty<Solutions.Core.Abstractions.ResourceIdentifier>();
        }

        return projectConfiguration.TemplateResources;
    }

    private static Dictionary<string, ProjectConfiguration> Init()
    {
        // Default JsonSerializer options match property names case-sensitively, so the JSON must
        // use "TemplateResources" and "SupportedResources" exactly.
        var projectsConfiguration = JsonSerializer.Deserialize<Dictionary<string, ProjectConfiguration>>(GetStream());

        // Copies into a case-insensitive dictionary. ToDictionary throws if two keys differ only
        // in case.
        return projectsConfiguration.ToDictionary(pair => pair.Key, pair => pair.Value, StringComparer.OrdinalIgnoreCase);
    }
    
    public static Stream GetStream()
    {
        var resourceName = $"{ProjectsKey}.json";

        var assembly = typeof(EmbeddedProjectConfigurationReader).Assembly;
        // For an assembly named X the resource is "X.Config.Data.projectsConfiguration.json". Each
        // call opens a new stream.
        var fullName = $"{assembly.GetName().Name}.Config.Data.{resourceName}";

        return assembly.GetManifestResourceStream(fullName) ??
               throw new InvalidOperationException($"Resource {fullName} not found.");
    }
}
