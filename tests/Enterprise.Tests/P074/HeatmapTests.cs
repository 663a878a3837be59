using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SapCo2.Wrapper.Exception;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Heatmap;
using UiPath.TestManagementHub.Heatmap.Abstractions.DTOs;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;
using UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;
using UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Abstracts;
using UiPath.TestManagementHub.Heatmap.Helper;
using UiPath.TestManagementHub.Heatmap.Services.Impl;
using Xunit;
using Result = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.Result;

namespace Enterprise.Tests.P074;

public class HeatmapTests
{
    private const string Header = "Transaction,Users,Dialogs,Execution Time,Development Objects,Final Rating - Scale = 100,Type Of Activity,Activity,Module,Role";

    private static Stream Csv(string periodType, params string[] rows)
    {
        var text = "Heatmap export\nperiod,20240101," + periodType + "\n\n" + Header + "\n" + string.Join("\n", rows);
        return new MemoryStream(Encoding.UTF8.GetBytes(text));
    }

    [Fact]
    public async Task Csv_upload_reads_period_and_rows_taking_module_from_role()
    {
        var (rows, meta) = await CsvReader.ReadSapDataLiteAsync(Csv("W",
            "VA01,12,340,5000,3,87.5,Dialog,Create order,SD,Sales->SD-ORD",
            "FB01,4,10,200,0,12,Dialog,Post,FI,Finance"));

        Assert.Equal(DateRangeType.WEEK, meta.RangeType);
        Assert.Equal("20240101", meta.StartPeriod);
        Assert.Equal(2, rows.Count);
        Assert.Equal("VA01", rows[0].Transaction);
        Assert.Equal(340UL, rows[0].Dialogs);
        Assert.Equal(87.5, rows[0].FinalRating);
        Assert.Equal("SD-ORD", rows[0].Module);
        Assert.Equal("FI", rows[1].Module);
    }

    [Fact]
    public async Task Csv_upload_refuses_an_unknown_period_type()
    {
        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => CsvReader.ReadSapDataLiteAsync(Csv("d", "VA01,1,1,1,1,1,Dialog,A,SD,SD")));
    }

    [Fact]
    public void Heatmap_colours_transactions_by_their_last_test_result()
    {
        var data = new List<SapDataModelLite>
        {
            new() { Transaction = "VA01", Module = "SD", FinalRating = 90, Dialogs = 10 },
            new() { Transaction = "VA02", Module = "SD", FinalRating = 50, Dialogs = 5 },
            new() { Transaction = "FB01", Module = "FI", FinalRating = 20, Dialogs = 1 },
        };
        var results = new Dictionary<string, Result> { ["TRAN:VA01"] = Result.Passed, ["TRAN:VA02"] = Result.Failed };

        var plot = new HeatmapUiFacade().GenerateHeatmapResponse(data, results);

        Assert.Equal(HeatmapUiFacade.Root, plot.Labels[0]);
        Assert.Equal(HeatmapColors.ModuleColor.ToString(), plot.Colors[0]);
        Assert.Equal(HeatmapColors.Passed.ToString(), plot.Colors[FindLeaf(plot.Labels, "VA01")]);
        Assert.Equal(HeatmapColors.Failed.ToString(), plot.Colors[FindLeaf(plot.Labels, "VA02")]);
        Assert.Equal(HeatmapColors.NoTestCaseAssigned.ToString(), plot.Colors[FindLeaf(plot.Labels, "FB01")]);
        Assert.Throws<ArgumentNullException>(() => new HeatmapUiFacade().GenerateHeatmapResponse(null, results));
    }

    private static int FindLeaf(IList<string> labels, string tcode)
    {
        for (var i = 0; i < labels.Count; i++)
        {
            if (labels[i].Contains(tcode))
            {
                return i;
            }
        }

        throw new Xunit.Sdk.XunitException($"no label for {tcode}: {string.Join(" | ", labels)}");
    }

    [Fact]
    public void Sap_dates_parse_from_the_compact_form_and_bad_ones_raise_an_rfc_error()
    {
        Assert.Equal(new DateTime(2024, 1, 31), SapDateTimeHelper.ParseSapDateString("20240131"));
        Assert.Throws<RfcException>(() => SapDateTimeHelper.ParseSapDateString("2024-01-31"));
    }

    [Fact]
    public async Task Rfc_fetch_through_the_registered_services_reports_the_missing_sap_library()
    {
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddHeatmapConfig(new ConfigurationBuilder().Build());
        services.AddHeatmap();
        using var provider = services.BuildServiceProvider();

        var manager = provider.GetRequiredService<ISapRfcManager>();

        await Assert.ThrowsAsync<RfcLibraryNotFoundException>(() => manager.FetchSapAggregatesInformationAsync(new HeatmapSapRfcRequestDto { IPAddress = "127.0.0.1", SystemNumber = "00" }));
    }

    [Fact]
    public void Stored_heatmap_json_reads_back_from_an_attachment_stream()
    {
        var stream = new MemoryStream(Encoding.UTF8.GetBytes("[{\"Transaction\":\"VA01\",\"FinalRating\":42.5}]"));

        var list = SerializationHelper.Deserialize<List<SapDataModelLite>>(stream);

        Assert.Equal("VA01", Assert.Single(list).Transaction);
        Assert.Equal(42.5, list[0].FinalRating);
    }
}
