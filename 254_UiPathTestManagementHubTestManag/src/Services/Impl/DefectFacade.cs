/*
 * Manages defects raised from failed test case logs: it creates them, reads them together with the
 * records of any external defect connector, lists and downloads their screenshots, deletes them,
 * and looks up the tests and requirements linked to them. Creation first checks how many defect
 * connectors the project has and whether the project is deleted. It then builds a name and a
 * markdown description from the log, saves the defect, links it to the log and publishes a
 * DefectCreated event on the service bus. Attachment calls are routed by execution type: manual
 * runs use test step log attachments, and automated runs use stored assertion attachments or
 * Orchestrator. Scoped services come from a fresh scope created in each method, and that scope is
 * disposed when the method returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AutoMapper;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using TestExecutionDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestExecutionDto;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public class DefectFacade : IDefectFacade
    {
        private readonly ILogger<DefectFacade> _logger;
		private readonly IDefectService _defectService;
		private readonly IConnectorFacade _connectorFacade;
		private readonly Abstractions.ServiceInterfaces.ITestCaseLogService _testCaseLogService;
		private readonly ITestStepLogService _testStepLogService;
		private readonly ITestExecutionService _testExecutionService;
		private readonly ITestCaseLogAssertionService _testCaseLogAssertionService;
		/// <summary>
		/// Remote services are reached through proxies, and every call goes through the proxy's
		/// Service property.
		/// </summary>
		private readonly IServiceProxy<IAttachmentService> _attachmentServiceProxy;
		private readonly IServiceProxy<IAssertionAttachmentService> _assertionAttachmentServiceProxy;
		private readonly IServiceProxy<IOrchestratorSharedService> _orchestratorServiceProxy;
		private readonly IMapper _mapper;
		private readonly ISimpleServiceBus _simpleServiceBus;
        /// <summary>
        /// Used to resolve scoped services such as ITestCaseService inside a short-lived scope,
        /// because they are not injected directly into this class.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public DefectFacade(
			ILogger<DefectFacade> logger,
			IMapper mapper,
			IDefectService defectService,
			IConnectorFacade connectorFacade,
			Abstractions.ServiceInterfaces.ITestCaseLogService testCaseLogService,
			ITestStepLogService testStepLogService,
			ITestExecutionService testExecutionService,
			ITestCaseLogAssertionService testCaseLogAssertionService,
			IServiceProxy<IAttachmentService> attachmentServiceProxy,
			IServiceProxy<IAssertionAttachmentService> assertionAttachmentServiceProxy,
			IServiceProxy<IOrchestratorSharedService> orchestratorServiceProxy,
			ISimpleServiceBus simpleServiceBus,
            IServiceScopeFactory serviceScopeFactory
		)
		{
			// Nulls among the checked dependencies fail at construction with ArgumentNullException
			// instead of at first use.
			this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
			this._defectService = defectService ?? throw new ArgumentNullException(nameof(defectService));
			this._connectorFacade = connectorFacade ?? throw new ArgumentNullException(nameof(connectorFacade));
			this._testCaseLogService = testCaseLogService ?? throw new ArgumentNullException(nameof(testCaseLogService));
			this._testStepLogService = testStepLogService ?? throw new ArgumentNullException(nameof(testStepLogService));
			this._testExecutionService = testExecutionService ?? throw new ArgumentNullException(nameof(testExecutionService));
			this._testCaseLogAssertionService = testCaseLogAssertionService ?? throw new ArgumentNullException(nameof(testCaseLogAssertionService));
			this._attachmentServiceProxy = attachmentServiceProxy ?? throw new ArgumentNullException(nameof(attachmentServiceProxy));
			this._orchestratorServiceProxy = orchestratorServiceProxy ?? throw new ArgumentNullException(nameof(orchestratorServiceProxy));
			this._mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
			this._simpleServiceBus = simpleServiceBus ?? throw new ArgumentNullException(nameof(simpleServiceBus));
            this._serviceScopeFactory = serviceScopeFactory;
            this._assertionAttachmentServiceProxy = assertionAttachmentServiceProxy;
		}

		/// <summary>
		/// Looks up the log and its execution, validates the project, then either creates a new
		/// defect or reuses the one already linked to the log. In both cases it publishes a
		/// DefectCreated event and returns the defect.
		/// </summary>
		public async Task<DefectDto> CreateAsync(CreateDefectFromTestCaseLog command)
		{
			var testCaseLog = await _testCaseLogService.GetTestCaseLogByAllIds(command.TestCaseId, command.TestExecutionId, command.VariationId, true);
			var testExecution = await _testExecutionService.GetByIdAsync(testCaseLog.TestExecutionId);

			// Only connectors whose capabilities include defect sync are counted. Zero or one such
			// connector lets creation continue, and two or more make the target ambiguous, so
			// creation is rejected.
			var syncDefectConnectorsOfProject = (await _connectorFacade.GetAllByProjectIdAsync(testExecution.ProjectId)).Count(c => c.Capabilities.SyncDefects);
			if (syncDefectConnectorsOfProject > 1)
            {
				this._logger.LogWarning($"Defect creation failed. Multiple defect connections for this project: {testExecution.ProjectId}");
				throw new CustomInvalidOperationException(
					ApplicationErrorCode.Connector_Single_Defect_Connection_Per_Project_On_Defect_Creation,
					ErrorCodes.Connector_Single_Defect_Connection_Per_Project_On_Defect_Creation,
					new KeyValuePair<string, object>("projectId", testExecution.ProjectId)
				);
			}

			//Create the required Scope since Scoped services are used
            using var scope = _serviceScopeFactory.CreateScope();
            // The scope is disposed at the end of the method, so the provider resolved here must
            // not be kept beyond this call.
            var projectStatusProvider = scope.ServiceProvider.GetRequiredService<IProjectStatusProvider>();
            var isProjectDeleted = await projectStatusProvider.IsProjectDeleted(testExecution.ProjectId);
            if (isProjectDeleted)
            {
                throw new CustomInvalidOperationException(
                ApplicationErrorCode.NotFound_Project_WithId,
                string.Format(ErrorCodes.NotFound_Project_WithId, testExecution.ProjectId),
                new KeyValuePair<string, object>("id", testExecution.ProjectId));
            }

			DefectDto defect;
			// An empty DefectId means the log has no defect yet. Any other value sends the flow to
			// the branch that retries publishing for the existing defect.
			if (testCaseLog.DefectId == Guid.Empty)
			{
				var preparedDefect = await GetCreateDefectCommandAsync(testCaseLog, command, testExecution);
				defect = await _defectService.CreateAsync(preparedDefect);
				// Linking the new defect to the log means a repeated call for the same log takes
				// the else branch and does not create a duplicate.
				await _testCaseLogService.SetDefectIdAsync(command.TestCaseId, command.TestExecutionId, command.VariationId, defect.Id);
			}
			else
			{
				defect = await _defectService.GetAsync(testCaseLog.DefectId, true);
				// A defect whose sync is still running or has already succeeded is rejected. Any
				// other status falls through, and the event is published again for the same
				// defect, with no new record created.
				if (defect.SyncStatus == SyncStatus.InProgress)
                {
					throw new CustomInvalidOperationException(
					ApplicationErrorCode.Defect_Creation_In_Progress,
					ErrorCodes.Defect_Creation_In_Progress);
				}

				if (defect.SyncStatus == SyncStatus.Success)
				{
					throw new CustomInvalidOperationException(
					ApplicationErrorCode.Defect_Creation_In_Progress,
					ErrorCodes.Defect_Already_Exists);
				}
			}

			// The event is first filled from the defect and then from the command, so members the
			// command maps overwrite the defect's values. TestCaseLogId is set last so that it
			// always holds the log's id.
			var defectCreated = _mapper.Map<DefectCreated>(defect);
			_mapper.Map(command, defectCreated);
			defectCreated.TestCaseLogId = testCaseLog.Id;

			await this._simpleServiceBus.Publish(defectCreated);

			return defect;
		}

		/// <summary>
		/// Returns the connector record for a defect, with Synchronized set to show whether one
		/// exists. An unknown defect id raises a not-found error.
		/// </summary>
		public async Task<ConnectorDefectDto> GetByDefectIdAsync(Guid defectId)
		{
			var baseDefectexists = await _defectService.CheckIfExistsAsync(defectId);
			if (!baseDefectexists)
            {
				throw new CustomNotFoundException(ErrorCodes.NotFound_ConnectorDefect, new KeyValuePair<string, object>("id", defectId));
			}

			var connectorDefect = await _defectService.GetConnectorDefectByDefectIdAsync(defectId);
			// A defect with no connector record still gets a result that carries only its id, so
			// callers never receive null.
			if (connectorDefect == null)
			{
				// it means it has no connector attached
				connectorDefect = new ConnectorDefectDto
				{
					DefectId = defectId,
					Synchronized = false
				};
			}
			else
            {
				connectorDefect.Synchronized = true;
			}

			return connectorDefect;
		}

		/// <summary>
		/// Returns the defect with its sync status and external link filled in from the connector
		/// record when one exists. A missing defect raises a not-found error.
		/// </summary>
		public async Task<DefectDto> GetDefectByIdAsync(Guid defectId)
		{
			var baseDefect = await _defectService.GetAsync(defectId);
			if(baseDefect == null)
            {
				throw new CustomNotFoundException(ErrorCodes.NotFound_ConnectorDefect, new KeyValuePair<string, object>("id", defectId));
			}

			var connectorDefect = await _defectService.GetConnectorDefectByDefectIdAsync(defectId);
			SetConnectDefectToDefectDto(baseDefect, connectorDefect);
			return baseDefect;
		}

		/// <summary>
		/// Builds the CreateDefect command by resolving the test case and the log text from a scope
		/// that lasts only for this call.
		/// </summary>
		private async Task<CreateDefect> GetCreateDefectCommandAsync(TestCaseLogDto testCaseLog, CreateDefectFromTestCaseLog command, TestExecutionDto testExecution)
		{
            //Create the required Scope since Scoped services are used
            using var scope = _serviceScopeFactory.CreateScope();
            var defectAttachmentFacade = scope.ServiceProvider.GetRequiredService<IDefectAttachmentFacade>();
            var testCaseService = scope.ServiceProvider.GetRequiredService<ITestCaseService>();

            var testCase = await testCaseService.GetByIdAsync(command.TestCaseId);
			// For example, test case "Login" with result Failed gives the name "Login — Failed".
			// The same name also forms the first line of the description.
			var defectName = $"{testCase.Name} — {testCaseLog.Result}";
			// The variation line appears only when the log has a non-blank VariationId. It carries
			// its own newline so that an empty value leaves no blank line behind.
			var variationId = string.IsNullOrWhiteSpace(testCaseLog.VariationId) ? string.Empty : $"Data Variation Id: {testCaseLog.VariationId}{Environment.NewLine}";
			var description = defectName + Environment.NewLine +
				$"Start time: {testCaseLog.ExecutionStart}" + Environment.NewLine +
				$"Duration: {testCaseLog.ExecutionEnd - testCaseLog.ExecutionStart}" + Environment.NewLine +
				variationId +
				$"Details: [Test Manager]({command.LinkToTestCaseLog})" + Environment.NewLine;

			// Log text, when present, is appended after a blank line as a markdown table.
			var logs = await defectAttachmentFacade.GetLogs(testCaseLog.Id);
			if (!logs.IsNullOrWhiteSpace())
			{
				description += Environment.NewLine + ConvertLogsToMarkDownTable(logs);
			}

			return new CreateDefect
			{
				CorrelationId = command.CorrelationId,
				ProjectId = testExecution.ProjectId,
				Name = defectName,
				Description = description
			};
		}

		/// <summary>
		/// Turns pipe-separated log lines into a markdown table whose first non-blank line is the
		/// header. A single line is returned unchanged because there are no rows to tabulate.
		/// </summary>
		private string ConvertLogsToMarkDownTable(string logs)
		{
			if (logs.IsNullOrWhiteSpace())
			{
				return string.Empty;
			}

			// The split accepts both CRLF and LF endings and drops blank lines, so stray empty
			// lines do not become empty table rows.
			var lines = logs.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).Where(x => !x.IsNullOrWhiteSpace()).ToList();
			//No logs
			if (lines.Count == 1)
            {
				// The original string is returned here, not the trimmed line, so any blank lines
				// around it are kept.
				return logs;
			}

			var sb = new StringBuilder();
			// Each line after the header becomes one row. A row is not padded or trimmed to match
			// the header's column count.
			PopulateLogHeader(lines[0], sb);
			for (var i = 1; i < lines.Count; i++)
			{
				PopulateLogRow(lines[i], sb);
			}

			return sb.ToString();
		}

		private static void PopulateLogHeader(string header, StringBuilder sb)
		{
			PopulateLogRow(header, sb);
			// The delimiter needs one column per cell, which is the number of pipes plus one. For
			// example, the header "Time|Level|Message" has 2 pipes, giving "|---|---|---|".
			var len = header.Count(x => x == '|');
			var headerDelimiter = new StringBuilder().Insert(0, "|---", len + 1).Append('|').ToString();
			sb.AppendLine(headerDelimiter);
		}

		private static void PopulateLogRow(string line, StringBuilder sb)
		{
			// Spaces around each inner pipe keep the cells readable, and the outer pipes close the
			// row. For example, "a|b" becomes "| a | b |".
			sb.AppendFormat("| {0} |", line.Replace("|", " | "));
			sb.AppendLine();
		}

		/// <summary>
		/// Resolves the defect's log and execution, then lists screenshots according to how the
		/// execution was run.
		/// </summary>
		public async Task<PagingModel<BaseAttachmentDto>> GetAttachments(Guid defectId, PagingSortingRequestModel pagingSortingRequest)
		{
			var testCaseLog = await this._testCaseLogService.GetByDefectIdAsync(defectId);
			var testExecution = await this._testExecutionService.GetByIdAsync(testCaseLog.TestExecutionId);
			switch (testExecution.ExecutionType)
			{
				case ExecutionType.Automated:
					return await GetAutomatedExecutionScreenshots(testExecution.Source, testCaseLog, pagingSortingRequest);
				case ExecutionType.Manual:
					var testStepLogs = await _testStepLogService.GetByTestCaseLogId(testCaseLog.Id);
					return await GetManualExecutionScreenshots(testStepLogs, pagingSortingRequest);
				// Execution types other than automated and manual have no screenshot source, so an
				// empty first page is returned using the requested page size.
				default:
					return new PagingModel<BaseAttachmentDto>(
							0,
							pagingSortingRequest.Top,
							1,
							Enumerable.Empty<BaseAttachmentDto>()
						);

			}
		}

		/// <summary>
		/// Downloads one attachment of the defect. It returns null when the id cannot be resolved
		/// or the execution type has no download path.
		/// </summary>
		public async Task<DownloadDto> DownloadAttachment(Guid defectId, string attachmentId)
		{
			var testCaseLog = await this._testCaseLogService.GetByDefectIdAsync(defectId);
			var testExecution = await this._testExecutionService.GetByIdAsync(testCaseLog.TestExecutionId);
            DownloadDto downloadDto = null;

            switch (testExecution.ExecutionType)
			{
				case ExecutionType.Automated:
					downloadDto = await DownloadAutomatedExecutionScreenshot(testExecution.Source, testExecution.Id, testCaseLog, attachmentId);
					break;
				case ExecutionType.Manual:
                    // A manual attachment id must be a GUID. A parse failure, or any error raised
                    // by the download itself, is logged here and leaves the result null instead of
                    // throwing.
                    try
                    {
                        downloadDto = await DownloadManualExecutionScreenshot(new Guid(attachmentId));
                    }
                    catch (Exception e)
                    {
                        this._logger.LogError(e, "Error parsing attachmentId {attachmentId}, not a valid Guid", attachmentId);
                    }
					break;
			}

			return downloadDto;
		}

		private async Task<PagingModel<BaseAttachmentDto>> GetAutomatedExecutionScreenshots(
			Source executionSource,
			TestCaseLogDto testCaseLog,
			PagingSortingRequestModel pagingSortingRequest)
		{
			// Screenshots are read from local storage when Test Manager ran the execution or the
			// log has finished syncing. Otherwise they are fetched live from Orchestrator.
			if (executionSource == Source.TestManager || testCaseLog.SynchronizationComplete)
			{
				return await GetAutomatedExecutionScreenshotsInternally(testCaseLog.Id, pagingSortingRequest);
			}

			return await GetOrchestratorScreenshots(testCaseLog.TestCaseId, testCaseLog.TestExecutionId, testCaseLog.VariationId);
		}

		private async Task<PagingModel<BaseAttachmentDto>> GetAutomatedExecutionScreenshotsInternally(Guid testCaseLogId, PagingSortingRequestModel pagingSortingRequestModel)
		{
			var assertions = await _testCaseLogAssertionService.GetAllAsync(testCaseLogId);
			var assertionIdsWithScreenshots = assertions
				.Where(l => l.HasAttachment)
				.Select(x => x.Id)
				.ToList();
			var attachments = await _assertionAttachmentServiceProxy.Service.GetAssertionAttachmentsByAssertionIdsAsync(assertionIdsWithScreenshots, pagingSortingRequestModel);

			var items = attachments.Items
				.Select(x => new BaseAttachmentDto { Id = x.Id.ToString(), FileName = x.FileName })
				.ToList();
			return new PagingModel<BaseAttachmentDto>(
				attachments.TotalItems,
				attachments.MaxPageSize,
				attachments.CurrentPage,
				items
			);
		}

		/// <summary>
		/// Orchestrator assertions are fetched in a single call, so the request's paging is not
		/// applied. Every assertion with a screenshot comes back as one page whose size equals the
		/// item count.
		/// </summary>
		private async Task<PagingModel<BaseAttachmentDto>> GetOrchestratorScreenshots(Guid testCaseId, Guid testExecutionId, string variationId)
		{
			// fetch assertions with screenshots
			var executionWithFolderId = await this._orchestratorServiceProxy.Service.GetTestCaseExecutionIdAndFolderKeysAsync(testCaseId, testExecutionId, variationId, true);
			var assertions = await this._orchestratorServiceProxy.Service.GetAssertionsByTestCaseLogAsync(executionWithFolderId);
			var items = assertions
				.Where(x => x.HasScreenshot)
				.Select(x => new BaseAttachmentDto
				{
					Id = $"{x.Id}",
					FileName = $"screenshot_{x.Id}.jpg"
				})
				.ToList();

			// For example, 3 screenshots give total 3, page size 3 and page 1.
			return new PagingModel<BaseAttachmentDto>(
				items.Count,
				items.Count,
				1,
				items);
		}

		/// <summary>
		/// Null or empty step logs give an empty first page. Errors while fetching are logged as
		/// warnings and also give an empty page, so listing never fails the request.
		/// </summary>
		private async Task<PagingModel<BaseAttachmentDto>> GetManualExecutionScreenshots(IEnumerable<TestStepLogDto> testStepLogs, PagingSortingRequestModel pagingSortingRequestModel)
		{
			if (testStepLogs != null && testStepLogs.Any())
			{
				try
				{
					// Only step logs flagged as having an attachment are passed on, which keeps
					// the attachment query limited to objects that can match.
					var logsWithAttachments = testStepLogs
						.Where(l => l.HasAttachment)
						.Select(x => x.Id)
						.AsEnumerable();
					return await TestManagerScreenshots(logsWithAttachments, pagingSortingRequestModel);
				}
				catch (Exception e)
				{
					this._logger.LogWarning(e, "Error fetching attachments");
				}
			}

			return new PagingModel<BaseAttachmentDto>(
					0,
					pagingSortingRequestModel.Top,
					1,
					Enumerable.Empty<BaseAttachmentDto>()
				);
		}


		/// <summary>
		/// Requests the page of attachments that belong to any of the given step log ids, then maps
		/// each to an id and a file name.
		/// </summary>
		private async Task<PagingModel<BaseAttachmentDto>> TestManagerScreenshots(IEnumerable<Guid> logsWithAttachments, PagingSortingRequestModel pagingSortingRequest)
		{
			var attachments = await _attachmentServiceProxy.Service.GetPagedAttachmentsForObjectIdsAsync(logsWithAttachments, pagingSortingRequest, null);
			var items = attachments.Items
				.Select(x => new BaseAttachmentDto
				{
					Id = x.Id.ToString(),
					FileName = x.FileName
				})
				.ToList();
			return new PagingModel<BaseAttachmentDto>(
				attachments.TotalItems,
				attachments.MaxPageSize,
				attachments.CurrentPage,
				items
			);
		}

		private async Task<DownloadDto> DownloadAutomatedExecutionScreenshot(
			Source executionSource,
			Guid testExecutionId,
			TestCaseLogDto testCaseLog,
			string attachmentOrAssertionIdStr)
		{
			// Local assertion attachments use GUID ids. When local storage applies but the id does
			// not parse as a GUID, the code falls through to the numeric Orchestrator path.
			if((executionSource == Source.TestManager || testCaseLog.SynchronizationComplete) && Guid.TryParse(attachmentOrAssertionIdStr, out Guid attachmentId))
            {
				return await DownloadAutomatedExecutionScreenshotInternally(attachmentId);
            }

			// Orchestrator assertion ids are numbers, which matches the ids produced in
			// GetOrchestratorScreenshots. An id that is neither form returns null.
			if(long.TryParse(attachmentOrAssertionIdStr, out long assertionIdLong))
            {
				return await this.DownloadOrchestratorScreenshot(testExecutionId, assertionIdLong);
			}

			//If we didn't encounter any of the above scenarios there's no point on trying anything else, return a null DTO
			return null;
		}

		private Task<DownloadDto> DownloadAutomatedExecutionScreenshotInternally(Guid attachmentId)
		{
			return _assertionAttachmentServiceProxy.Service.DownloadByIdAsync(attachmentId);
		}

		private async Task<DownloadDto> DownloadOrchestratorScreenshot(Guid testExecutionId, long assertionId)
		{
			var (screenshot, contentType) = await _orchestratorServiceProxy.Service.GetScreenshotAsStreamByAssertionIdAsync(testExecutionId, assertionId);
			// The file extension follows the returned content type. For example, assertion 42 with
			// a content type that maps to no extension becomes "screenshot_42.jpg".
			string extension = MimeTypeMapper.GetExtensionFor(contentType) ?? ".jpg";
			return new DownloadDto
			{
				Stream = screenshot,
				FileName = $"screenshot_{assertionId}{extension}"
			};
		}

		private Task<DownloadDto> DownloadManualExecutionScreenshot(Guid attachmentId)
		{
			return _attachmentServiceProxy.Service.GetDownloadStreamForIdAsync(attachmentId);
		}

		public async Task<PagingModel<DefectDto>> GetAllAsync(DefectsRequestModel requestModel)
		{
			// Reads the page of defects, then fetches all their connector records in one batch
			// call instead of one call per defect.
			var defectsPage = await _defectService.GetAllAsync(requestModel);
			var defectIds = defectsPage.Items.Select(d => d.Id).ToArray();
			var connectorDefects = await _defectService.GetConnectorDefectsByDefectIdsAsync(defectIds);

			// The lookup keys connector records by defect id, so each defect on the page finds its
			// record without scanning the whole list.
			var connectorDefectsLookUp = connectorDefects.ToLookup(x => x.DefectId);
			defectsPage.Items = defectsPage.Items.Select(defect => SetConnectDefectToDefectDto(defect, connectorDefectsLookUp)).ToList();

			return defectsPage;
		}

		/// <summary>
		/// Changes the given defect in place. A matching connector record marks it as synced and
		/// copies the external link and key. Without a record, the defect is returned unchanged.
		/// </summary>
		private DefectDto SetConnectDefectToDefectDto(DefectDto defect, ConnectorDefectDto connectorDefect)
		{
			if (connectorDefect == null)
			{
				return defect;
			}

			defect.SyncStatus = SyncStatus.Success;
			defect.Link = connectorDefect.ExternalLink;
			defect.LinkLabel = connectorDefect.ExternalKey;
			return defect;
		}

		private DefectDto SetConnectDefectToDefectDto(DefectDto defect, ILookup<Guid, ConnectorDefectDto> connectorDefectsLookUp)
        {
			// When several connector records share a defect id, only the first is used.
			if (connectorDefectsLookUp.Contains(defect.Id) && connectorDefectsLookUp[defect.Id].Any())
			{
				return SetConnectDefectToDefectDto(defect, connectorDefectsLookUp[defect.Id].First());
            }
			return defect;
        }

		public async Task<IEnumerable<RequirementDto>> GetRequirementsByDefectIdAsync(Guid defectId)
		{
            //Create the required Scope since Scoped services are used
            using var scope = _serviceScopeFactory.CreateScope();
            var testCaseService = scope.ServiceProvider.GetRequiredService<ITestCaseService>();

            // Goes through the checked lookup, so an unlinked defect raises a not-found error
            // before the test case service is called.
            var testCaseLog = await GetTestCaseLogByDefectIdAsync(defectId);
			return await testCaseService.GetRequirementsByTestCaseIdAsync(testCaseLog.TestCaseId);
		}
		
		public async Task<TestExecutionDto> GetTestExecutionByDefectIdAsync(Guid defectId)
		{
			var testCaseLog = await GetTestCaseLogByDefectIdAsync(defectId);
			var testExecution = await _testExecutionService.GetByIdAsync(testCaseLog.TestExecutionId);
			return testExecution;
		}

		public async Task<TestCaseLogDto> GetTestCaseLogByDefectIdAsync(Guid defectId)
		{
            var testCaseLog = await this._testCaseLogService.GetByDefectIdAsync(defectId);
            // A defect with no linked log is reported as not found instead of returning null to
            // callers that dereference it.
            if (testCaseLog == null)
            {
                throw new CustomNotFoundException(ErrorCodes.Related_TestCaseLog_For_Defect_Not_Found,
                    new KeyValuePair<string, object>("defectId", defectId));
            }
            return testCaseLog;
		}

		public async Task<TestCaseDto> GetTestCaseByDefectIdAsync(Guid defectId)
		{
            //Create the required Scope since Scoped services are used
            using var scope = _serviceScopeFactory.CreateScope();
            var testCaseService = scope.ServiceProvider.GetRequiredService<ITestCaseService>();

            var testCaseLog = await GetTestCaseLogByDefectIdAsync(defectId);
			var testCase = await testCaseService.GetByIdAsync(testCaseLog.TestCaseId);
			return testCase;
		}

		public async Task DeleteAsync(DeleteDefect deleteDefect)
		{
			// Logs are unlinked before the defect is deleted, so none of them keeps a DefectId
			// that points to a removed defect.
			var unlinkTestCaseLog = _mapper.Map<UnlinkTestCaseLogFromDeletedDefect>(deleteDefect);			
			await this._testCaseLogService.UnlinkFromDeletedDefectAsync(unlinkTestCaseLog);
			await this._defectService.DeleteAsync(deleteDefect);
		}

        public async Task<IEnumerable<DefectDto>> GetDefectsByRequirementIdAsync(Guid requirementId)
        {
            //Create the required Scope since Scoped services are used
            using var scope = _serviceScopeFactory.CreateScope();
            var requirementService = scope.ServiceProvider.GetRequiredService<IRequirementService>();

            var testcaseIds = await requirementService.GetAssignedTestCaseIdsAsync(requirementId);
            // A requirement with no assigned test cases returns early and skips the defect query
            // altogether.
            if (!testcaseIds.Any())
            {
                return Enumerable.Empty<DefectDto>();
            }

            return await _defectService.GetDefectsByTestCaseIdsAsync(testcaseIds);
        }
    }
}
