using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Lexing;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Providers;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Classifiers;

/// <summary>
/// The C# token tagger of the code editor: the plug-in's tagger (control keywords get their own classification),
/// with identifiers classified by the code analysis' semantic model (method, class, interface, struct, parameter); every
/// other token keeps the base classification.
/// </summary>
internal class ExtendedCSharpTokenTagger : UiPath.Studio.Plugin.Workflow.CodedWorkflows.Classifiers.ExtendedCSharpTokenTagger
{
    private readonly ICodeDocument _document;
    private readonly ExtendedDotNetClassificationTypeProvider _classificationTypeProvider;
    private readonly ICodeAnalysisService _codeAnalysisService;

    public ExtendedCSharpTokenTagger(ICodeDocument document, ExtendedDotNetClassificationTypeProvider classificationTypeProvider, ICodeAnalysisService codeAnalysisService)
        : base(document, classificationTypeProvider)
    {
        _document = document;
        _classificationTypeProvider = classificationTypeProvider;
        _codeAnalysisService = codeAnalysisService;
    }

    public override IClassificationType ClassifyToken(IToken token)
    {
        // A null analysis service is accepted by the provider: identifiers then keep the base classification.
        if (token.Id == CSharpTokenId.Identifier && _codeAnalysisService != null)
        {
            var classification = _codeAnalysisService.ClassifyToken(_document.FileName, token) switch
            {
                SemanticHighlightClassification.MethodName or SemanticHighlightClassification.ExtensionMethodName => _classificationTypeProvider.UsedMethodName,
                SemanticHighlightClassification.ClassName or SemanticHighlightClassification.DelegateName => _classificationTypeProvider.ClassObjectReference,
                SemanticHighlightClassification.InterfaceName => _classificationTypeProvider.InterfaceObjectReference,
                SemanticHighlightClassification.StructName => _classificationTypeProvider.StructureObjectReference,
                SemanticHighlightClassification.ParameterName => _classificationTypeProvider.ParametersObjectReference,
                _ => null,
            };

            if (classification != null)
            {
                return classification;
            }
        }

        return base.ClassifyToken(token);
    }
}
