/*
 * Declares the asynchronous contract for SAP connector configuration. It covers reading and saving
 * form fields, importing usage data by CSV upload or through an RFC connection, managing
 * per-project heatmap settings and data, deleting attachments, and querying and analysing SAP
 * transports.
 */
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Heatmap.Abstractions.DTOs;
using UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;
using UiPath.TestManagementHub.Heatmap.Abstractions.ResponseModels;
using UiPath.TestManagementHub.Sap.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Sap.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Sap.Connector.Services
{
    public interface ISapConfigurationService
    {
        Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId);
        Task<IEnumerable<FormFieldDto>> CreateOrUpdateConfigurationAsync(Guid id, SapConfiguration sapConfiguration);
        /// <summary>
        /// Callers that leave out the flag get true, so any other behaviour has to be asked for by
        /// passing false.
        /// </summary>
        Task<SapHeatmapSettingsResponse> GetSapHeatmapSettings(Guid projectId, bool throwErrorIfNotFound = true);
        Task<AttachmentDto> UploadSapCsvData(Guid id, SapCsvUploadRequest sapCsvUploadRequest);
        Task<IEnumerable<FormFieldDto>> UpdateConfigurationUploadCsv(Guid id, SapCsvUploadRequest sapCsvUploadRequest);
        /// <summary>
        /// Returns a List rather than an IEnumerable, unlike the other heatmap update method, so
        /// the result is already materialized.
        /// </summary>
        Task<List<HeatmapDto>> CreateOrUpdateRfcDataAsync(Guid id, SapConnectionDto sapConnectionDto);
        Task<IEnumerable<HeatmapDto>> UpdateSapConfigurationHeatmapSettingsByProjectIdAsync(Guid projectId,
            SapHeatmapSettingsRequest sapHeatmapSettingsRequest);
        /// <summary>
        /// Takes no id, unlike DeleteAttachmentByIdAsync, so no argument narrows what it deletes.
        /// </summary>
        Task DeleteHeatmapDataOnConnectorDeleteAsync();
        Task DeleteAttachmentByIdAsync(Guid id);
        Task<IEnumerable<SapTransportDetailsResponseDto>> GetTransportDetailsAsync(SapTransportDetailsQueryRequestDto sapTransportDetailsQueryRequestDto);
        Task<IEnumerable<SapAnalyseTransportResponseDto>> AnalyseTransportsAsync(Guid projectId,
            IEnumerable<string> transports);
    }
}
