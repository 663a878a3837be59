/*
 * Runs one queued request to generate test cases for a requirement with an LLM and records the
 * outcome on an LLM activity record. ExecuteAsync sets a scoped operation context from the task
 * and its arguments, resolves services from a fresh DI scope into fields, marks the activity
 * InProgress, then builds a prompt from the requirement description plus the content of its newest
 * .txt, .doc or .docx attachment. The validated JSON test cases are stored with status Completed
 * and a bus notification is sent. When the last allowed attempt fails, the activity is deleted and
 * a RetriesExceeded notification is sent instead.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Abstractions.Commands;
using UiPath.TestManagementHub.AISolutions.Abstractions.DTOs;
using UiPath.TestManagementHub.AISolutions.Abstractions.Enums;
using UiPath.TestManagementHub.AISolutions.Abstractions.Prompts;
using UiPath.TestManagementHub.AISolutions.Abstractions.Services;
using UiPath.TestManagementHub.AISolutions.Services;
using UiPath.TestManagementHub.AISolutions.Services.Impl;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.RequestModels;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.AISolutions.BackgroundTasks;

[BackgroundTaskHandler("GenerateTestCasesBackgroundTaskHandler")]
public class GenerateTestCasesBackgroundTaskHandler : IBackgroundTaskHandler<GenerateTestCasesBackgroundTaskArgs, AISolutionsBackgroundTask>
{
    public const string HandlerName = "GenerateTestCasesBackgroundTaskHandler";

    private readonly ILogger<GenerateTestCasesBackgroundTaskHandler> _logger;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly AISolutionsConfiguration _aiSolutionsConfiguration;

    /// <summary>
    /// These fields are filled by InitializeServices from the per-run scope, so every helper below
    /// needs that call to have run first; after ExecuteAsync returns, the scope is disposed and the
    /// fields still point at its services.
    /// </summary>
    private ILlmActivityService _llmActivityService = null!;
    private ILlmGatewayService _llmGatewayService = null!;
    private ISimpleServiceBus _simpleService = null!;
    private IRequirementService _requirementService = null!;
    private IAttachmentService _attachmentService = null!;
    private IProjectService _projectService = null!;

    public GenerateTestCasesBackgroundTaskHandler(
        ILogger<GenerateTestCasesBackgroundTaskHandler> logger,
        IOptions<AISolutionsConfiguration> aiSolutionsConfiguration,
        IOperationContextAccessor operationContextAccessor,
        IServiceScopeFactory serviceScopeFactory)
    {
        _logger = logger;
        _operationContextAccessor = operationContextAccessor;
        _serviceScopeFactory = serviceScopeFactory;
        _aiSolutionsConfiguration = aiSolutionsConfiguration.Value;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(GenerateTestCasesBackgroundTaskArgs args, AISolutionsBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        // The tenant, account, project and user come from the task arguments, and the rest of the
        // run reads them back from OperationContext (the attachment query's ProjectId, the
        // notification's TenantKey and UserId); a task with no correlation id gets a new random
        // one.
        var opctx = _operationContextAccessor.SetScoped(context => context.WithTenant(backgroundTask.TenantId, args.TenantName)
            .WithAccount(args.AccountId, args.AccountName)
            .WithProject(args.ProjectId)
            .WithUserContext(args.UserContext)
            .WithCorrelationId(backgroundTask.CorrelationId ?? Guid.NewGuid()));

        try
        {
            _logger.LogInformation($"{nameof(GenerateTestCasesBackgroundTaskHandler)} started.");
            // The scope lives until ExecuteAsync returns, so the services stay usable through the
            // catch block as well.
            using var scope = _serviceScopeFactory.CreateScope();
            var serviceProvider = scope.ServiceProvider;
            InitializeServices(serviceProvider);

            try
            {
                // Marked InProgress with an empty response before the LLM call, so the record
                // shows the run has started even if generation later throws.
                await UpdateLlmActivityAsync(args.LlmActivityId, ActivityStatus.InProgress);
                var response = await GenerateTestCasesAsync(args);

                // All OK
                await UpdateLlmActivityAsync(args.LlmActivityId, ActivityStatus.Completed, response);
                await SendNotificationAsync(args, ActivityStatus.Completed);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(GenerateTestCasesBackgroundTaskHandler)} failed.");

                // Rethrowing leaves the retry to the scheduler. For example, with MaxRetries 3,
                // attempts with RetryCount 0, 1 and 2 rethrow; at RetryCount 3 the activity is
                // deleted and the task still reports Ok.
                if (backgroundTask.RetryCount < backgroundTask.MaxRetries)
                {
                    throw;
                }

                // On the final failure the activity is removed rather than marked failed, under
                // the same correlation id as the context set above.
                await _llmActivityService.DeleteLlmActivityAsync(new DeleteLlmActivityCommand
                {
                    Id = args.LlmActivityId,
                    CorrelationId = _operationContextAccessor.OperationContext.CorrelationId
                }.UseCommandContext(_operationContextAccessor));

                await SendNotificationAsync(args, ActivityStatus.RetriesExceeded);
                // Ok is returned after exhausted retries so the failure is not reported to the
                // scheduler a further time; the RetriesExceeded notification carries the outcome.
                return BackgroundTaskResult.Ok;
            }

            _logger.LogInformation($"{nameof(GenerateTestCasesBackgroundTaskHandler)} finished.");
            return BackgroundTaskResult.Ok;
        }
        finally
        {
            // Disposing ends the scoped context set at the top, on success, rethrow and final
            // failure alike.
            opctx?.Dispose();
        }
    }

    private async Task SendNotificationAsync(GenerateTestCasesBackgroundTaskArgs args, ActivityStatus status)
    {
        // The requirement and project are fetched only for the names and keys shown in the
        // notification; a null from either lookup would throw here, and in the catch path that
        // exception escapes ExecuteAsync.
        var requirement = await _requirementService.GetByIdAsync(args.RequirementId);
        var project = await _projectService.GetByIdAsync(args.ProjectId);

        var message = new LlmTestCasesGenerationNotification
        {
            ProjectPrefix = project.ProjectPrefix!,
            RequirementObjectKey = requirement.ObjKey!,
            RequirementName = requirement.Name,
            Status = status,
            TenantId = _operationContextAccessor.OperationContext.TenantKey!.Value,
            UserId = _operationContextAccessor.OperationContext.UserContext.UserId,
            LlmActivityId = args.LlmActivityId
        }.UseCommandContext(_operationContextAccessor);

        await _simpleService.Send(message);
    }

    private void InitializeServices(IServiceProvider serviceProvider)
    {
        _llmActivityService = serviceProvider.GetRequiredService<ILlmActivityService>();
        _llmGatewayService = serviceProvider.GetRequiredService<ILlmGatewayService>();
        _simpleService = serviceProvider.GetRequiredService<ISimpleServiceBus>();
        _requirementService = serviceProvider.GetRequiredService<IRequirementService>();
        _attachmentService = serviceProvider.GetRequiredService<IAttachmentService>();
        _projectService = serviceProvider.GetRequiredService<IProjectService>();
    }

    /// <summary>
    /// The response defaults to an empty string, so the InProgress update stores "" and only the
    /// Completed update carries the generated JSON.
    /// </summary>
    private async Task UpdateLlmActivityAsync(Guid llmActivityId, ActivityStatus newStatus, string generatedTestCases = "") =>
        await _llmActivityService.UpdateLlmActivityAsync(new UpdateLlmActivityCommand
        {
            Id = llmActivityId,
            ActivityStatus = newStatus,
            Response = generatedTestCases
        }.UseCommandContext(_operationContextAccessor));

    private async Task<string> GenerateTestCasesAsync(GenerateTestCasesBackgroundTaskArgs args)
    {
        var requirement = await _requirementService.GetByIdAsync(args.RequirementId);

        (var attachmentFileExtension, var downloadDto) = await GetAttachmentAsStreamAsync(args.RequirementId);
        var attachmentContent = string.Empty;

        // Without an attachment, attachmentContent stays empty and the prompt is built from the
        // description alone.
        if (downloadDto is not null)
        {
            attachmentContent = downloadDto.Stream.GetDocEmbedding(attachmentFileExtension);
        }

        var options = new GenerateTestCasesPromptOptions(requirement.Description!, attachmentContent);
        var response = await _llmGatewayService.InvokeOpenAIApiAsync<string>(_aiSolutionsConfiguration.AIGenerateTestCaseModelName, options);

        // The reply is a string; ExtractJson yields the JSON items that are checked one by one
        // below.
        var parsedResponse = response.ExtractJson();
        JArray models = new();
        foreach (var item in parsedResponse)
        {
            try
            {
                // The deserialized DTO is discarded, since this call only checks shape:
                // MissingMemberHandling.Error throws on any property AITestCaseDto lacks. For
                // example, three items where one has an extra field leave two in the result.
                JsonConvert.DeserializeObject<AITestCaseDto>(item.ToString(Formatting.Indented),
                                                    new JsonSerializerSettings
                                                    {
                                                        MissingMemberHandling = MissingMemberHandling.Error
                                                    });
                // The original token is kept, so stored JSON keeps the model's own property names
                // and values.
                models.Add(item);
            }
            catch (Exception ex)
            {
                // A bad item is logged and dropped, so one malformed test case does not fail the
                // whole run.
                _logger.LogError(ex.GetDetails(), ex);
            }
        }
        // Serialized as a JSON array; if every item was rejected the result is an empty array, and
        // the run still completes.
        return models.ToString();
    }

    private async Task<(string? attachmentContent, DownloadDto? downloadDto)> GetAttachmentAsStreamAsync(Guid requirementId)
    {
        // Restricted to this requirement's attachments with one of three extensions, newest first
        // by Created, so only the most recent matching file is used.
        var attachmentsPagingModel = await _attachmentService.GetFilteredAsync(new AttachmentsRequestModel()
        {
            ObjectIds = new List<Guid> { requirementId },
            ObjectType = ObjectType.Requirement,
            ProjectId = _operationContextAccessor.OperationContext.ProjectId!.Value,
            OrderBy = "Created Desc",
            FileExtensions = new[] { ".txt", ".doc", ".docx" }
        });

        var validAttachment = attachmentsPagingModel.Items.FirstOrDefault();
        if (validAttachment is not null)
        {
            var downloadDto = await _attachmentService.GetDownloadStreamForIdAsync(validAttachment.Id);
            return (validAttachment.FileExtension, downloadDto);
        }

        // Both values null signal "no attachment" to GenerateTestCasesAsync.
        return (null, null);
    }
}
