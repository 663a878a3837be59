/*
 * Publishes a notification to the external notification service when the NotificationService
 * feature flag is on; with the flag off the call does nothing. The incoming SendNotification is
 * mapped with AutoMapper to a PublicationRequest, stamped with the current UTC time, and sent with
 * the cancellation token of the current operation. Publishing errors are logged and swallowed, so
 * callers never see them.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using NotificationService.Api.Client.Client;
using NotificationService.Api.Client.Models;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using UiPath.TestManagementHub.Notification.Abstractions.Services;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Notification.Services.Impl;

public class TMNotificationService : INotificationService
{
    private readonly INotificationServiceApiClient _notificationServiceApiClient;
    private readonly IMapper _mapper;
    private readonly ILogger _logger;
    private readonly IFeatureFlagService _featureFlagService;
    private readonly IOperationContextAccessor _operationContextAccessor;

    public TMNotificationService(
        INotificationServiceApiClient notificationServiceApiClient,
        IMapper mapper,
        IOperationContextAccessor operationContextAccessor,
        ILogger<TMNotificationService> logger,
        IFeatureFlagService featureFlagService)
    {
        _notificationServiceApiClient = notificationServiceApiClient?? throw new ArgumentNullException(nameof(notificationServiceApiClient));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _featureFlagService = featureFlagService ?? throw new ArgumentNullException(nameof(featureFlagService));
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
    }

    public async ValueTask PublishNotificationAsync(SendNotification message)
    {
        if (!_featureFlagService.IsEnabled(Feature.NotificationService))
        {
            return;
        }

        // Mapping runs outside the try block, so a mapping failure reaches the caller instead of
        // being logged.
        var publicationRequest = _mapper.Map<PublicationRequest>(message);
        // This is set after mapping, so it overrides any value the mapping may have put there.
        publicationRequest.PublishedOn = DateTimeHelper.ToEpoch(DateTime.UtcNow);
        try
        {
            await _notificationServiceApiClient.PublishAsync(publicationRequest, _operationContextAccessor.CancellationToken);
        }
        catch (Exception ex)
        {
            // The log names the target user when TargetUser is set, otherwise the target user
            // group.
            _logger.LogError(ex,
                $"Error occured while sending notification {message.TopicName} to Identity user/group: {(message.TargetUser?.ToString()) ?? message.TargetUserGroup}{Environment.NewLine}{ex.Message}");
        }
    }
}
