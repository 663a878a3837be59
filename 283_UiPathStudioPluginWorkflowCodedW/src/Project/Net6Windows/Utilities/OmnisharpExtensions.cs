/*
 * Extension helpers for QuickFix diagnostics. They compare two diagnostic lists as sets, turn a
 * diagnostic into a CodeErrorsDetails record with a documentation address, and map its LogLevel
 * text to a TraceLevel, a localized label or a verbosity flag. The three LogLevel methods accept
 * exactly "Error", "Warning" and "Info", compared case-sensitively. Any other value maps to Off,
 * null or false, so the three methods agree on which diagnostics count.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Utilities;

[ExcludeFromCodeCoverage]
public static class OmnisharpExtensions
{
    /// <summary>
    /// Order and duplicates are ignored: new [A, A, B] against old [B, A] is equal. Identity comes
    /// from QuickFixEqualityComparer, so fixes that differ only in FileName or LogLevel count as
    /// the same.
    /// </summary>
    public static bool AreEqual(this List<QuickFix> newListQuickFixes, List<QuickFix> oldListQuickFixes) => new HashSet<QuickFix>(newListQuickFixes, new QuickFixEqualityComparer()).SetEquals(oldListQuickFixes);

    public static CodeErrorsDetails ErrorDetails(this QuickFix quickFix) =>
        new CodeErrorsDetails(quickFix.FileName, quickFix.Line + 1, quickFix.Column, GetDocumentationLink(quickFix));

    /// <summary>
    /// Format templates with a single {0} slot, which GetDocumentationLink fills with the
    /// lowercased diagnostic Id.
    /// </summary>
    private static readonly string CodeAnalysisStylesRulesLink = "https://learn.microsoft.com/en-us/dotnet/fundamentals/code-analysis/style-rules/{0}";

    private static readonly string CompilerErrorsAlternativeRulesLink = "https://learn.microsoft.com/en-us/dotnet/csharp/misc/{0}";

    private static readonly string CompilerErrorsRulesLink = "https://learn.microsoft.com/en-us/dotnet/csharp/language-reference/compiler-messages/{0}";

    /// <summary>
    /// CS Ids in this set take the primary compiler template, and any other CS Id takes the
    /// alternative one. Lookup is ordinal and case-sensitive.
    /// </summary>
    private static readonly HashSet<string> _compilerErrorsRules = new()
    {
        "CS1751",
        "CS1750",
        "CS1763",
        "CS1762",
        "CS0545",
        "CS1674",
        "CS1029",
        "CS0650",
        "CS1933",
        "CS1926",
        "CS1921",
        "CS1919",
        "CS1607",
        "CS1598",
        "CS1065",
        "CS1063",
        "CS1061",
        "CS1060",
        "CS1058",
        "CS0507",
        "CS0504",
        "CS0413",
        "CS0246",
        "CS0579",
        "CS0304",
        "CS1956",
        "CS1946",
        "CS1943",
        "CS1942",
        "CS1941",
        "CS1591",
        "CS1579",
        "CS0767",
        "CS0592",
        "CS0311",
        "CS0270",
        "CS0269",
        "CS1548",
        "CS1540",
        "CS0854",
        "CS0618",
        "CS0029",
        "CS1936",
        "CS1546",
        "CS1997",
        "CS1996",
        "CS1994",
        "CS1988",
        "CS1986",
        "CS1983",
        "CS1691",
        "CS1690",
        "CS1685",
        "CS1683",
        "CS0446",
        "CS0445",
        "CS0181",
        "CS0563",
        "CS0178",
        "CS0523",
        "CS0518",
        "CS0260",
        "CS0173",
        "CS1502",
        "CS1501",
        "CS0465",
        "CS0201",
        "CS0163",
        "CS1708",
        "CS1705",
        "CS1704",
        "CS1703",
        "CS1701",
        "CS1700",
        "CS1699",
        "CS0840",
        "CS0834",
        "CS0686",
        "CS0420",
        "CS0266",
        "CS0188",
        "CS0120",
        "CS1658",
        "CS1656",
        "CS1009",
        "CS1001",
        "CS0467",
        "CS0229",
        "CS0151",
        "CS0115",
        "CS0116",
        "CS0108",
        "CS0071",
        "CS1644",
        "CS1640",
        "CS0433",
        "CS0429",
        "CS0052",
        "CS2032",
        "CS1742",
        "CS1741",
        "CS1740",
        "CS1739",
        "CS1737",
        "CS1736",
        "CS1112",
        "CS0731",
        "CS0552",
        "CS0165",
        "CS0050",
        "CS0034",
        "CS1716",
        "CS0134",
        "CS0675",
        "CS0616",
        "CS0417",
        "CS0103",
        "CS0039",
        "CS1612",
        "CS1610",
        "CS1616",
        "CS1614",
        "CS1026",
        "CS1019",
        "CS1018",
        "CS0826",
        "CS0703",
        "CS0702",
        "CS0571",
        "CS0570",
        "CS0019",
        "CS1729",
        "CS1726",
        "CS1721",
        "CS0122",
        "CS0051",
        "CS0016",
        "CS1519",
        "CS0846",
        "CS0845",
        "CS0843",
        "CS0310",
        "CS0234",
        "CS0233",
        "CS0106",
        "CS0038",
        "CS0001",
        "CS0015",
        "CS0007",
        "CS1567",
        "CS1564",
        "CS0006",
        "CS7003",
        "CS4033",
        "CS4032",
        "CS4014",
        "CS4013",
        "CS7000",
        "CS4008",
        "CS4004",
        "CS3009",
        "CS3007",
        "CS3003"
    };

    /// <summary>
    /// These are read once when the type is initialized, and GetErrorMessage keeps returning those
    /// first values.
    /// </summary>
    private static readonly string ValidationErrorName = LocalizationResources.strings.ValidationError;

    private static readonly string ValidationWarningName = LocalizationResources.strings.ValidationWarning;

    private static readonly string ValidationInfoName = LocalizationResources.strings.ValidationInfo;

    /// <summary>
    /// The checks run in order. An Id starting with IDE takes the style-rules template, a CS Id in
    /// _compilerErrorsRules takes the primary compiler template, any other CS Id takes the
    /// alternative one, and everything else yields an empty string. For example, CS0246 is in the
    /// set, while CS0100 is not and gets the alternative template.
    /// </summary>
    public static string GetDocumentationLink(this QuickFix quickFix) =>
        quickFix.Id.StartsWith("IDE")
            ? string.Format(CodeAnalysisStylesRulesLink, quickFix.Id.ToLower())
            : quickFix.Id.StartsWith("CS") && _compilerErrorsRules.Contains(quickFix.Id)
                ? string.Format(CompilerErrorsRulesLink, quickFix.Id.ToLower())
                : quickFix.Id.StartsWith("CS")
                    ? string.Format(CompilerErrorsAlternativeRulesLink, quickFix.Id.ToLower())
                    : string.Empty;

    /// <summary>
    /// Unrecognized or differently cased levels map to Off, the same cases for which IsNonVerbose
    /// returns false.
    /// </summary>
    public static TraceLevel GetError(this QuickFix q) =>
        q.LogLevel switch
        {
            "Error" => TraceLevel.Error,
            "Warning" => TraceLevel.Warning,
            "Info" => TraceLevel.Info,
            _ => TraceLevel.Off
        };

    /// <summary>
    /// Returns null for unrecognized levels, so callers must handle a missing label.
    /// </summary>
    public static string? GetErrorMessage(this QuickFix q) =>
        q.LogLevel switch
        {
            "Error" => ValidationErrorName,
            "Warning" => ValidationWarningName,
            "Info" => ValidationInfoName,
            _ => null
        };

    /// <summary>
    /// True exactly when GetError returns something other than Off.
    /// </summary>
    public static bool IsNonVerbose(this QuickFix q) =>
        q.LogLevel == "Error" || q.LogLevel == "Warning" ||
        q.LogLevel == "Info";
}

/// <summary>
/// Equals and GetHashCode compare position, Id and Text; a null Id or Text hashes as zero.
/// </summary>
public class QuickFixEqualityComparer : IEqualityComparer<QuickFix>
{
    /// <summary>
    /// Both arguments are dereferenced, so neither may be null.
    /// </summary>
    public bool Equals(QuickFix x, QuickFix y)
    {
        return x.Line == y.Line && x.EndLine == y.EndLine && x.Column == y.Column && x.EndColumn == y.EndColumn &&
               x.Id == y.Id && x.Text == y.Text;
    }

    public int GetHashCode([DisallowNull] QuickFix obj)
    {
        // It hashes the same fields Equals compares, so equal fixes hash alike. XOR lets different
        // fixes collide (swapping the Line and Column values gives the same hash), which only
        // costs extra Equals calls.
        return obj.Line.GetHashCode() ^ obj.EndLine.GetHashCode() ^ obj.Column.GetHashCode() ^
               obj.EndColumn.GetHashCode() ^ (obj.Id?.GetHashCode() ?? 0) ^ (obj.Text?.GetHashCode() ?? 0);
    }
}
