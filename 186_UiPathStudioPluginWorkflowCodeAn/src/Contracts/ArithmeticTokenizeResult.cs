/*
 * Defines the values the arithmetic tokenizers return. A token pairs its text with its kind, and a
 * result carries the token sequence, a validity flag and any error messages.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;

public struct ArithmeticToken
{
    public ArithmeticToken(string value, ArithmeticTokenType type)
    {
        Type = type;
        Value = value;
    }

    public ArithmeticTokenType Type { get; }

    public string Value { get; }

    public override string ToString()
    {
        // For example, prints " + "(Operator), which helps when inspecting token lists.
        return $"{Value}({Type})";
    }
}

public struct ArithmeticConditionTokenizerResult
{
    /// <summary>
    /// Tokens and messages may be null. The tokenizer leaves Tokens null for invalid input and also
    /// for empty input.
    /// </summary>
    public ArithmeticConditionTokenizerResult(IEnumerable<ArithmeticToken> tokens, bool isValid, IEnumerable<string> errorMesages = null)
    {
        Tokens = tokens;
        IsValid = isValid;
        ErrorMesages = errorMesages;
    }

    public IEnumerable<ArithmeticToken> Tokens { get; }

    public bool IsValid { get; }

    public IEnumerable<string> ErrorMesages { get; }
}
