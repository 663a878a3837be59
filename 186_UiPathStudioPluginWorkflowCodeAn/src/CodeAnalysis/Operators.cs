/*
 * Marks Operator members that take only a left operand and reads that mark through reflection on
 * the enum field named by the value.
 */
using System;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.CodeAnalysis;

internal class LeftOnlyOperatorAttribute : Attribute
{
}

public static class OperatorExtensions
{
    public static bool IsLeftOnly(this Operator op)
    {
        var memberInfo = op.GetType().GetMember(op.ToString()).FirstOrDefault();
        // An undefined value such as (Operator)99 has no matching member and yields false.
        if (memberInfo is null)
        {
            return false;
        }

        return memberInfo.GetCustomAttributes(typeof(LeftOnlyOperatorAttribute), false).Any();
    }
}
