/*
 * Registers the reporting module's services in the dependency-injection container. AddReporting is
 * the entry point: it first sets up the background scheduler, then adds the insights service,
 * event handlers, result writer and reporter, report section builders, the request handler factory
 * and the request validator. AddMappingProfiles and AddDbContext are plain static helpers, not
 * extension methods, and AddReporting calls neither, so the host must call them itself with an
 * AutoMapper configuration expression or prebuilt DbContext options. The scheduler stores its
 * background tasks in the tmrep.BackgroundTasks table of the TestManagementHub database.
 */
using AutoMapper;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;
using UiPath.TestManagementHub.Reporting.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Reporting.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Handlers;
using UiPath.TestManagementHub.Reporting.Insights;
using UiPath.TestManagementHub.Reporting.Insights.Impl;
using UiPath.TestManagementHub.Reporting.Insights.Impl.InsightsReportSectionBuilders;
using UiPath.TestManagementHub.Reporting.Insights.Impl.InsightsRequestHandlers.TestResults;
using UiPath.TestManagementHub.Reporting.Mapping;
using UiPath.TestManagementHub.Reporting.Persistence;
using UiPath.TestManagementHub.Reporting.Services;
using UiPath.TestManagementHub.Reporting.Services.Impl;
using UiPath.TestManagementHub.Reporting.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.WebApiCommon.Extensions;
using UiPath.Scheduler.AspNetCore.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.TestManagementHub.Reporting
{
    public static class ReportingServiceProviderSetup
    {
        /// <summary>
        /// Each section builder and request handler is registered under the generic interface
        /// closed over its own class, so each one resolves by its concrete type. The open generic
        /// InsightsRequestUtilities&lt;&gt; resolves for any type argument. The handler factory is
        /// a singleton, so one instance is shared for the container's lifetime.
        /// </summary>
        public static void AddReporting(this IServiceCollection services, IConfiguration configuration)
        {
            // Calls the private extension below, which reads the database configuration through
            // GetConfig.
            services.AddScheduler(configuration);

            // Transient, so each resolution creates a new InsightsService.
            services.AddTransient<IInsightsService, InsightsService>();

            // Inject Handlers
            services.AddEventHandler<TestExecutionResultHandler>()
                .AddEventHandler<TestExecutionReportingDateChangedHandler>()
                .AddEventHandler<TestExecutionDeleteHandler>();

            // Inject Services
            services.AddTransient<IResultWriter, ResultWriter>()
                .AddTransient<IResultReporter, ResultReporter>();

            // Inject extensibility
            services.AddTransient<IInsightsReportSectionBuilder<TestResultsGlobalStatisticsSectionBuilder>, TestResultsGlobalStatisticsSectionBuilder>()
                .AddTransient<IInsightsReportSectionBuilder<TestResultsFailedTestsSummarySectionBuilder>, TestResultsFailedTestsSummarySectionBuilder>()
                .AddTransient<IInsightsReportSectionBuilder<TestResultsErrorPatternsSectionBuilder>, TestResultsErrorPatternsSectionBuilder>()
                .AddTransient<IInsightsReportSectionBuilder<TestResultsRecommendationsSectionBuilder>, TestResultsRecommendationsSectionBuilder>()

                .AddSingleton<IInsightsRequestHandlerFactory, InsightsRequestHandlerFactory>()
                .AddTransient(typeof(InsightsRequestUtilities<>))
                .AddTransient<IInsightsRequestHandler<TestResultsFailedTestsInsightsRequestHandler>, TestResultsFailedTestsInsightsRequestHandler>()

                .AddTransient<IValidator<InsightsRequestModel>, InsightsRequestValidator>();
        }

        /// <summary>
        /// Adds the reporting AutoMapper profile to the configuration expression passed in.
        /// </summary>
        public static void AddMappingProfiles(IMapperConfigurationExpression mc)
        {
            mc.AddProfile<ReportingProfile>();
        }

        /// <summary>
        /// Registers ReportingDbContext as transient through a factory, so each resolution builds a
        /// new context. Every context shares the captured options and gets the
        /// IContextPropertiesProvider from the resolving provider.
        /// </summary>
        public static void AddDbContext(IServiceCollection services, DbContextOptions dbContextOptions)
        {
            services.AddTransient(s =>
            {
                // GetRequiredService throws if no IContextPropertiesProvider is registered, so
                // context creation fails instead of receiving null.
                var provider = s.GetRequiredService<IContextPropertiesProvider>();
                return new ReportingDbContext(provider, dbContextOptions);
            });
        }

        private static IServiceCollection AddScheduler(this IServiceCollection services, IConfiguration configuration)
        {
            var connectionString = configuration.GetConfig<DatabaseConfiguration>().ConnectionStrings.TestManagementHub;

            services.AddScheduler(scheduler =>
            {
                // The tmrep schema used here is the one the reporting migrations create.
                scheduler.AddTaskService<ReportingBackgroundTask>(connectionString, dbTable: "BackgroundTasks", dbSchema: "tmrep");
                // InsightsRequestHandler gets a scoped lifetime, unlike the transient lifetime
                // used for most services above.
                scheduler.AddTaskHandler<InsightsRequestHandler>(ServiceLifetime.Scoped);
            });

            return services;
        }
    }
}
