/*
 * Finds the descendant node inside an application window that should be screenshotted, using
 * definitions from server configuration keyed by lower-cased application name.
 * TryGetScreenshotNode loads the definitions lazily and takes those for the node's application. It
 * keeps only the definitions whose attribute patterns match, then tries each one's selectors in
 * order and returns the first node found. Telemetry records success for the definition that
 * produced the node, or failure for every candidate when none did. If loading fails or yields
 * nothing, the field stays null and the next call asks the server again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Services
{
    internal class ApplicationScreenshotNodeProvider : IApplicationScreenshotNodeProvider
    {
        private readonly IDriverService _driverService;
        private readonly IServerConfigurationService _serverConfigurationService;
        private readonly ITelemetryService _telemetryService;
        /// <summary>
        /// Stays null until a non-empty dictionary has loaded; EnsureDefinitionsAsync uses null to
        /// decide whether to load again.
        /// </summary>
        private         Dictionary<string, AppScreenshotDefinition[]> _appScreenshotDefinitions;

        public ApplicationScreenshotNodeProvider(
            IDriverService driverService,
            IServerConfigurationService serverConfigurationService,
            ITelemetryService telemetryService)
        {
            _driverService = driverService;
            _serverConfigurationService = serverConfigurationService;
            _telemetryService = telemetryService;
        }

        /// <summary>
        /// Runs the full lookup each time, including selector searches and telemetry, and only
        /// checks the result for null.
        /// </summary>
        public async Task<bool> IsImageViewer(IUiNodeX appNode) => await TryGetScreenshotNode(appNode) != null;

        public async Task<IUiNodeX> TryGetScreenshotNode(IUiNodeX appNode)
        {
            await EnsureDefinitionsAsync();

            if (_appScreenshotDefinitions == null)
            {
                return null;
            }

            var application = _driverService.GetAttribute<string>(appNode, UiNodeAttribute.Application);
            // A null application name becomes the empty-string key. Lower-casing here matches the
            // lower-cased keys built by ToDictionary.
            if (!_appScreenshotDefinitions.TryGetValue(application?.ToLowerInvariant() ?? string.Empty,
                    out var definitions))
            {
                return null;
            }

            // Only filtering happens here. The definitions keep the order they had in the server
            // data, which GroupBy preserves within each group.
            var sortedByIndexDefinitions = definitions
                .Where(a => EnsureAttributesMatch(appNode, a))
                .ToArray();

            if (sortedByIndexDefinitions.Length == 0)
            {
                return null;
            }

            // Select is lazy, so FirstOrDefault stops at the first definition whose selectors find
            // a node. Later definitions are neither searched nor reported as successes.
            var screenshotNode = sortedByIndexDefinitions
                .Select(a =>
                {
                    var nodeMatch = GetSelectorMatch(appNode, a);
                    
                    if (nodeMatch != null)
                    {
                        _telemetryService.SendAppScreenshotAsync(a, true);
                    }

                    return nodeMatch;
                })
                .FirstOrDefault(n => n != null);

            if (screenshotNode == null)
            {
                // Failure telemetry goes out for every attribute-matching definition, but only
                // when none of them produced a node.
                sortedByIndexDefinitions.ForEach(a => _telemetryService.SendAppScreenshotAsync(a, false));
            }

            return screenshotNode;
        }

        /// <summary>
        /// Patterns are compared case-insensitively: "Photos*" is a prefix match, "*.jpg" is a
        /// suffix match, and a pattern with no star must be equal. "*abc*" strips to "abc" and
        /// needs the value to both start and end with it, so "abcxabc" matches but "xabcx" does
        /// not. A lone "*" strips to "" and matches any non-blank value. A definition with no
        /// attributes matches every node.
        /// </summary>
        private bool EnsureAttributesMatch(IUiNodeX appNode, AppScreenshotDefinition definition)
        {
            if (definition.Attributes.IsNullOrEmpty())
            {
                return true;
            }

            foreach (var attribute in definition.Attributes)
            {
                // The attribute name from the definition is turned into a driver attribute through
                // UiNodeAttribute.From.
                var nodeAttribute = _driverService.GetAttribute<string>(appNode, UiNodeAttribute.From(attribute.Name));
                // Requires both sides to be blank, or both non-blank. Two blank sides count as a
                // match for this attribute.
                if (nodeAttribute.IsNullOrWhiteSpace() != attribute.Value.IsNullOrWhiteSpace())
                {
                    return false;
                }

                if (attribute.Value.IsNullOrWhiteSpace())
                {
                    continue;
                }
                
                // The trailing star is removed first, then the leading one. The Length check on
                // the second strip covers a pattern of just "*", which is already empty after the
                // first strip.
                var endsWith = attribute.Value.EndsWith("*");
                var startWith = attribute.Value.StartsWith("*");
                var textToMatch = attribute.Value;

                if (endsWith)
                {
                    textToMatch = textToMatch.Substring(0, textToMatch.Length - 1);
                }

                if (startWith && textToMatch.Length > 0)
                {
                    textToMatch = textToMatch.Substring(1);
                }

                if (endsWith && !nodeAttribute.StartsWith(textToMatch, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }

                if (startWith && !nodeAttribute.EndsWith(textToMatch, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }

                if (!endsWith && !startWith &&
                    !nodeAttribute.Equals(textToMatch, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        private IUiNodeX GetSelectorMatch(IUiNodeX appNode, AppScreenshotDefinition definition)
        {
            // A definition without selectors never yields a node, even when its attributes
            // matched, and so ends up counted among the failures.
            if (definition.Selectors.IsNullOrEmpty())
            {
                return null;
            }

            foreach (var selector in definition.Selectors)
            {
                var screenshotNode = _driverService.FindFirstDescendant(appNode, selector);
                if (screenshotNode != null)
                {
                    return screenshotNode;
                }
            }

            return null;
        }

        private async Task EnsureDefinitionsAsync()
        {
            if (_appScreenshotDefinitions != null)
            {
                return;
            }

            // If loading leaves the field null, the caller returns null and the next call tries
            // the server again.
            await LoadFromServerAsync();
        }

        private async Task LoadFromServerAsync()
        {
            try
            {
                var configuration =
                    await _serverConfigurationService.GetAsync<AppScreenshotDefinitions>(
                        ServerConfigurationKey.ApplicationScreenshotDefinition);
                var dictionary = ToDictionary(configuration);
                // An empty result is not stored, so an empty server answer is fetched again on
                // each call.
                if (dictionary == null || dictionary.Count == 0)
                {
                    return;
                }

                _appScreenshotDefinitions = dictionary;
            }
            // This isn't critical, so just report the Exception.
            catch (Exception e)
            {
                // The exception report is fire-and-forget, and the lookup then proceeds as if no
                // definitions exist.
                _telemetryService.SendExceptionAsync(e).DoNotAwait();
            }
        }

        private static Dictionary<string, AppScreenshotDefinition[]> ToDictionary(AppScreenshotDefinitions definitions)
        {
            if (definitions == null)
            {
                return null;
            }
            
            // A null Applications list or a null App name throws here, and that exception is
            // caught and reported by LoadFromServerAsync.
            return definitions.Applications.GroupBy(a => a.App.ToLowerInvariant())
                .ToDictionary(g => g.Key, g => g.ToArray());
        }
    }
}
