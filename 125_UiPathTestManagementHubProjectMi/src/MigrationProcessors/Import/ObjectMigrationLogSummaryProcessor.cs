/*
 * Builds a plain-text import summary for a migration job and attaches it to the project. Process
 * first calls UpdateJobAsync with the job id. CreateSummaryTextFileAsync then reads a template
 * stored next to the executing assembly and fills in the project details. It next fills the
 * per-entity count tokens from the object migration log service and writes the result into the
 * job's temp directory. The written path is kept in _summaryFileName, which Process then passes to
 * AddProjectAttachmentAsync, so the file must exist before the attachment call. Any failure is
 * logged and rethrown.
 */
using System.Globalization;
using System.Reflection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Abstractions.Services;
using UiPath.TestManagementHub.UserManagement.Services;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import
{
    public class ObjectMigrationLogSummaryProcessor : ImportProcessorBase<ObjectMigrationLogSummaryProcessor>, IProjectMigrationProcessor<ObjectMigrationLogSummaryProcessor>
    {
        /// <summary>
        /// The template path is built once in the constructor from the executing assembly's
        /// directory, this folder and the template file name.
        /// </summary>
        private const string _assetFolder = "Assets";
        private const string _importSummaryTemplateFileName = "Import-Summary-Template.txt";
        private const string _projectImportSummaryFileName = "Project_import_summary";
        /// <summary>
        /// These double-brace tokens are replaced one by one in AddProjectImportDetails with values
        /// from the job, the project and the task context.
        /// </summary>
        private const string _projectPrefix = "{{projectPrefix}}";
        private const string _importStatus = "{{importStatus}}";
        private const string _projectName = "{{projectName}}";
        private const string _projectImportedBy = "{{importedBy}}";
        private const string _projectInitiatedOn = "{{initiatedOn}}";
        private const string _projectFileSize = "{{fileSize}}";
        private const string _automationInformation = "{{automationInformation}}";
        private const string _excluded = "Excluded";
        private const string _included = "Included";

        private readonly IUserAuthService _userAuthService;
        private readonly string _fileNameSuffixWithExtension;
        private readonly string _summaryTemplateFilePath;
        /// <summary>
        /// Maps each entity type to three template tokens in a fixed order: index 0 receives the
        /// total, index 1 the imported count and index 2 the skipped count.
        /// AddSummaryTableRowsAsync depends on that order and on every list having at least three
        /// entries. Only types present in this map are ever queried for counts.
        /// </summary>
        private readonly Dictionary<MigrationEntityType, List<string>> _entityMap = new Dictionary<MigrationEntityType, List<string>>();
        /// <summary>
        /// CreateSummaryTextFileAsync sets this and Process reads it afterwards, so it stays empty
        /// until the summary file has been written.
        /// </summary>
        private string _summaryFileName = string.Empty;

        public ObjectMigrationLogSummaryProcessor(IProjectImportUtilities<ObjectMigrationLogSummaryProcessor> importUtilities, IUserAuthService userAuthService) : base(importUtilities)
        {
            _userAuthService = userAuthService;

            var executingAssemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            _summaryTemplateFilePath = Path.Combine(executingAssemblyLocation, _assetFolder, _importSummaryTemplateFileName);

            _entityMap[MigrationEntityType.TestCase] = new List<string>()
            {
                "tecas_to",
                "tecas_im",
                "tecas_sk",
            };

            _entityMap[MigrationEntityType.TestSet] = new List<string>()
            {
                "teset_to",
                "teset_im",
                "teset_sk",
            };

            _entityMap[MigrationEntityType.TestCaseRequirement] = new List<string>()
            {
                "requi_to",
                "requi_im",
                "requi_sk",
            };

            _entityMap[MigrationEntityType.ObjectRepository] = new List<string>()
            {
                "oblbl_to",
                "oblbl_im",
                "oblbl_sk",
            };

            _entityMap[MigrationEntityType.CustomField] = new List<string>()
            {
                "cusfv_to",
                "cusfv_im",
                "cusfv_sk",
            };

            _entityMap[MigrationEntityType.TestStep] = new List<string>()
            {
                "tstep_to",
                "tstep_im",
                "tstep_sk",
            };

            _entityMap[MigrationEntityType.TestExecution] = new List<string>()
            {
                "texec_to",
                "texec_im",
                "texec_sk",
            };

            _entityMap[MigrationEntityType.TestCaseLog] = new List<string>()
            {
                "tclog_to",
                "tclog_im",
                "tclog_sk",
            };

            _entityMap[MigrationEntityType.TestSetLog] = new List<string>()
            {
                "tslog_to",
                "tslog_im",
                "tslog_sk",
            };

            _entityMap[MigrationEntityType.Attachment] = new List<string>()
            {
                "attmt_to",
                "attmt_im",
                "attmt_sk",
            };

            _entityMap[MigrationEntityType.Defect] = new List<string>()
            {
                "defct_to",
                "defct_im",
                "defct_sk",
            };

            _entityMap[MigrationEntityType.TestCaseTestCaseMapping] = new List<string>()
            {
                "tstcm_to",
                "tstcm_im",
                "tstcm_sk",
            };

            _entityMap[MigrationEntityType.RequirementTestCaseMapping] = new List<string>()
            {
                "retcm_to",
                "retcm_im",
                "retcm_sk",
            };

            // The timestamp is taken once at construction, so the file name reflects when this
            // processor instance was created, not when Process ran. It has the form
            // year_month_day_hour_minute_second, then four fractional-second digits, then .txt.
            _fileNameSuffixWithExtension = $"{DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss_ffff", CultureInfo.InvariantCulture)}.txt";
        }

        protected override string _migrationStepName => nameof(ObjectMigrationLogSummaryProcessor);

        public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
        {
            _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);
            await _projectMigrationJobService.UpdateJobAsync(new() { Id = migrationJob.Id });
            try
            {
                await CreateSummaryTextFileAsync(migrationJob, migrationTaskContext);
                await AddProjectAttachmentAsync(migrationJob, _summaryFileName);
            }
            catch (Exception e)
            {
                _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, e.GetDetails());
                // Rethrowing after logging lets the failure reach the caller instead of ending
                // this step silently.
                throw;
            }

            _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
        }

        private async Task CreateSummaryTextFileAsync(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context)
        {
            // The name joins the fixed prefix with the suffix built in the constructor, and the
            // file is placed in the job's temp directory.
            _summaryFileName = Path.Combine(context.MigrationJobTempDirectory, $"{_projectImportSummaryFileName}_{_fileNameSuffixWithExtension}");

            var summaryText = await File.ReadAllTextAsync(_summaryTemplateFilePath);

            // Project details are filled before the count rows. Each call returns a new string
            // because string.Replace never modifies the original.
            summaryText = await AddProjectImportDetails(summaryText, migrationJob, context);
            summaryText = await AddSummaryTableRowsAsync(summaryText, migrationJob);

            await File.WriteAllTextAsync(_summaryFileName, summaryText);
        }

        private async Task<string> AddSummaryTableRowsAsync(string summaryText, ProjectMigrationJobDto migrationJob)
        {
            // Runs one count query per mapped entity type, one after another, and replaces that
            // type's three tokens before moving to the next type.
            foreach (var entityType in _entityMap)
            {
                var entityTypeKey = entityType.Key;
                var request = new ObjectMigrationLogCountRequestModel
                {
                    EntityType = entityTypeKey,
                    ProjectMigrationJobId = migrationJob.Id
                };

                var countResult = await _objectMigrationLogService.GetCountAsync(request);
                var totalKey = entityType.Value[0];
                var importedKey = entityType.Value[1];
                var skippedKey = entityType.Value[2];

                // The total is derived as Skipped plus Imported rather than read separately. Each
                // number is right-padded to its token's length so fixed-width columns stay
                // aligned: Imported 40 and Skipped 2 give "42" padded to eight characters, that is
                // "42" followed by six spaces. A number longer than its token is written unpadded
                // and widens that column.
                summaryText = summaryText.Replace(totalKey, (countResult.Skipped + countResult.Imported).ToString(CultureInfo.InvariantCulture).PadRight(totalKey.Length));
                summaryText = summaryText.Replace(importedKey, countResult.Imported.ToString(CultureInfo.InvariantCulture).PadRight(importedKey.Length));
                summaryText = summaryText.Replace(skippedKey, countResult.Skipped.ToString(CultureInfo.InvariantCulture).PadRight(skippedKey.Length));
            }

            return summaryText;
        }

        private async Task<string> AddProjectImportDetails(string summaryText, ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context)
        {
            var userDto = await _userAuthService.GetUserByIdAsync(migrationJob.CreatedBy);
            // The email is preferred; the user name is used only when the email is null, empty or
            // whitespace.
            var importedBy = string.IsNullOrWhiteSpace(userDto.Email) ? userDto.UserName : userDto.Email;
            // Created and PackageSize must both have values, because .Value on an empty nullable
            // throws InvalidOperationException. The date uses invariant culture with a 12-hour
            // clock and an AM/PM marker.
            var initiatedOn = migrationJob.Created.Value.ToString("dd MMM, yyyy hh:mm tt UTCzzzz", CultureInfo.InvariantCulture);
            var fileSize = FileSizeHelper.GetSize(migrationJob.PackageSize.Value, 2);

            // Automation information counts as included when no import options are set
            var isAutomationInformationIncluded = ProjectMigrationHelper.GetProjectImportJobOptions(migrationJob)?.PreserveAutomationInformation;
            // A null from either absent options or an unset flag becomes true here, so the .Value
            // read on the next line cannot throw.
            isAutomationInformationIncluded = isAutomationInformationIncluded.HasValue ? isAutomationInformationIncluded : true;
            var automationInformation = isAutomationInformationIncluded.Value ? _included : _excluded;

            summaryText = summaryText.Replace(_projectName, migrationJob.ProjectDetails.Name);
            summaryText = summaryText.Replace(_projectPrefix, migrationJob.ProjectDetails.Prefix);
            // The status text is the enum member's name: Complete_With_Errors when context.IsError
            // is true, otherwise Complete_With_Success.
            summaryText = summaryText.Replace(_importStatus, (context.IsError? MigrationJobStatus.Complete_With_Errors: MigrationJobStatus.Complete_With_Success).ToString());
            summaryText = summaryText.Replace(_projectImportedBy, importedBy);
            summaryText = summaryText.Replace(_projectInitiatedOn, initiatedOn);
            summaryText = summaryText.Replace(_projectFileSize, fileSize);
            summaryText = summaryText.Replace(_automationInformation, automationInformation);

            return summaryText;
        }
    }
}
