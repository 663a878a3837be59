/*
 * Bundles the services an insights request handler needs, resolving each one once in the
 * constructor from the given service provider and exposing it as a property. T only sets the
 * logger category, so log entries appear under T's type name. Every lookup uses
 * GetRequiredService, so construction fails with InvalidOperationException if any single service
 * is unregistered. InsightsConfiguration is read from IOptions<>.Value once, so this object keeps
 * that snapshot and does not see later configuration reloads.
 */
using System;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using UiPath.TestManagementHub.AISolutions.Abstractions.Services;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.HeartBeatManager;
using UiPath.TestManagementHub.Reporting.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.UserManagement.Abstractions.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Reporting.Insights.Impl;

public class InsightsRequestUtilities<T> where T : class
{
    public InsightsRequestUtilities(IServiceProvider serviceProvider)
    {
        // The provider itself is kept so holders can resolve services that are not pre-resolved
        // below.
        ServiceProvider = serviceProvider;

        Logger = serviceProvider.GetRequiredService<ILogger<T>>();
        Mapper = serviceProvider.GetRequiredService<AutoMapper.IMapper>();
        
        ApplicationRoutingService = serviceProvider.GetRequiredService<IApplicationRoutingService>();
        AttachmentService = serviceProvider.GetRequiredService<IAttachmentService>();
        InsightsService = serviceProvider.GetRequiredService<IInsightsService>();
        OperationContextAccessor = serviceProvider.GetRequiredService<IOperationContextAccessor>();
        // Only the options value is stored, not the IOptions wrapper, so the configuration is
        // fixed at construction time.
        InsightsConfiguration = serviceProvider.GetRequiredService<IOptions<InsightsConfiguration>>().Value;
        LlmGatewayService = serviceProvider.GetRequiredService<ILlmGatewayService>();
        UserAuthService = serviceProvider.GetRequiredService<IUserAuthQueryService>();
        HeartBeatManager = serviceProvider.GetRequiredService<IHeartBeatManager>();
    }

    public IUserAuthQueryService UserAuthService { get; }
    public IHeartBeatManager HeartBeatManager { get; }
    public AutoMapper.IMapper Mapper { get; }
    /// <summary>
    /// This is the only settable property, so assigning it replaces the constructor's snapshot for
    /// every later reader of this instance.
    /// </summary>
    public InsightsConfiguration InsightsConfiguration { get; set; }
    public ILogger<T> Logger { get; }
    public IServiceProvider ServiceProvider { get; }
    public IApplicationRoutingService ApplicationRoutingService { get; }
    public IAttachmentService AttachmentService { get; }
    public IInsightsService InsightsService { get; }
    public IOperationContextAccessor OperationContextAccessor { get; }
    public ILlmGatewayService LlmGatewayService { get; }
}
