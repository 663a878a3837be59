/*
 * Gives export processors shared access to utilities held by one injected IProjectExportUtilities
 * instance. The mapper, logger, scope factory, job and attachment services and migration
 * configuration are all pass-through properties over it. The class also builds the JSON settings
 * used for export files and serializes objects with them. The schema version and optional property
 * exclusions are passed to a custom contract resolver.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.ProjectMigration.CustomJsonContractResolvers;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;
public abstract class ExportProcessorBase<TProcessor>
{
    /// <summary>
    /// Defaults to an empty string; derived processors override it with the name used in their log
    /// messages.
    /// </summary>
    protected virtual string MigrationStepName { get; } = string.Empty;
    private readonly IProjectExportUtilities<TProcessor> _projectExportUtilities;

    protected ExportProcessorBase(IProjectExportUtilities<TProcessor> projectExportUtilities)
    {
        _projectExportUtilities = projectExportUtilities;
    }

    protected IMapper Mapper => _projectExportUtilities.Mapper;
    protected ILogger<TProcessor> Logger => _projectExportUtilities.Logger;
    protected IServiceScopeFactory ServiceScopeFactory => _projectExportUtilities.ServiceScopeFactory;
    protected IProjectMigrationJobService ProjectMigrationJobService => _projectExportUtilities.ProjectMigrationJobService;
    protected IProjectMigrationAttachmentService ProjectMigrationAttachmentService => _projectExportUtilities.ProjectMigrationAttachmentService;
    protected ProjectMigrationConfiguration ProjectMigrationConfiguration => _projectExportUtilities.ProjectMigrationConfiguration;

    /// <summary>
    /// Builds a new settings object on each call. Dates are written as UTC in ISO format, date-like
    /// strings are not parsed into dates, output is indented, and the resolver receives the schema
    /// version and exclusions.
    /// </summary>
    protected JsonSerializerSettings GetExportObjectProcessorSerializationSettings(string schemaVersion, IEnumerable<string>? propertiesToExclude = null) => new JsonSerializerSettings
    {
        DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        DateParseHandling = DateParseHandling.None,
        DateFormatHandling = DateFormatHandling.IsoDateFormat,
        Formatting = Formatting.Indented,
        ContractResolver = new ProjectExportSerializationResolver(schemaVersion, propertiesToExclude)
    };

    /// <summary>
    /// Processors use this to turn an export DTO into the text they write to a file.
    /// </summary>
    protected string SerializeObject<T>(T obj, string schemaVersion, IEnumerable<string>? propertiesToExclude = null)
    {
        var serializerSettings = GetExportObjectProcessorSerializationSettings(schemaVersion, propertiesToExclude);
        return JsonConvert.SerializeObject(obj, serializerSettings);
    }
}
