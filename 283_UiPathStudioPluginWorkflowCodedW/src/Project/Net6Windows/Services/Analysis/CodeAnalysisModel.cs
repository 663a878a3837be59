/*
 * Stores per-document analysis results in two concurrent dictionaries keyed by document path:
 * semantic highlight classifications keyed by a long, and lists of quick fixes. Callers fill the
 * exposed dictionaries directly. The query methods filter one document's quick fixes by id set or
 * log level into a new list, and return an empty list when the path has no entry.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Classifiers;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Analysis;

public record CodeAnalysisModel
{
    private readonly ConcurrentDictionary<string, Dictionary<long, SemanticHighlightClassification>> _semanticTokenModel;

    private readonly ConcurrentDictionary<string, List<QuickFix>> _quickFixModel;

    public CodeAnalysisModel()
    {
        _semanticTokenModel = new ConcurrentDictionary<string, Dictionary<long, SemanticHighlightClassification>>();
        _quickFixModel = new ConcurrentDictionary<string, List<QuickFix>>();
    }

    public ConcurrentDictionary<string, Dictionary<long, SemanticHighlightClassification>> SemanticTokenModel => _semanticTokenModel;

    public ConcurrentDictionary<string, List<QuickFix>> QuickFixModel => _quickFixModel;
    
    /// <summary>
    /// Ids that QueryUnusedItems selects; other quick fixes never appear in its result.
    /// </summary>
    private readonly HashSet<string> _unusedItems = new()
    {
        // These ids are from Microsoft
        "IDE0051", "IDE0005", "IDE0060", "IDE0059" //FadeOutUnusedCode
    };

    /// <summary>
    /// Ids that QueryQuickFixes drops; every other id passes through, including those in the unused
    /// set.
    /// </summary>
    private readonly HashSet<string> _skippedItems = new()
    {
        // These ids are from Microsoft
        "IDE0055", "RemoveUnnecessaryImportsFixable" //SkippedResolutions
    };

    public List<QuickFix> QueryUnusedItems(string documentPath)
    {
        if (QuickFixModel.TryGetValue(documentPath, out var quickFixes))
        {
            return quickFixes.Where(x => _unusedItems.Contains(x.Id)).ToList();
        }

        return new List<QuickFix>();
    }
    public List<QuickFix> QueryErrors(string documentPath)
    {
        if (QuickFixModel.TryGetValue(documentPath, out var quickFixes))
        {
            // The comparison is an exact, case-sensitive string match, so a LogLevel of "error" or
            // "ERROR" is not counted.
            return quickFixes.Where(y => y.LogLevel == "Error").ToList();
        }

        return new List<QuickFix>();
    }

    public List<QuickFix> QueryWarnings(string documentPath)
    {
        if (QuickFixModel.TryGetValue(documentPath, out var quickFixes))
        {
            return quickFixes.Where(y => y.LogLevel == "Warning").ToList();
        }

        return new List<QuickFix>();
    }

    public IEnumerable<QuickFix> QueryQuickFixes(string documentPath)
    {
        if (QuickFixModel.TryGetValue(documentPath, out var quickFixes))
        {
            // ToList copies the filtered items, so later changes to the stored list do not alter
            // the returned result.
            return quickFixes.Where(x => !_skippedItems.Contains(x.Id)).ToList();
        }

        return new List<QuickFix>();
    }
}
