/*
 * Orders an activity's (name, parameter) pairs for serialization. Null values go last. "variables"
 * comes first, then "Handler", and fixed pairs put Then before Else, Try before Catches before
 * Finally, and Condition before Body. Other pairs are ranked by kind of value: literals and
 * non-delegate objects, expressions, lists without expressions, lists with expressions, delegates,
 * single activities, then activity sequences. Pairs of the same kind are ordered by name.
 */
using System.Collections.Generic;
using System.Linq;

using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Yaml;

internal class ParamModelComparer : IComparer<(string name, ParameterModel value)>
{
    public int Compare((string name, ParameterModel value) lhs, (string name, ParameterModel value) rhs)
    {
        var (lhsKey, lhsElement) = lhs;
        var (rhsKey, rhsElement) = rhs;
        // Identical values compare equal whatever their names, which also covers two null values.
        if (lhsElement == rhsElement)
        {
            return 0;
        }

        if (lhsElement == null)
        {
            return 1;
        }

        if (rhsElement == null)
        {
            return -1;
        }

        if (lhsKey == "variables")
        {
            return -1;
        }

        if (rhsKey == "variables")
        {
            return 1;
        }

        if (lhsKey == "Handler")
        {
            // "variables" was already handled above, so Handler comes before every other key here.
            return rhsKey != "variables" ? -1 : 1;
        }

        if (rhsKey == "Handler")
        {
            return lhsKey != "variables" ? 1 : -1;
        }

        if (lhsKey == "Then" && rhsKey == "Else")
        {
            return -1;
        }

        if (lhsKey == "Else" && rhsKey == "Then")
        {
            return 1;
        }

        if (lhsKey == "Try" && rhsKey == "Catches")
        {
            return -1;
        }

        if (lhsKey == "Catches" && rhsKey == "Try")
        {
            return 1;
        }

        if (lhsKey == "Try" && rhsKey == "Finally")
        {
            return -1;
        }

        if (lhsKey == "Finally" && rhsKey == "Try")
        {
            return 1;
        }

        if (lhsKey == "Catches" && rhsKey == "Finally")
        {
            return -1;
        }

        if (lhsKey == "Finally" && rhsKey == "Catches")
        {
            return 1;
        }

        if (lhsKey == "Condition" && rhsKey == "Body")
        {
            return -1;
        }

        if (lhsKey == "Body" && rhsKey == "Condition")
        {
            return 1;
        }

        // A culture-sensitive name comparison, used only as the tiebreaker when both values are of
        // the same kind.
        var lastOption = string.Compare(lhsKey, rhsKey);

        // Specialized comparers
        if (IsNonArg(lhsElement))
        {
            return CompareAgainstNonArg(rhsElement) ?? lastOption;
        }

        if (IsNonArg(rhsElement))
        {
            // Mirror of the lhs case: the helper judges lhs against the non-argument rhs, and the
            // sign is flipped. For example, with an expression lhs and a literal rhs, the helper
            // gives -1, which becomes 1, so the expression sorts after the literal. On a tie, the
            // double negation returns lastOption unchanged.
            return -1 * (CompareAgainstNonArg(lhsElement) ?? lastOption * -1);
        }

        if (lhsElement is ExpressionModel)
        {
            return CompareAgainstExpressionModel(rhsElement) ?? lastOption;
        }

        if (rhsElement is ExpressionModel)
        {
            return -1 * (CompareAgainstExpressionModel(lhsElement) ?? lastOption * -1);
        }

        // Sequences are tested before expression lists and plain activities, so a list containing
        // any activity, or an activity with an Activities parameter, ranks last.
        if (IsActivitySequence(lhsElement))
        {
            return CompareAgainstActivitySequence(rhsElement) ?? lastOption;
        }

        if (IsActivitySequence(rhsElement))
        {
            return -1 * (CompareAgainstActivitySequence(lhsElement) ?? lastOption * -1);
        }

        if (IsExpressionParamList(lhsElement))
        {
            return CompareAgainstExpressionParamList(rhsElement) ?? lastOption;
        }

        if (IsExpressionParamList(rhsElement))
        {
            return -1 * (CompareAgainstExpressionParamList(lhsElement) ?? lastOption * -1);
        }

        if (IsNonArgParamList(lhsElement))
        {
            return CompareAgainstNonArgParamList(rhsElement) ?? lastOption;
        }

        if (IsNonArgParamList(rhsElement))
        {
            return -1 * (CompareAgainstNonArgParamList(lhsElement) ?? lastOption * -1);
        }

        if (IsDelegate(lhsElement))
        {
            return CompareAgainstActivityDelegate(rhsElement) ?? lastOption;
        }

        if (IsDelegate(rhsElement))
        {
            return -1 * (CompareAgainstActivityDelegate(lhsElement) ?? lastOption * -1);
        }

        if (lhsElement is ActivityModel)
        {
            return CompareAgainstActivityModel(rhsElement) ?? lastOption;
        }

        if (rhsElement is ActivityModel)
        {
            return -1 * (CompareAgainstActivityModel(lhsElement) ?? lastOption * -1);
        }

        return lastOption;
    }

