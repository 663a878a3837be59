/*
 * Extension methods that configure analyzer rules and fill in inspection results, with optional
 * features gated by host feature flags. A documentation link comes from the rule's own property
 * when it can be read. Otherwise it is a help address built from the current UI culture and the
 * lowercased rule id. The fluent helpers change the rule in place and return the same instance for
 * chaining.
 */
namespace UiPath.Studio.Activities.Api.Analyzer.Rules
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using UiPath.Api;
    using UiPath.Studio.Analyzer.Models;

    internal static class RuleExtensions
    {
        /// <summary>
        /// Computed once when the class is first used; a UI culture of "en-US", for example,
        /// becomes "en_US", and later culture changes are not picked up.
        /// </summary>
        private static readonly string DocumentationCultureName = CultureInfo.CurrentUICulture.Name.Replace("-", "_");
        private const string HelpUrlFormat = "https://docs.vendor.example/activities/lang-{0}/docs/{1}";

        internal static Rule<T> WithParameter<T>(this Rule<T> rule, string key, string localizedDisplayName, string defaultValue = null)
            where T : IInspectionObject
        {
            // The parameter is registered under its key, with the key repeated inside the
            // parameter object.
            rule.Parameters.Add(key,
                new Parameter
                {
                    Key = key,
                    LocalizedDisplayName = localizedDisplayName,
                    DefaultValue = defaultValue
                });
            return rule;
        }
        
        internal static Rule<T> WithApplicableScopesIfSupported<T>(this Rule<T> rule,
            List<string> applicableScopes, IHasFeature hasFeature)
            where T : IInspectionObject
        {
            // A null feature source is treated as the feature being absent, and the rule is
            // returned unchanged.
            if (hasFeature is null || !hasFeature.HasFeature("WorkflowAnalyzerV4")) {
                return rule;
            }

            return rule.SetApplicableScopes(applicableScopes);
        }

        internal static Rule<T> SetApplicableScopes<T>(this Rule<T> rule, List<string> applicableScopes)
            where T : IInspectionObject
        {
            rule.ApplicableScopes = applicableScopes;
            return rule;
        }

        /// <summary>
        /// Prefers the rule's own link; when it cannot be read, the help address is derived from
        /// the rule id.
        /// </summary>
        internal static string GetDocumentationLink(this Rule rule)
        {
            if (!rule.TryGetDocumentationLink(out var link))
            {
                return GetHelpUrl(rule.Id);
            }

            return link;
        }

        internal static Rule<T> WithDocumentationLink<T>(this Rule<T> rule)
            where T : IInspectionObject
        {
            rule.DocumentationLink = GetHelpUrl(rule.Id);
            return rule;
        }

        internal static Rule<T> WithDocumentationLinkIfSupported<T>(this Rule<T> rule, string ruleId,
            IHasFeature hasFeature)
            where T : IInspectionObject
        {
            // Documentation links are attached only when the host reports the matching analyzer
            // feature.
            if (hasFeature is null || !hasFeature.HasFeature("WorkflowAnalyzerV3")) {
                return rule;
            }

            return rule.WithDocumentationLink();
        }

        /// <summary>
        /// Uses the built-in help address builder as the fallback.
        /// </summary>
        internal static InspectionResult GetResult(this Rule rule, InspectionResult result)
            => rule.GetResult(result, GetHelpUrl);

        internal static InspectionResult GetResult(this Rule rule, InspectionResult result, Func<string, string> getHelpUrl)
        {
            // A result with no messages is returned untouched; any message turns it into an error
            // carrying the rule's level, recommendation and link.
            if (result.Messages.Count > 0)
            {
                result.HasErrors = true;
                result.ErrorLevel = rule.ErrorLevel;
                result.RecommendationMessage = rule.RecommendationMessage;
                result.DocumentationLink = rule.TryGetDocumentationLink(out var link)
                    ? link
                    : getHelpUrl(rule.Id);
            }

            return result;
        }

        /// <summary>
        /// Only a missing member is turned into false with a null link; any other exception
        /// propagates to the caller.
        /// </summary>
        private static bool TryGetDocumentationLink(this Rule rule, out string link)
        {
            try
            {
                link = GetDocumentationLinkInternal(rule);
                return true;
            }
            catch (MissingMethodException)
            {
                link = default;
                return false;
            }
        }

        /// <summary>
        /// This code won't execute if Rule.DocumentationLink is missing.
        /// The RuleExtensions.TryGetDocumentationLink method catches this exception.
        /// </summary>
        private static string GetDocumentationLinkInternal(Rule rule) =>
            rule.DocumentationLink;

        /// <summary>
        /// A rule id "ST-USG-020", for example, is inserted as "st-usg-020" after the culture name.
        /// </summary>
        private static string GetHelpUrl(string ruleId) =>
            string.Format(HelpUrlFormat, DocumentationCultureName, ruleId.ToLowerInvariant());
    }
}
