/*
 * Builds the data for a Plotly hierarchy chart as four parallel lists: Labels, Parents, Values and
 * Colors. The same index in each list describes one node. The root comes first. Then one node per
 * distinct module is added, in first-seen order, with value 0. Then transactions follow, grouped
 * by module and sorted by FinalRating from high to low. Each transaction is colored by looking up
 * its test result under the key "TRAN:" plus its code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.Heatmap.Abstractions;
using UiPath.TestManagementHub.Heatmap.Abstractions.DTOs;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;
using UiPath.TestManagementHub.Heatmap.Abstractions.ResponseModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Heatmap.Services.Impl;

public class HeatmapUiFacade : IHeatmapUiFacade
{
    /// <summary>
    /// The root node's parent is the empty string, which marks it as the top of the tree.
    /// </summary>
    public const string Root = "Application Components";

    public PlotlyDto GenerateHeatmapResponse(List<SapDataModelLite> dataList,
        IDictionary<string, TestManagement.Abstractions.DTOs.Result> heatmapTestExecutionMap)
    {
        // Only dataList is checked for null; heatmapTestExecutionMap is first read only when at
        // least one transaction is emitted.
        if (dataList == null)
        {
            throw new ArgumentNullException(nameof(dataList));
        }

        var heatMapModelByModuleNameMap = new Dictionary<string, List<SapHeatmapEncapsulatedModel>>();
        var labelSet = new HashSet<string>();

        double totalTransactionDialogSteps = 0;
        var plotlyHeatmapModel = new PlotlyDto();

        // Every node, root included, appends exactly one entry to each of the four lists, which
        // keeps their positions aligned.
        plotlyHeatmapModel.Labels.Add(Root);
        plotlyHeatmapModel.Parents.Add(string.Empty);
        plotlyHeatmapModel.Values.Add(0);
        plotlyHeatmapModel.Colors.Add(HeatmapColors.ModuleColor.ToString());
        // Module names go into labelSet before transactions are read. A transaction code equal to
        // an already seen module name is therefore skipped later.
        CreateProgramBlocks(dataList, labelSet, ref totalTransactionDialogSteps, plotlyHeatmapModel);

        SettingTransactionValuesAndLabels(dataList, heatMapModelByModuleNameMap, labelSet, ref totalTransactionDialogSteps);

        SettingColorCodesToTransactions(heatMapModelByModuleNameMap, heatmapTestExecutionMap, plotlyHeatmapModel);

        return plotlyHeatmapModel;
    }

    private static void SettingColorCodesToTransactions(Dictionary<string, List<SapHeatmapEncapsulatedModel>> heatMapModelByModuleNameMap,
        IDictionary<string, TestManagement.Abstractions.DTOs.Result> heatmapTestExecutionMap, PlotlyDto plotlyHeatmapModel)
    {
        foreach (var modules in heatMapModelByModuleNameMap)
        {
            var moduleName = modules.Key;
            // Ratings sort from high to low within each module; for example 8.5, 3 and 5 come out
            // as 8.5, 5 and 3.
            var transactions = modules.Value
                .OrderByDescending(x => x.FinalRating)
                .ToList();

            foreach (var transaction in transactions)
            {
                plotlyHeatmapModel.Parents.Add(moduleName);
                plotlyHeatmapModel.Labels.Add(transaction.Labels);
                // Example: transaction code ABC1 is looked up under the key TRAN:ABC1.
                var transactionId = "TRAN:" + transaction.TCode;
                if (heatmapTestExecutionMap.ContainsKey(transactionId))
                {
                    switch (heatmapTestExecutionMap[transactionId])
                    {
                        case TestManagement.Abstractions.DTOs.Result.Passed:
                            plotlyHeatmapModel.Colors.Add(HeatmapColors.Passed.ToString());
                            break;
                        case TestManagement.Abstractions.DTOs.Result.Failed:
                            plotlyHeatmapModel.Colors.Add(HeatmapColors.Failed.ToString());
                            break;
                        // Any result other than Passed or Failed gets the same color as a
                        // transaction with no entry in the map.
                        default:
                            plotlyHeatmapModel.Colors.Add(HeatmapColors.NoTestCaseAssigned.ToString());
                            break;
                    }
                }
                else
                {
                    plotlyHeatmapModel.Colors.Add(HeatmapColors.NoTestCaseAssigned.ToString());
                }

                // Only transaction nodes carry a nonzero value, namely their FinalRating; root and
                // module nodes stay at 0.
                plotlyHeatmapModel.Values.Add(transaction.FinalRating);
            }
        }
    }

    private static void SettingTransactionValuesAndLabels(List<SapDataModelLite> dataList,
        Dictionary<string, List<SapHeatmapEncapsulatedModel>> heatMapModelByModuleNameMap, HashSet<string> labelSet, ref double totalTransactionDialogSteps)
    {
        foreach (var item in dataList)
        {
            var moduleName = item.Module;
            var rating = item.FinalRating;
            totalTransactionDialogSteps += item.Dialogs;

            // Only the first row for a transaction code is kept. Later rows with the same code are
            // ignored, even if they are under another module or have another rating.
            if (labelSet.Contains(item.Transaction) == false)
            {
                if (heatMapModelByModuleNameMap.ContainsKey(moduleName))
                {
                    var heatMapEncapsulatedModels = heatMapModelByModuleNameMap[moduleName];
                    var sapHeatmapEncapsulatedModel = BuildSapHeatmapEncapsulatedModel(item, rating);
                    heatMapEncapsulatedModels.Add(sapHeatmapEncapsulatedModel);

                    heatMapModelByModuleNameMap.Remove(moduleName);
                    heatMapModelByModuleNameMap.Add(moduleName, heatMapEncapsulatedModels);
                }
                else
                {
                    var sapHeatmapEncapsulatedModel = BuildSapHeatmapEncapsulatedModel(item, rating);
                    heatMapModelByModuleNameMap.Add(moduleName, new List<SapHeatmapEncapsulatedModel>() { sapHeatmapEncapsulatedModel });
                }

                labelSet.Add(item.Transaction);
            }
        }
    }

    private static SapHeatmapEncapsulatedModel BuildSapHeatmapEncapsulatedModel(SapDataModelLite item, double finalRating)
    {
        // Example: Activity "Create order" with type R gives "Create order [R] <br> (ABC1)". Type
        // T drops the bracket and leaves two spaces before <br>.
        return new SapHeatmapEncapsulatedModel
        {
            TCode = item.Transaction,
            Labels = $"{item.Activity} {(item.TypeOfActivity == "T" ? string.Empty : $"[{item.TypeOfActivity}]")} <br> ({item.Transaction})",
            FinalRating = finalRating
        };
    }

    private static void CreateProgramBlocks(List<SapDataModelLite> dataList, HashSet<string> labelSet, ref double totalTransactionDialogSteps,
        PlotlyDto plotlyHeatmapModel)
    {
        foreach (var item in dataList)
        {
            var moduleName = item.Module;
            var dialogSteps = item.Dialogs;
            totalTransactionDialogSteps += dialogSteps;

            // Each module is added once, under Root, the first time it appears in dataList.
            if (labelSet.Contains(moduleName) == false)
            {
                plotlyHeatmapModel.Labels.Add(moduleName);
                plotlyHeatmapModel.Parents.Add(Root);
                plotlyHeatmapModel.Colors.Add(HeatmapColors.ModuleColor.ToString());
                plotlyHeatmapModel.Values.Add(0);
                labelSet.Add(moduleName);
            }
        }
    }
}
