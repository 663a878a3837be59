/*
 * Recognises NetSuite form controls and tables in a cached page DOM by matching each element's
 * framework properties against NetSuite configuration read from the server. UpdateElementsAsync
 * retypes visible matched controls, sets their value, anchor and framework info, then renumbers
 * input execution priority. ExtractTablesAsync turns visible elements whose control type equals
 * the configured table type into extracted tables and marks their children ignored. Both methods
 * stop early on cancellation, or when the configuration has no match data. Per-element data is
 * read as NetSuiteFrameworkProperties through short JSON keys.
 */
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using Newtonsoft.Json;

namespace UiPath.Semantic.Activities.Services
{
    internal class DOMExtractorNetSuiteFramework : IDOMExtractorFramework
    {
        private readonly IDriverService _driverService;
        private readonly IServerConfigurationService _serverConfigurationService;

        public DOMExtractorNetSuiteFramework(IDriverService driverService, IServerConfigurationService serverConfigurationService)
        {
            _driverService = driverService;
            _serverConfigurationService = serverConfigurationService;
        }

        /// <summary>
        /// Advertises the three capabilities implemented here: input controls and their anchors
        /// (both set by UpdateElementsAsync) and tables (ExtractTablesAsync).
        /// </summary>
        public DOMExtractorFrameworkFeatures GetFeatures()
        {
            return DOMExtractorFrameworkFeatures.Controls |
                   DOMExtractorFrameworkFeatures.Anchors |
                   DOMExtractorFrameworkFeatures.Tables;
        }

        public async Task UpdateElementsAsync(DOMCache cache, CancellationToken token)
        {
            // The configuration is fetched on every call rather than held by this instance. If
            // cancellation is seen after the fetch, the cache is left untouched.
            var configuration = await _serverConfigurationService.GetAsync<NetSuiteConfig>(ServerConfigurationKey.NetSuiteConfig, token);
            if (token.IsCancellationRequested)
            {
                return;
            }

            // A null configuration, a null match list or an empty one all mean nothing can match.
            // In that case no element changes and priorities are not renumbered.
            if (configuration?.MatchData == null || !configuration.MatchData.Any())
            {
                return;
            }

            // Hidden elements are skipped. The list is materialised before the loop that changes
            // element properties.
            var elements = cache.Elements
                                .Where(e => !e.IsHidden)
                                .ToList();

            foreach (var el in elements)
            {
                TryUpdateInputElement(cache, el, configuration);
            }

            // Renumbering runs once, after every matched element has been updated.
            UpdateElementsExecutionPriority(cache);
        }

        public async Task ExtractTablesAsync(DOMCache cache, bool isSource, CancellationToken token)
        {
            var configuration = await _serverConfigurationService.GetAsync<NetSuiteConfig>(ServerConfigurationKey.NetSuiteConfig, token);
            if (token.IsCancellationRequested)
            {
                return;
            }

            if (configuration?.MatchData == null || !configuration.MatchData.Any())
            {
                return;
            }
            
            // A blank table control type means the configuration defines no table, so no table
            // extraction happens.
            var tableControlType = configuration.GetTableControlType();
            if (string.IsNullOrWhiteSpace(tableControlType))
            {
                return;
            }

            // Elements already typed by a framework pass are excluded. When UpdateElementsAsync
            // ran first, the controls it converted are not re-read as tables.
            var elements = cache.Elements
                                .Where(e => !e.IsHidden && e.ElementTypeSource != ElementTypeSource.Framework)
                                .ToList();

            foreach (var el in elements)
            {
                // Awaited one element at a time, because each table generation may go through the
                // driver service.
                await TryUpdateTableElementAsync(cache, el, tableControlType);
            }
        }

