/*
 * Turns the code generation candidates found by the parser into intra-line spacer tags for the
 * editor. Candidates are copied from the document's custom parse data each time that data changes.
 * They are cleared as soon as text starts changing, so the tags vanish during edits and come back
 * after the next parse.
 */
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Classifiers;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Adornments;

public class CodeGenerationTagger: TaggerBase<IIntraLineSpacerTag>
{
    private List<CodeGenerationCandidate> _cachedCandidates;
    public CodeGenerationTagger(ICodeDocument document) : base("CodeGenerationTagger", null, document, true)
    {
        base.Document.TextChanging += OnDocumentTextChanging;
        document.ParseDataChanged += OnDocumentParseDataChanged;
        
    }

    private void OnDocumentParseDataChanged(object sender, ParseDataPropertyChangedEventArgs e)
    {
        // If the parse data is not CustomDotNetParseData or has no candidates, the cache becomes
        // null and GetTags yields nothing. ToList keeps a private copy, so Clear empties only this
        // cache.
        _cachedCandidates = (Document.ParseData as CustomDotNetParseData)?.CodeGenerationCandidates?.ToList();
    }

    private void OnDocumentTextChanging(object sender, TextSnapshotChangingEventArgs e)
    {
        _cachedCandidates?.Clear();
    }

    public override IEnumerable<TagSnapshotRange<IIntraLineSpacerTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter)
    {
        if (_cachedCandidates == null)
        {
            yield break;
        }

        if (_cachedCandidates.Count == 0)
        {
            yield break;
        }

        foreach (var candidate in _cachedCandidates)
        {
            yield return new TagSnapshotRange<IIntraLineSpacerTag>(candidate.SnapshotRange, new CodeGenerationTag
            {
                Candidate = candidate, TopMargin = 12
            });    
        }

    }
}
