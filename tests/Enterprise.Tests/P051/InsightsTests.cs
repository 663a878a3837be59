using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Reporting.Abstractions.Commands;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;
using UiPath.TestManagementHub.Reporting.Abstractions.Enums;
using UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;
using UiPath.TestManagementHub.Reporting.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Reporting.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using Xunit;
using Status = UiPath.TestManagementHub.Common.Enums.Status;

namespace Enterprise.Tests.P051;

public class InsightsTests
{
    private static InsightsRequestOptions Options() => new() { TestExecutionsFilter = new TestExecutionsInsightsRequestModel { TestExecutionIds = new[] { Guid.NewGuid() } } };

    [Fact]
    public async Task A_request_is_queued_for_its_handler_and_a_new_one_can_discard_those_in_progress()
    {
        using var host = new ReportingTestHost(services => services.AddSingleton(Enterprise.Tests.P444.AttachmentTestHost.Fake<IAttachmentService>((m, a) => throw new NotSupportedException(m.Name))));
        using var tenant = host.Accessor.SetScoped(c => c.WithTenant(Guid.NewGuid()));
        var service = host.Get<IInsightsService>();

        var first = await service.CreateInsightsRequestAsync<InsightsRequestDto>(new CreateInsightsRequest { ReportType = InsightsReportType.TestResultsFailedTestsReport, RequestOptions = Options() });
        Assert.Equal(Status.Queued, first.Status);
        Assert.Equal(typeof(InsightsRequestHandler), Assert.Single(host.Queued).Handler);

        var second = await service.CreateInsightsRequestAsync<InsightsRequestDto>(new CreateInsightsRequest { ReportType = InsightsReportType.TestResultsFailedTestsReport, RequestOptions = Options(), DiscardInProgressRequests = true });

        Assert.Null(await service.GetByIdAsync<InsightsRequestDto>(first.Id));
        Assert.Equal(Status.Queued, (await service.GetByIdAsync<InsightsRequestDto>(second.Id)).Status);
        Assert.Equal(2, host.Queued.Count);
    }

    [Fact]
    public void A_request_needs_options_with_an_execution_filter_that_selects_something()
    {
        var validator = new InsightsRequestValidator();
        var request = new InsightsRequestModel { ReportType = InsightsReportType.TestResultsFailedTestsReport, RequestOptions = Options() };
        Assert.True(validator.Validate(request).IsValid);

        request.RequestOptions.TestExecutionsFilter = new TestExecutionsInsightsRequestModel();
        Assert.False(validator.Validate(request).IsValid);
        request.RequestOptions = null;
        Assert.False(validator.Validate(request).IsValid);
        Assert.False(validator.Validate(new InsightsRequestModel { ReportType = (InsightsReportType)9, RequestOptions = Options() }).IsValid);
    }
}