        /// <summary>
        /// Converts an element only when its NetSuite control type equals the configured table
        /// control type. The != comparison is ordinal and case-sensitive.
        /// </summary>
        private async Task TryUpdateTableElementAsync(DOMCache cache, WebElementData el, string tableControlType)
        {
            var frameworkData = el.GetFrameworkElementProperties<NetSuiteFrameworkProperties>();
            if (frameworkData == null)
            {
                return;
            }
            
            if (frameworkData.ControlType != tableControlType)
            {
                return;
            }

            // Rows without an id are dropped, nested tables are not extracted, and the first kept
            // row becomes the header row.
            var table = HTMLTableExtractor.ExtractTable(cache, el, new HTMLTableExtractorSettings
                                                                   {
                                                                       EnableInnerTableExtraction = false,
                                                                       RowFilter = e => !string.IsNullOrWhiteSpace(e.Id),
                                                                       UseFirstRowAsHeaderRow = true
                                                                   });
            if (table == null)
            {
                return;
            }

            el.ElementType = UIElementType.Table;
            // Cell values come from the default value provider, and inner text is not populated.
            el.ExtractedTable = await HTMLTableExtractor.GenerateTableAsync(_driverService, table, new GenerateTableSettings
                                                                                                   {
                                                                                                       EnablePopulateInnerText = false, ValueProvider = HTMLTableExtractor.DefaultValueProvider
                                                                                                   });
            // Once the table content is captured in ExtractedTable, every child of the table
            // element is marked ignored.
            cache.GetChildren(el).ForEach(child => child.Ignore());
        }

        /// <summary>
        /// Assigns 0, 1, 2, ... to input elements ordered by TabIndex, with ties broken by GetId()
        /// in descending order. Example: an input with TabIndex 0 and two inputs sharing TabIndex
        /// 1. The TabIndex 0 input gets 0, then the tied pair get 1 and 2, larger id first.
        /// </summary>
        private static void UpdateElementsExecutionPriority(DOMCache cache)
        {
            var executionPriority = 0;
            foreach (var el in cache.GetInputElements()
                                    .OrderBy(e => e.TabIndex)
                                    .ThenByDescending(e => e.GetId()))
            {
                el.ExecutionPriority = executionPriority++;
            }
        }

        /// <summary>
        /// Uses the first configured match with the same control type. Elements without NetSuite
        /// properties are skipped, and table matches are left to ExtractTablesAsync.
        /// </summary>
        private static void TryUpdateInputElement(DOMCache cache, WebElementData el, NetSuiteConfig configuration)
        {
            var frameworkData = el.GetFrameworkElementProperties<NetSuiteFrameworkProperties>();
            if (frameworkData == null)
            {
                return;
            }

            var match = configuration.MatchData.FirstOrDefault(m => m.ControlType == frameworkData.ControlType);
            if (match == null || match.ElementType == UIElementType.Table)
            {
                return;
            }

            // For matches of type Element, the update lands on the element's parent instead (see
            // GetElement).
            UpdateInputElement(cache, GetElement(cache, el, match), match, frameworkData);
        }

        private static void UpdateInputElement(DOMCache cache, WebElementData el, NetSuiteMatchData match, NetSuiteFrameworkProperties frameworkData)
        {
            el.ElementType = match.ElementType;
            el.DateTimeType = match.DateTimeType;
            el.DateTimeComponentType = match.DateTimeComponentType;
            el.InputValue = GetValue(cache, el);
            el.AutoAnchor = GetAutoAnchor(cache, el, frameworkData);
            // The chosen anchor element is flagged IsUsedAsAnchor.
            if (el.AutoAnchor != null)
            {
                el.AutoAnchor.Anchor.IsUsedAsAnchor = true;
            }
            
            var frameworkInfo = new NetSuiteFrameworkInfo();
            // SelectType and InputType are copied only when they are not None. Otherwise a fresh
            // NetSuiteFrameworkInfo keeps its defaults.
            if (match.SelectType is not NetSuiteSelectType.None)
            {
                frameworkInfo.SelectType = match.SelectType;
            }

            if (match.InputType is not NetSuiteInputType.None)
            {
                frameworkInfo.InputType = match.InputType;
            }
            
            el.FrameworkInfo = frameworkInfo;
            // Setting the source to Framework is what makes ExtractTablesAsync skip this element
            // afterwards.
            el.ElementTypeSource = ElementTypeSource.Framework;
        }

