/*
 * Extension methods over OmniSharp DiagnosticLocation values. They classify a diagnostic by its
 * LogLevel string and its Id, drop ids that should not be shown, and map the level to a TraceLevel
 * and to a localized label. GetDocumentationLink chooses one of several link templates from the Id
 * prefix and from set membership, and ErrorDetails bundles that link with the file and position.
 * Every check is an exact, case-sensitive comparison of strings, and a null Id makes the Id-based
 * methods throw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using OmniSharp.Models;
using OmniSharp.Models.Diagnostics;
using UiPath.Studio.Contracts;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Extensions
{
    // Inside the namespace, so it wins over the plug-in's own UiPath.Studio.Plugin.Workflow.LocalizationResources.
    using LocalizationResources = UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.LocalizationResources;

    internal static class DiagnosticExtensions
    {
        /// <summary>
        /// Ids reported by IsUnused; HashSet&lt;string&gt; with the default comparer matches them
        /// exactly and case-sensitively.
        /// </summary>
        private static readonly HashSet<string> _unusedItems = new HashSet<string>
        {
            "IDE0051", "IDE0005", "IDE0060", "IDE0059"
        };

        /// <summary>
        /// Diagnostics with these ids are removed by FilterDiagnostics and never reach the caller.
        /// </summary>
        private static readonly HashSet<string> _skippedItems = new HashSet<string>
        {
            "IDE0055", "RemoveUnnecessaryImportsFixable"
        };

        /// <summary>
        /// Each of these templates has a single placeholder, which GetDocumentationLink fills with
        /// the lower-cased id.
        /// </summary>
        private static readonly string CodeAnalysisStylesRulesLink = "https://learn.microsoft.com/en-us/dotnet/fundamentals/code-analysis/style-rules/{0}";
        private static readonly string CompilerErrorsAlternativeRulesLink = "https://learn.microsoft.com/en-us/dotnet/csharp/misc/{0}";
        private static readonly string CompilerErrorsRulesLink = "https://learn.microsoft.com/en-us/dotnet/csharp/language-reference/compiler-messages/{0}";

        /// <summary>
        /// This template is passed through UrlHelper.GetHelpUrl before the lower-cased,
        /// dash-separated id is formatted into the result.
        /// </summary>
        private static readonly string CodedWorkflowErrorsRulesLink = "https://docs.vendor.example/{0}/studio/standalone/20{1}/user-guide/{0}";

        /// <summary>
        /// Only these Studio rule ids get a documentation link; any other id starting with ST gets
        /// an empty string.
        /// </summary>
        private static readonly HashSet<string> _codedWorkflowsErrorsRules = new HashSet<string>
        {
            "ST_DBP_010", "ST_NMG_017", "ST_REL_001", "ST_USG_017"
        };

        /// <summary>
        /// Compiler ids listed here use the compiler-messages template; every other CS id falls
        /// back to the alternative template.
        /// </summary>
        private static readonly HashSet<string> _compilerErrorsRules = new HashSet<string>
        {
            "CS1751", "CS1750", "CS1763",
            "CS1762", "CS0545",
            "CS1674", "CS1029",
            "CS0650", "CS1933",
            "CS1926", "CS1921",
            "CS1919", "CS1607",
            "CS1598", "CS1065",
            "CS1063", "CS1061",
            "CS1060", "CS1058",
            "CS0507", "CS0504",
            "CS0413", "CS0246",
            "CS0579", "CS0304",
            "CS1956", "CS1946",
            "CS1943", "CS1942",
            "CS1941", "CS1591",
            "CS1579", "CS0767",
            "CS0592", "CS0311",
            "CS0270", "CS0269",
            "CS1548", "CS1540",
            "CS0854", "CS0618",
            "CS0029", "CS1936",
            "CS1546", "CS1997",
            "CS1996", "CS1994",
            "CS1988", "CS1986",
            "CS1983", "CS1691",
            "CS1690", "CS1685",
            "CS1683", "CS0446",
            "CS0445", "CS0181",
            "CS0563", "CS0178",
            "CS0523", "CS0518",
            "CS0260", "CS0173",
            "CS1502", "CS1501",
            "CS0465", "CS0201",
            "CS0163", "CS1708",
            "CS1705", "CS1704",
            "CS1703", "CS1701",
            "CS1700", "CS1699",
            "CS0840", "CS0834",
            "CS0686", "CS0420",
            "CS0266", "CS0188",
            "CS0120", "CS1658",
            "CS1656", "CS1009",
            "CS1001", "CS0467",
            "CS0229", "CS0151",
            "CS0115", "CS0116",
            "CS0108", "CS0071",
            "CS1644", "CS1640",
            "CS0433", "CS0429",
            "CS0052", "CS2032",
            "CS1742", "CS1741",
            "CS1740", "CS1739",
            "CS1737", "CS1736",
            "CS1112", "CS0731",
            "CS0552", "CS0165",
            "CS0050", "CS0034",
            "CS1716", "CS0134",
            "CS0675", "CS0616",
            "CS0417", "CS0103",
            "CS0039", "CS1612",
            "CS1610", "CS1616",
            "CS1614", "CS1026",
            "CS1019", "CS1018",
            "CS0826", "CS0703",
            "CS0702", "CS0571",
            "CS0570", "CS0019",
            "CS1729", "CS1726",
            "CS1721", "CS0122",
            "CS0051", "CS0016",
            "CS1519", "CS0846",
            "CS0845", "CS0843",
            "CS0310", "CS0234",
            "CS0233", "CS0106",
            "CS0038", "CS0001",
            "CS0015", "CS0007",
            "CS1567", "CS1564",
            "CS0006", "CS7003",
            "CS4033", "CS4032",
            "CS4014", "CS4013",
            "CS7000", "CS4008",
            "CS4004", "CS3009",
            "CS3007", "CS3003"
        };

        /// <summary>
        /// Static readonly, so the localized labels are read once, when the type is initialized,
        /// and later culture changes do not affect them.
        /// </summary>
        private static readonly string ValidationErrorName = LocalizationResources.strings.ValidationError;
        private static readonly string ValidationWarningName = LocalizationResources.strings.ValidationWarning;
        private static readonly string ValidationInfoName = LocalizationResources.strings.ValidationInfo;

        public static bool IsError(this DiagnosticLocation fix)
        {
            // Case-sensitive, so a level of "error" is not treated as an error.
            return fix.LogLevel == "Error";
        }

        public static bool IsWarning(this DiagnosticLocation fix)
        {
            return fix.LogLevel == "Warning";
        }

        public static bool IsUnused(this DiagnosticLocation fix)
        {
            return _unusedItems.Contains(fix.Id);
        }

        /// <summary>
        /// Rules whose ids start with ST are defined by Studio
        /// </summary>
        public static bool IsStudioRule(this DiagnosticLocation fix)
        {
            // StartsWith(string) uses a culture-sensitive comparison, and a null Id throws here.
            return fix.Id.StartsWith("ST");
        }

        public static IEnumerable<DiagnosticLocation> FilterDiagnostics(this IEnumerable<DiagnosticLocation> fixes)
        {
            // Lazy: the filter runs only when the result is enumerated.
            return fixes.Where(x => !_skippedItems.Contains(x.Id));
        }

        public static CodeErrorsDetails ErrorDetails(this DiagnosticLocation quickFix)
        {
            return new CodeErrorsDetails(quickFix.FileName, quickFix.Line + 1, quickFix.Column, quickFix.GetDocumentationLink());
        }

        public static string GetDocumentationLink(this DiagnosticLocation quickFix)
        {
            // The checks run in order and the first match wins. IDE ids always use the style
            // template. A CS id such as CS0246 is in the set, so it gives the compiler-messages
            // link with "cs0246". A CS id not in the set uses the alternative template. ST_DBP_010
            // becomes "st-dbp-010". Any other id gives an empty string.
            if (quickFix.Id.StartsWith("IDE"))
            {
                return string.Format(CodeAnalysisStylesRulesLink, quickFix.Id.ToLower());
            }

            if (quickFix.Id.StartsWith("CS") && _compilerErrorsRules.Contains(quickFix.Id))
            {
                return string.Format(CompilerErrorsRulesLink, quickFix.Id.ToLower());
            }

            if (quickFix.Id.StartsWith("CS"))
            {
                return string.Format(CompilerErrorsAlternativeRulesLink, quickFix.Id.ToLower());
            }

            if (quickFix.Id.StartsWith("ST") && _codedWorkflowsErrorsRules.Contains(quickFix.Id))
            {
                return string.Format(UrlHelper.GetHelpUrl(CodedWorkflowErrorsRulesLink), quickFix.Id.ToLower().Replace('_', '-'));
            }

            return string.Empty;
        }

        public static TraceLevel GetError(this DiagnosticLocation q)
        {
            // Any other value, including null, maps to TraceLevel.Off.
            return q.LogLevel switch
            {
                "Error" => TraceLevel.Error,
                "Warning" => TraceLevel.Warning,
                "Info" => TraceLevel.Info,
                _ => TraceLevel.Off,
            };
        }

        public static string GetErrorMessage(this DiagnosticLocation q)
        {
            // Returns null for any other level, so callers must handle a missing label.
            return q.LogLevel switch
            {
                "Error" => ValidationErrorName,
                "Warning" => ValidationWarningName,
                "Info" => ValidationInfoName,
                _ => null,
            };
        }

        public static bool IsNonVerbose(this DiagnosticLocation q)
        {
            // True for exactly the three levels that GetError maps to something other than Off.
            return q.LogLevel is "Error" or "Warning" or "Info";
        }
    }
}
