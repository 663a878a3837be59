/*
 * Service contract for insights requests: fetch one, list them with paging, create, update and
 * delete them, and get or download the produced report. The generic methods return any type
 * derived from InsightsRequestDto, such as InsightsRequestApiDto with its request options.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Reporting.Abstractions.Commands;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;
using UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.Reporting.Abstractions.ServiceInterfaces;

public interface IInsightsService
{
    /// <summary>
    /// throwIfNotFound lets the caller choose between an exception and the non-throwing result when
    /// no request has this id.
    /// </summary>
    Task<T> GetByIdAsync<T>(Guid id, bool throwIfNotFound = false) where T : InsightsRequestDto;

    Task<T> CreateInsightsRequestAsync<T>(CreateInsightsRequest command) where T : InsightsRequestDto;

    Task<T> UpdateInsightsRequestAsync<T>(UpdateInsightsRequest command) where T : InsightsRequestDto;

    Task DeleteInsightsRequestAsync(DeleteInsightsRequest command);

    Task<InsightsReportDownloadDto> DownloadInsightsReportAsync(Guid insightsId);

    Task<PagingModel<T>> GetInsightsRequestsAsync<T>(InsightsFilteredRequestModel requestModel) where T : InsightsRequestDto;

    Task<InsightsReportDto> GetInsightsReportAsync(Guid insightsId);
}
