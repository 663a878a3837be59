/*
 * Pairs an expression's text with its model and a flag telling whether to skip conversion.
 */
using YamlDotNet.Core.Tokens;

namespace UiPath.LanguageModel.Workflow.Models;

public record struct VBToCSharpConversionExpression(string ExpressionText, ExpressionModel ExpressionModel,
    bool SkipConversion);
