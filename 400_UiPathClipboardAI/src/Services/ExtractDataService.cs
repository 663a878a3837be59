/*
 * Runs an interactive table extraction on a UI application and turns the result into element data
 * carrying a table schema. ExtractDataAsync first builds a request, prefilled with saved table
 * configurations whose selectors still resolve in the target app. It then hands the request to the
 * UI automation service, stores the response as a new saved configuration and converts it. Saved
 * entries feed later requests through GetConfigsAsync, which is also given to the request as a
 * callback. Any exception along the way turns into a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Contracts;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Recorder.Design.Extensions;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using UiPath.UIAutomationNext.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.Client.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Client.Models;
using UiPath.UIAutomationNext.Activities.Design.CommonConverters;
using UiPath.UIAutomationNext.Activities.Design.ViewModels.ExtractData;
using UiPath.UIAutomationNext.API.Models;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Infrastructure;
using UiPath.UIAutomationNext.Models;
using ExtractDataConfig = UiPath.ClipboardAI.Models.ExtractDataConfig;

namespace UiPath.ClipboardAI.Services
{
    internal class ExtractDataService : IExtractDataService
    {
        private readonly IUIAutomationService _uiAutomationService;
        private readonly IConfigDataService _configDataService;
        private readonly IDriverApplicationService _driverApplicationService;
        private readonly IDriverAsyncService _driverAsyncService;

        public ExtractDataService(IUIAutomationService uiAutomationService,
            IConfigDataService configDataService,
            IDriverApplicationService driverApplicationService, 
            IDriverAsyncService driverAsyncService)
        {
            _uiAutomationService = uiAutomationService;
            _configDataService = configDataService;
            _driverApplicationService = driverApplicationService;
            _driverAsyncService = driverAsyncService;
        }

        public async Task<IndicateElementData> ExtractDataAsync(IUiNodeX appNode, IWindow owner,
            IProgressCallback callback, CancellationToken token)
        {
            // Every exception is caught, cancellation included, so callers get null on failure, on
            // cancel or when the response is null.
            try
            {
                var request = await CreateExtractDataRequest(appNode, owner, token);
                var response = await _uiAutomationService.ExtractDataAsync(request, callback, token);
            
                // The entry is saved before conversion, so it stays stored even if From then
                // throws and null is returned.
                await CacheExtractDataConfig(response);
                
                return await From(appNode, response, token);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private async Task<IExtractDataRequest> CreateExtractDataRequest(IUiNodeX node, IWindow owner, CancellationToken token)
        {
            var request = new ExtractDataRequest
            {
                ConfirmationDialogMessage = UiPath_ClipboardAI.ExtractDataConfirmationDialogMessage,
                InvalidTargetMessage = UiPath_ClipboardAI.ExtractDataInvalidTarget,
                IsAutoFullTableExtraction = true,
                ReverseSaveCloseButtons = true,
                UseApolloTheme = true,
                GetConfigsAsync = GetConfigsAsync,
                ExtractionContent = ExtractionContent.AllTables.ToString(),
                Owner = owner.TryGetHandle(out var h) ? h : IntPtr.Zero
            };

            // With no node there is no application to resolve, so the request goes out without
            // TargetApp or Configs.
            if (node is null)
            {
                return request;
            }
            
            var targetApp = TargetConverters.ToTargetAppDto(await _driverApplicationService.CreateApplicationAsync(node, token));
            if (targetApp is null)
            {
                return request;
            }
            
            request.TargetApp = targetApp;
            // With target null, a saved config is kept whenever its selector finds exactly one
            // element.
            request.Configs = await GetConfigsAsync(node, targetApp, null, token);

            return request;
        }

        /// <summary>
        /// Returns saved configs for the app, newest first, filtered to those whose table selector
        /// matches exactly one element and, when target is given, whose element's position contains
        /// the target's position.
        /// </summary>
        private async Task<IEnumerable<IExtractDataConfiguration>> GetConfigsAsync(IUiNodeX app, TargetAppDto targetApp,
            IUiNodeX target, CancellationToken token)
        {
            // A null result from the store is passed on as null, not as an empty sequence.
            var configs = await _configDataService.GetConfigDataEntries<ExtractDataConfig>(targetApp, ConfigDataType.TableTarget);
            if (configs is null)
            {
                return null;
            }

            // Only ExtractDataConfigEntry items are considered; other entry types are dropped.
            var extractConfigs = configs.OfType<ExtractDataConfigEntry>();
            var tableTarget = extractConfigs.Select((c) =>
            {
                var pd = new PartialSelectorData {FindAll = false};
                pd.Selector = c.Target.FullSelectorArgument;
                return pd;
            });
            
            // The search uses a zero timeout and no wait for readiness, so only interactive
            // elements already present are found; each result is keyed by its selector data.
            var findings = await _driverAsyncService.MultiFindAsync(app, tableTarget.ToArray(), NWaitForReady.None, NElementVisibility.Interactive, 0, token);
            // A selector with zero or several matches yields no container, which later drops its
            // config.
            var containers = findings
                .Where(r=> r.Value.Matches?.Length == 1)
                .Select(r => new LabelCached<string, IUiNodeX>(r.Key.Selector, r.Value.Matches[0].NodeX));

            var nodesToUpdatePositions = containers.Select(lc =>lc.NodeX);
            if (target is not null)
            {
                // The target is added so its position comes back in the same call as the
                // containers'.
                nodesToUpdatePositions = nodesToUpdatePositions.Concat(new[] { target });
            }
            // Uses CancellationToken.None, so the caller's token does not interrupt this lookup.
            var positions = await _driverAsyncService.GetPositionAsync(nodesToUpdatePositions, CancellationToken.None);
            
            return extractConfigs
                .Where((c) =>
                {
                    // Selectors are compared case-insensitively; if two containers share a
                    // selector, the first one is used.
                    var lc = containers.FirstOrDefault(lc => lc.Selector.Equals(c.Target.FullSelectorArgument, StringComparison.OrdinalIgnoreCase));
                    // For example, a config whose table is found once but whose position does not
                    // contain the target's is dropped, as is any config with no container.
                    return target is not null ? lc is not null && positions[lc.NodeX].Contains(positions[target]) : lc is not null;
                })
                .OrderByDescending(c => c.Timestamp)
                .Select(ToRequestConfig);
        }

        /// <summary>
        /// Maps a saved entry to an edit-mode request config; LimitCount becomes MaxResults and
        /// Settings/Metadata become the edit fields.
        /// </summary>
        private ExtractDataConfiguration ToRequestConfig(ExtractDataConfigEntry c)
        {
            return new ExtractDataConfiguration
            {
                IsEdit = true,
                LimitType = c.LimitType,
                MaxResults = c.LimitCount,
                EditSettings = c.Settings,
                EditMetadata = c.Metadata,
                TableTarget = c.Target,
                NextLinkTarget = c.NextLink,
                Timestamp = c.Timestamp
            };
        }
        
        private async Task CacheExtractDataConfig(IExtractDataResponse response)
        {
            // A null response stores nothing.
            if (response is null)
            {
                return;
            }

            var configData = new ExtractDataConfigEntry
            {
                Application = response.Application,
                Target = response.TargetDto,
                NextLink = response.NextLinkDto,
                BrowserType = response.BrowserType,
                Url = response.Url,
                Metadata = response.Metadata,
                Settings = response.TableSettings,
                LimitCount = response.LimitCount,
                LimitType = response.LimitType,
                ExtractionType = response.ExtractionType,
                Timestamp = DateTimeOffset.Now.ToUnixTimeSeconds()
            };

            await _configDataService.SaveConfigDataEntry<ExtractDataConfig>(configData, ConfigDataType.TableTarget);
        }

        private async Task<IndicateElementData> From(IUiNodeX node, IExtractDataResponse response, CancellationToken token)
        {
            // Null response gives null; otherwise the node passed in is used, or the app is looked
            // up from the response when none was given.
            return response is null ? null : new IndicateElementData
            {
                Node = node ?? (await GetAppNode(response, token)),
                Application = response.Application,
                BrowserType = response.BrowserType,
                Url = response.Url,
                ExtractedSchema = GetSchema(new ExtractDataTableInfo { DataTable = response.DataTable })
            };
        }
        
        /// <summary>
        /// Returns null when the response has no app description or the application cannot be
        /// found.
        /// </summary>
        private async Task<IUiNodeX> GetAppNode(IExtractDataResponse response, CancellationToken token)
        {
            var targetApp = response?.AppDto?.ToTargetApp();
            return targetApp is null ? null : (await _driverApplicationService.FindApplicationAsync(targetApp, token))?.NodeX;
        }
        
        /// <summary>
        /// Wraps the extracted data table as the single table of a desktop-detected schema.
        /// </summary>
        private static Schema GetSchema(ExtractDataTableInfo info)
        {
            var schemaDataTable = info.DataTable.ToSchemaElementTable();

            return new Schema(
                DetectionType.FromDesktopData,
                null,
                new[] { schemaDataTable },
                null)
            {
                // The original table info is kept on the schema alongside the converted table.
                DetectionData = info
            };
        }
    }
}
