/*
 * Wires the notification feature into dependency injection. The email sending service and the SMTP
 * client factory are singletons, while the email settings validator and the notification service
 * are scoped. The notification process manager is registered as an event handler, and the external
 * notification service API client is configured from the supplied configuration. The AutoMapper
 * profile is added separately through AddMappingProfiles.
 */
using AutoMapper;
using FluentValidation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using NotificationService.Api.Client.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Notification.Abstractions.Models;
using UiPath.TestManagementHub.Notification.Abstractions.Services;
using UiPath.TestManagementHub.Notification.Mapping;
using UiPath.TestManagementHub.Notification.ProcessManagers;
using UiPath.TestManagementHub.Notification.Services;
using UiPath.TestManagementHub.Notification.Services.Impl;
using UiPath.TestManagementHub.Notification.Validators;

namespace UiPath.TestManagementHub.Notification
{
    public static class NotificationServiceProviderSetup
    {
        public static void AddNotifications(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddSingleton<IEmailSendingService, EmailSendingService>();
            services.AddEventHandler<NotificationProcessManager>();
            services.AddScoped<IValidator<EmailSettings>, EmailSettingsValidator>();
            services.AddScoped<INotificationService, TMNotificationService>();
            services.AddSingleton<IEmailClientFactory, EmailClientFactory>();
            services.AddNotificationServiceClient(configuration);
        }

        /// <summary>
        /// This is not an extension method, so the caller passes it to the mapper configuration
        /// itself.
        /// </summary>
        public static void AddMappingProfiles(IMapperConfigurationExpression mc)
        {
            mc.AddProfile<NotificationRequestProfile>();
        }
    }
}
