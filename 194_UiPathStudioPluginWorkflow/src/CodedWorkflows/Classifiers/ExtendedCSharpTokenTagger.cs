/*
 * C# token tagger that splits keywords into two colours. Keyword tokens whose key is in the
 * control keyword set get the KeywordControl classification, other keywords get the ordinary
 * Keyword one, and non-keyword tokens fall through to the base tagger.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Lexing;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Classifiers.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Classifiers;

internal class ExtendedCSharpTokenTagger : CSharpTokenTagger
{
    private readonly IExtendedDotNetClassificationTypeProvider _dotNetClassificationTypeProvider;

    public ExtendedCSharpTokenTagger(ICodeDocument document, IExtendedDotNetClassificationTypeProvider classificationTypeProvider) : base(document, classificationTypeProvider)
    {
        _dotNetClassificationTypeProvider = classificationTypeProvider;
    }

    public override IClassificationType ClassifyToken(IToken token)
    {
        // Only tokens classified as keywords are checked against the set, so a non-keyword token
        // is always left to the base tagger.
        if (CSharpTokenId.IsKeywordClassificationType(token.Id))
        {
            if (ClassifiersConstants.ControlKeywords.Contains(token.Key))
            {
                return _dotNetClassificationTypeProvider.KeywordControl;
            }

            return _dotNetClassificationTypeProvider.Keyword;
        }

        return base.ClassifyToken(token);
    }
}
