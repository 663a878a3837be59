/*
 * Names of the C# keyword tokens that the token tagger colours as control-flow keywords. Each
 * entry is the nameof a token id member, and the tagger compares these entries against token keys.
 * The set is built once and then frozen as an immutable set.
 */
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Classifiers;

internal class ClassifiersConstants
{
    public static ISet<string> ControlKeywords = new HashSet<string>()
    {
        //conditional keywords
        nameof(CSharpTokenId.KeywordIf),
        nameof(CSharpTokenId.KeywordWhile),

        //iteration keywords
        nameof(CSharpTokenId.KeywordForEach),
        nameof(CSharpTokenId.KeywordFor),

        //jumping keywords
        nameof(CSharpTokenId.KeywordReturn),
        nameof(CSharpTokenId.KeywordThrow),
        nameof(CSharpTokenId.KeywordContinue),
        nameof(CSharpTokenId.KeywordBreak),

        //others
        nameof(CSharpTokenId.KeywordIn),
        nameof(CSharpTokenId.KeywordSwitch),
        nameof(CSharpTokenId.KeywordTry),
        nameof(CSharpTokenId.KeywordCatch),
        nameof(CSharpTokenId.KeywordFinally),
        nameof(CSharpTokenId.KeywordGoto)
    }.ToImmutableHashSet();
}