        /// <summary>
        /// For a role-based listbox, the value is the comma-joined text of its selected option
        /// children that have valid text, e.g. "Red,Blue". A listbox with no such option gets an
        /// empty string. Any other element keeps its existing InputValue.
        /// </summary>
        private static string GetValue(DOMCache cache, WebElementData el)
        {
            if (el.IsListboxByRole())
            {
                var selectedOptions = cache.GetChildren(el, e => e.IsOptionByRole() && e.HasValidText() && e.IsSelected).ToList();
                if (selectedOptions.Any())
                {
                    return string.Join(",", selectedOptions.Select(opt => opt.GetValidText()));
                }

                return string.Empty;
            }

            return el.InputValue;
        }

        /// <summary>
        /// Prefers the first visible element with valid text whose id attribute equals LabelId.
        /// Failing that, it uses the header cell found through TableIndex. Returns null when
        /// neither exists. Both kinds are tagged as Framework anchors.
        /// </summary>
        private static DOMAutoAnchor GetAutoAnchor(DOMCache cache, WebElementData el, NetSuiteFrameworkProperties frameworkData)
        {
            if (!string.IsNullOrWhiteSpace(frameworkData.LabelId)
                && cache.ElementsByIdAttribute.TryGetValue(frameworkData.LabelId, out var labels))
            {
                var label = labels.FirstOrDefault(a => !a.IsHidden && a.HasValidText());
                if (label != null)
                {
                    return new DOMAutoAnchor
                           {
                               Anchor = label,
                               AnchorType = DOMAutoAnchorType.Framework
                           };
                }
            }

            if (TryGetTableCellAnchor(cache, el, frameworkData, out var anchor))
            {
                return new DOMAutoAnchor
                       {
                           Anchor = anchor,
                           AnchorType = DOMAutoAnchorType.Framework
                       };
            }

            return null;
        }

        /// <summary>
        /// Treats the first row of the nearest enclosing tbody as the header row and returns its
        /// cell at the zero-based TableIndex. A TableIndex of -1 disables the lookup.
        /// </summary>
        private static bool TryGetTableCellAnchor(DOMCache cache, WebElementData el, NetSuiteFrameworkProperties frameworkData, out WebElementData anchor)
        {
            anchor = null;
            
            if (frameworkData.TableIndex == -1)
            {
                return false;
            }
            
            if (!cache.TryGetParent(el, e => e.IsTableBodyByTag(), out var tableBody))
            {
                return false;
            }

            var tableRow = cache.GetChildren(tableBody, e => e.IsTableRowByTag(), _ => false)?.FirstOrDefault();
            if (tableRow == null)
            {
                return false;
            }

            var cells = cache.GetChildren(tableRow, e => e.IsTableCellByTag(), e => e.IsTableByTag())?.ToList();
            // Example: in a row with 3 cells, TableIndex 2 picks the third cell, while TableIndex
            // 3 fails.
            if (cells is not {Count: > 0} || cells.Count <= frameworkData.TableIndex)
            {
                return false;
            }

            anchor = cells.ElementAt(frameworkData.TableIndex);
            return anchor != null;
        }

        /// <summary>
        /// For Element matches, the target is the nearest parent accepted by an always-true
        /// predicate, falling back to the element itself when there is none. Every other element
        /// type keeps the element as the target.
        /// </summary>
        private static WebElementData GetElement(DOMCache cache, WebElementData el, NetSuiteMatchData match)
        {
            if (match.ElementType == UIElementType.Element)
            {
                if (cache.TryGetParent(el, _ => true, out var serverProperty))
                {
                    return serverProperty;
                }
            }

            return el;
        }
    }

    /// <summary>
    /// Framework data attached to each element, mapped from the short JSON keys cType, lId and
    /// tIndex.
    /// </summary>
    internal class NetSuiteFrameworkProperties
    {
        [JsonProperty("cType")]
        public string ControlType { get; set; }

        [JsonProperty("lId")]
        public string LabelId { get; set; }

        /// <summary>
        /// Zero-based column of the control within the enclosing table's first row. -1 skips the
        /// table-cell anchor lookup.
        /// </summary>
        [JsonProperty("tIndex")]
        public int TableIndex { get; set; }
    }
}
