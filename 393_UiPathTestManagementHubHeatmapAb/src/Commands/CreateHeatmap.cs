/*
 * A messaging command, built on CommandBase, that carries what creating one heatmap needs: the
 * HeatmapDto record fields plus a connection id, period bounds, an input stream and SAP RFC
 * settings.
 */
using System;
using System.IO;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;
using UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.Commands;

public class CreateHeatmap : CommandBase
{
    public Guid Id { get; set; }
    public Guid ProjectId { get; set; }
    public Guid TenantId { get; set; }
    public DataSourceType DataSource { get; set; }
    public Guid AttachmentId { get; set; }
    public DateRangeType RangeType { get; set; }
    public DateTime Created { get; set; }
    public Guid? CreatedBy { get; set; }
    public DateTime Updated { get; set; }
    public Guid? UpdatedBy { get; set; }
    public Guid ConnectionId { get; set; }
    public string StartPeriod { get; set; }
    public string EndPeriod { get; set; }

    /// <summary>
    /// Starts as a new empty MemoryStream, so reading it before one is assigned gives zero bytes
    /// rather than null.
    /// </summary>
    public Stream Stream { get; set; } = new MemoryStream();

    public HeatmapSapRfcRequestDto SapRfcRequest { get; set; } = new();

}
