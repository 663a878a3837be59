/*
 * Detects a radio button group around a given radio element and returns its group label, each
 * radio button and each radio's label, along with their on-screen positions. A detection script
 * run against the node supplies the group label text and per-item text and selection state. The
 * service then runs one batched selector search in the node's frame to get the live nodes. Nodes
 * and script items are paired by index to build the result, and the method returns null when
 * either step yields nothing usable.
 */
using System.Drawing;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Services;

/// <summary>
/// Implements the radio group detection contract using the driver services and the script runner
/// injected at construction.
/// </summary>
internal class RadioButtonGroupDetectionService : IRadioButtonGroupDetectionService
{
    private readonly IDriverAsyncService _driverAsyncService;
    private readonly IDriverService _driverService;
    private readonly ISemaJsRunnerService _jsRunner;
    private readonly ITaggedLogger _logger;

    public RadioButtonGroupDetectionService(
        IDriverAsyncService driverAsyncService,
        IDriverService driverService,
        ISemaJsRunnerService jsRunner,
        ITaggedLoggerFactory loggerFactory)
    {
        _driverAsyncService = driverAsyncService;
        _driverService = driverService;
        _jsRunner = jsRunner;
        // The logger is obtained through TryCreate, with its out value stored directly into the
        // field.
        loggerFactory.TryCreate(nameof(RadioButtonGroupDetectionService), out _logger);
    }

    public Task<RadioButtonGroupInfo> FindRadioGroupsWithLabel(
        IUiNodeX radioNode,
        Rectangle[]? driverAreas,
        CancellationToken token)
    {
        // All the work runs on a thread-pool task, and the token is passed to Task.Run as well as
        // checked inside.
        return Task.Run(
            async () =>
            {
                var log = _logger.GetPerformanceLogger();

                // A fresh id per call is passed to the detection script and reused as the
                // attribute value in all three selectors, so the search matches only elements
                // carrying this run's id.
                var runId = Guid.NewGuid()
                                .ToString();
                var group = await _jsRunner.DetectRadioGroupAsync(radioNode, runId);
                // A group without a non-blank label counts as not found, so callers receive null
                // instead of a partial result.
                if (group is null || string.IsNullOrWhiteSpace(group.Label))
                    return null;

                log.Debug?.Write($"Radio group detection found '{group.Label}' with {group.Items.Length} radio buttons");

                var groupLabelSelector = new PartialSelectorData
                {
                    Selector = $"<webctrl data-uipath-semantic-group-label='{runId}' />",
                    FindAll = true,
                };
                var radiosSelector = new PartialSelectorData
                {
                    Selector = $"<webctrl data-uipath-semantic-radio='{runId}' />",
                    FindAll = true,
                };
                var radioLabelsSelector = new PartialSelectorData
                {
                    Selector = $"<webctrl data-uipath-semantic-radio-label='{runId}' />",
                    FindAll = true
                };
                // All three selectors go to one MultiFindAsync call, and the result dictionary is
                // keyed by these same selector instances.
                ISelectorData[] selectorData =
                    [groupLabelSelector, radiosSelector, radioLabelsSelector];

                // Cancellation is checked once here, before any driver calls; after this point
                // only the token passed to MultiFindAsync can stop the search.
                token.ThrowIfCancellationRequested();

                log.Debug?.Write("MultiFindAsync...");
                var frame = await _driverAsyncService.GetFrameParentAsync(radioNode);
                var matches = await _driverAsyncService.MultiFindAsync(
                                  frame,
                                  selectorData,
                                  NWaitForReady.NONE,
                                  NElementVisibility.NONE,
                                  1000,
                                  token);
                log.Debug?.Write("MultiFindAsync done");

                // Radios and radio labels are both required, and missing either one gives null;
                // the group label node is optional.
                if (!matches.TryGetValue(radiosSelector, out var radios)
                    || !matches.TryGetValue(radioLabelsSelector, out var radioLabels))
                {
                    return null;
                }

                // Only the first group-label match is used, and the node is null when that
                // selector has no entry.
                var groupLabelNode = matches.TryGetValue(groupLabelSelector, out var groupLabels)
                                         ? groupLabels.Matches.Select(x => x.NodeX)
                                                      .FirstOrDefault()
                                         : null;

                var radioNodes = radios.Matches.Select(x => x.NodeX)
                                       .ToArray();
                var radioLabelNodes = radioLabels.Matches.Select(x => x.NodeX)
                                                 .ToArray();

                var radioItems = new List<RadioItemInfo>(radioNodes.Length);
                // Radios, script items and label nodes are paired by position: radio i takes the
                // text and selection state of group.Items[i] and, if present, label node i. For
                // example, 3 radios with 2 label nodes give the third item a null LabelNode and a
                // default LabelDriverArea.
                for (int i = 0; i < radioNodes.Length; i++)
                {
                    var radioNode = radioNodes[i];
                    var item = group.Items[i];
                    var labelNode = i < radioLabelNodes.Length ? radioLabelNodes[i] : null;

                    radioItems.Add(
                        new RadioItemInfo
                        {
                            LabelText = item.Label,
                            IsSelected = item.IsSelected,
                            LabelNode = labelNode,
                            LabelDriverArea = labelNode is null
                                                  ? default
                                                  : _driverService.GetPosition(labelNode, true, true),
                            RadioNode = radioNode,
                            RadioDriverArea = _driverService.GetPosition(radioNode, true, true)
                        });
                }

                // Unlike per-item label areas, which fall back to default, a missing group label
                // gives a null area.
                var labelDriverArea = groupLabelNode is null
                                          ? default(Rectangle?)
                                          : _driverService.GetPosition(groupLabelNode, true, true);
                log.Debug?.Write("Finished finding radio group labels");
                return new RadioButtonGroupInfo(
                    groupLabelNode,
                    group.Label,
                    labelDriverArea,
                    radioItems);
            },
            token);
    }
}