    /// <summary>
    /// Only literals and objects that are not delegates count; "or" binds tighter than "&amp;&amp;"
    /// here.
    /// </summary>
    private bool IsNonArg(ParameterModel otherParam) => otherParam is StringLiteralModel or ObjectModel { } && !IsDelegate(otherParam);

    private int? CompareAgainstActivitySequence(ParameterModel otherParam) => IsActivitySequence(otherParam)
        ? null
        : 1;

    private int? CompareAgainstActivityModel(ParameterModel otherParam) => IsActivitySequence(otherParam)
        ? -1
        : otherParam is ActivityModel
            ? null
            : 1;

    private int? CompareAgainstActivityDelegate(ParameterModel otherParam) => otherParam is ActivityModel || IsActivitySequence(otherParam)
        ? -1
        : IsDelegate(otherParam)
            ? null
            : 1;

    /// <summary>
    /// Literals, expressions and lists without expressions sort before an expression list; any
    /// other kind sorts after it.
    /// </summary>
    private int? CompareAgainstExpressionParamList(ParameterModel otherParam) => otherParam is StringLiteralModel or ExpressionModel or ParameterListParamModel { } && !IsExpressionParamList(otherParam)
        ? 1
        : IsExpressionParamList(otherParam)
            ? null
            : -1;

    private int? CompareAgainstNonArgParamList(ParameterModel otherParam) => otherParam is StringLiteralModel or ExpressionModel
        ? 1
        : IsNonArgParamList(otherParam)
            ? null
            : -1;

    private int? CompareAgainstNonArg(ParameterModel otherParam) => IsNonArg(otherParam) ? null : -1;

    private int? CompareAgainstExpressionModel(ParameterModel otherParam) => IsNonArg(otherParam) ? 1 : otherParam is ExpressionModel ? null : -1;

    private bool IsNonArgParamList(ParameterModel param) => param is ParameterListParamModel list 
        && !list.Values.Any(c => c is ExpressionModel);

    private bool IsExpressionParamList(ParameterModel param) => param is ParameterListParamModel list 
        && list.Values.Any(c => c is ExpressionModel);

    /// <summary>
    /// An object counts as a delegate only when it has both the "variables" and "Handler"
    /// properties.
    /// </summary>
    private bool IsDelegate(ParameterModel param) => param is ObjectModel obj 
        && obj.Properties.ContainsKey("variables") 
        && obj.Properties.ContainsKey("Handler");

    /// <summary>
    /// An empty list is not a sequence, and since it has no expressions it ranks as a list without
    /// expressions.
    /// </summary>
    private bool IsActivitySequence(ParameterModel param) => param switch
    {
        ParameterListParamModel list when list.Values.Any(d => d is ActivityModel) => true,
        ActivityModel activity => activity.Params.ContainsKey("Activities"),
        _ => false
    };
}
