/*
 * Supplies framework-specific detection for one web application's pages, covering controls,
 * anchors and tables. UpdateElementsAsync loads a BambooHrConfig from the server configuration,
 * selects drop-downs by tag and class, reads one configured attribute for all of them in a single
 * driver call, and turns its text into an anchor label and a selected value. ExtractTablesAsync
 * takes the innermost tables, generates their table data with HTMLTableExtractor and marks their
 * child elements as ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelemetryClient.Util;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Services
{
    internal class DOMExtractorBambooHrFramework : IDOMExtractorFramework
    {
        private readonly IDriverService _driverService;
        private readonly IServerConfigurationService _serverConfigurationService;

        public DOMExtractorBambooHrFramework(IDriverService driverService, IServerConfigurationService serverConfigurationService)
        {
            _driverService = driverService;
            _serverConfigurationService = serverConfigurationService;
        }

        public DOMExtractorFrameworkFeatures GetFeatures()
        {
            return DOMExtractorFrameworkFeatures.Controls | DOMExtractorFrameworkFeatures.Anchors | DOMExtractorFrameworkFeatures.Tables;
        }

        public async Task UpdateElementsAsync(DOMCache cache, CancellationToken token)
        {
            // The configuration is fetched once per call, and a default BambooHrConfig is used
            // when the service returns null.
            var configuration = await GetConfiguration(token);
            var dropDowns = cache.Elements.Where(e => IsDropDown(configuration, e)).ToList();

            if (dropDowns.Count == 0)
            {
                return;
            }

            // One batched driver call reads the attribute named by configuration for every
            // drop-down; results are keyed by node, and a drop-down missing from them is skipped.
            var ariaLabels = await _driverService.GetAttributeAsync<string>(dropDowns.Select(e => e.Node), UiNodeAttribute.From(configuration.DropDowns.ValueAttr));

            foreach (var dropDown in dropDowns)
            {
                // Cancellation returns quietly and leaves the drop-downs handled so far updated.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // ElementTypeSource is set only when UpdateDropDown accepted the attribute text.
                if (ariaLabels.TryGetValue(dropDown.Node, out var ariaLabel) && UpdateDropDown(dropDown, ariaLabel, configuration))
                {
                    dropDown.ElementTypeSource = ElementTypeSource.Framework;
                }
            }
        }

        public async Task ExtractTablesAsync(DOMCache cache, bool isSource, CancellationToken token)
        {
            // A table qualifies only when GetChildren finds no table under it, so nested tables
            // are extracted from the innermost one.
            var tables = cache.Elements.Where(e => IsValidTable(cache, e)).ToList();

            foreach (var table in tables)
            {
                // The type is set before extraction, so the element stays a Table even when no
                // table node can be extracted.
                table.ElementType = UIElementType.Table;

                await ProcessTableAsync(table, cache);
            }
        }

        /// <summary>
        /// The tag must match exactly while the class is matched by substring; an element with no
        /// class is never a drop-down.
        /// </summary>
        private static bool IsDropDown(BambooHrConfig config, WebElementData el) => config.DropDowns.Tag == el.Tag && (el.Class?.Contains(config.DropDowns.Class) ?? false);

        private static bool IsValidTable(DOMCache cache, WebElementData el) => el.IsTableByTag() &&
                                                                              !cache.GetChildren(el, e => e.IsTableByTag(), null).Any();

        private async Task<BambooHrConfig> GetConfiguration(CancellationToken token) => await _serverConfigurationService.GetAsync<BambooHrConfig>(ServerConfigurationKey.BambooHrConfig, token) ?? new BambooHrConfig();

        private async Task ProcessTableAsync(WebElementData table, DOMCache cache)
        {
            var node = HTMLTableExtractor.ExtractTable(cache, table, null);
            if (node == null)
            {
                // With no extracted node, no table data is set and the children are left as they
                // are.
                return;
            }

            table.ExtractedTable = await HTMLTableExtractor.GenerateTableAsync(_driverService, node, new GenerateTableSettings
            {
                ValueProvider = HTMLTableExtractor.DefaultValueProvider,
            });

            // Children are marked ignored only after the table data holds their content.
            cache.GetChildren(table, null, null).ForEach(e => e.Ignore());
        }

        /// <summary>
        /// The text is split at its first space into anchor text and value; for example "Status
        /// Active" gives anchor "Status", and value "Active" when the element carries the selected
        /// class.
        /// </summary>
        private static bool UpdateDropDown(WebElementData el, string ariaLabel, BambooHrConfig configuration)
        {
            var isSelected = el.Class?.Contains(configuration.DropDowns.SelectedClass) ?? false;

            if (ariaLabel.IsNullOrEmpty())
            {
                return false;
            }

            var split = ariaLabel.Split(new[] { ' ' }, 2);
            // An existing AutoAnchor is kept and never overwritten.
            if (el.AutoAnchor == null && !split[0].IsNullOrEmpty())
            {
                el.AutoAnchor = new DOMAutoAnchor
                {
                    Text = split[0]
                };
            }

            if (isSelected && split.Length > 1)
            {
                el.InputValue = split[1];
            }

            // Any non-empty text turns the element into a List, whether or not a value was found.
            el.ElementType = UIElementType.List;

            return true;
        }
    }
}
