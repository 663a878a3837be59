/*
 * Turns Roslyn C# syntax nodes from a condition into ConditionNode models, each made of left
 * operand text, optional right operand text and an Operator, and maps && and || to
 * LogicalOperator. Callers pick a GetModel extension overload by node type. The binary overload
 * handles comparisons: for == with a call on the left it asks GetKnownInvocation what kind of call
 * it is, and GetConditionNodeForKnownInvocationType then folds a literal true or false on the
 * right into the operator. Private helpers pull the receiver and first-argument text out of calls,
 * and IsArray and IsList test flat node sequences by raw kind. All members are static and share no
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Utilities;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis
{
    public static class CSharpSyntaxHelpers
    {
        /// <summary>
        /// Only LogicalAndExpression (&amp;&amp;) and LogicalOrExpression (||) are accepted; any
        /// other kind throws ArgumentException.
        /// </summary>
        public static LogicalOperator GetLogicalOperator(this SyntaxKind syntax)
        {
            switch (syntax)
            {
                case SyntaxKind.LogicalAndExpression:
                    return LogicalOperator.And;
                case SyntaxKind.LogicalOrExpression:
                    return LogicalOperator.Or;
                default:
                    throw new ArgumentException($"Invalid value {syntax}");
            }
        }

        /// <summary>
        /// A lone literal becomes a condition with no right operand: true gives "true" with IsTrue,
        /// false gives "false" with IsFalse, and any other literal such as 5 or "abc" keeps its
        /// source text with IsTrue.
        /// </summary>
        public static ConditionNode GetModel(this LiteralExpressionSyntax node)
        {
            switch (node.Kind())
            {
                case SyntaxKind.TrueLiteralExpression:
                    return new ConditionNode(bool.TrueString.ToLower(), null, Operator.IsTrue);
                case SyntaxKind.FalseLiteralExpression:
                    return new ConditionNode(bool.FalseString.ToLower(), null, Operator.IsFalse);
                default:
                    return new ConditionNode(node.ToString(), null, Operator.IsTrue);

            }
        }


        public static ConditionNode GetModel(this MemberAccessExpressionSyntax node)
        {
            // When using enum variables. For example when the expression is: enumVariable == EnumStuff.SomethingStuff
            // So we should return the ConditionNode with IsTrue cause the expression is actually true.
            return new ConditionNode(node.ToString(), null, Operator.IsTrue);
        }
        public static ConditionNode GetModel(this IdentifierNameSyntax node)
        {
            // When using "IsStuff"
            return new ConditionNode(node.ToString(), null, Operator.IsTrue);
        }

        /// <summary>
        /// Both sides keep their source text, so IsStuff = true yields ("IsStuff", "true", Equals).
        /// </summary>
        public static ConditionNode GetModel(this AssignmentExpressionSyntax node)
        {
            // When you want to do IsStuff = true.
            return new ConditionNode(node.Left.ToString(), node.Right.ToString(), Operator.Equals);
        }

        public static ConditionNode GetModel(this InvocationExpressionSyntax invok)
        {
            // When using "String.Something(...)" - only when using "String"
            var predefTypes = invok.Expression.ChildNodes().OfType<PredefinedTypeSyntax>().FirstOrDefault();
            // For a member call such as x.StartsWith(y), the child nodes of the expression are the
            // receiver and the method name, and both are IdentifierNameSyntax when the receiver is
            // a simple name, so the last identifier is the method name.
            var allIndentifiers = invok.Expression.ChildNodes().OfType<IdentifierNameSyntax>().ToArray();
            string firstIndentifier = allIndentifiers.LastOrDefault()?.Identifier.ValueText;
            // The last identifier is the called method's name, so both "IsNumeric(x)" and
            // "Something.IsNumeric(x)" are caught, as is "x.StartsWith(y)".
            if (allIndentifiers.LastOrDefault()?.Identifier.ValueText == "IsNumeric")
            {
                firstIndentifier = "IsNumeric";
            }
            switch (firstIndentifier)
            {
                // Matches only when the receiver is the predefined keyword string, which makes
                // predefTypes non-null; otherwise it breaks out and the whole call text becomes an
                // IsTrue condition.
                case "IsNullOrEmpty":
                    // When using "String.IsNullOrEmpty"
                    if (predefTypes?.Keyword.ValueText == "String".ToLower())
                        return new ConditionNode(GetFirstArgument(invok), null, Operator.IsEmpty);
                    break;
                case "StartsWith":
                    // Example: name.StartsWith("A") gives ("name", "\"A\"", StartsWith); the
                    // argument keeps its quotes because ToString returns source text.
                    return new ConditionNode(GetLeftMember(invok), GetFirstArgument(invok), Operator.StartsWith);
                case "EndsWith":
                    return new ConditionNode(GetLeftMember(invok), GetFirstArgument(invok), Operator.EndsWith);
                case "Contains":
                    return new ConditionNode(GetLeftMember(invok), GetFirstArgument(invok), Operator.Contains);
                case "IsNumeric":
                    // The right operand is the text "True" from bool.TrueString, not a lowercase
                    // literal.
                    return new ConditionNode(GetLeftMember(invok), bool.TrueString, Operator.IsNumeric);
            }
            // Else - true
            return new ConditionNode(invok.ToString(), null, Operator.IsTrue);
        }

        public static ConditionNode GetModel(this BinaryExpressionSyntax node)
        {
            Operator expOp;
            SyntaxKind kind = node.Kind();

            string left = node.Left.ToString();
            string right = node.Right.ToString();
            switch (kind)
            {
                case SyntaxKind.GreaterThanExpression:
                    expOp = Operator.GreaterThan;
                    break;
                case SyntaxKind.GreaterThanOrEqualExpression:
                    expOp = Operator.GreaterThanOrEqual;
                    break;
                case SyntaxKind.LessThanOrEqualExpression:
                    expOp = Operator.LessThanOrEqual;
                    break;
                case SyntaxKind.LessThanExpression:
                    expOp = Operator.LessThan;
                    break;
                case SyntaxKind.EqualsExpression:

                    // For == with a call on the left, the call kind decides the operator, e.g.
                    // string.IsNullOrEmpty(s) == false gives ("s", "false", IsNotEmpty).
                    var invok = node.Left as InvocationExpressionSyntax;
                    if (invok != null)
                    {
                        var invokType = GetKnownInvocation(invok);
                        return GetConditionNodeForKnownInvocationType(invokType, invok, node);
                    }
                    // Otherwise a comparison with a bool literal on the right becomes IsTrue or
                    // IsFalse, and any other right side gives Equals with both texts kept.
                    expOp = GetAsBoolOperator(node);
                    break;
                case SyntaxKind.NotEqualsExpression:
                    // NotEquals is used even when the right side is a bool literal.
                    expOp = Operator.NotEquals;
                    break;

                // Logical, arithmetic and any other binary kinds are not handled here and throw
                // ArgumentException.
                default:
                    throw new ArgumentException($"Invalid kind {kind}");
            }
            
            return new ConditionNode(left, right,  expOp);
        }

        public static bool IsArray(IEnumerable<SyntaxNode> tokens)
        {
            // True only when each of the three raw kinds appears exactly once among the nodes; a
            // kind that is missing or repeated gives false.
            return tokens.Count(a => a.RawKind == 8651 /* ArrayCreationExpression */) == 1
                && tokens.Count(a => a.RawKind == 8623) == 1
                && tokens.Count(a => a.RawKind == 8646) == 1;
        }

        public static bool IsList(IEnumerable<SyntaxNode> tokens)
        {
            // this is a poor check to verify that we have a List-type expression.

            if (tokens.Count() < 3)
                return false;

            SyntaxNode firstToken = tokens.First();
            IEnumerable<SyntaxNode> children;
            // Only the first node is inspected, and every raw kind other than 8649 returns false.
            switch (firstToken.RawKind)
            {
                case 8649:
                    children = firstToken.ChildNodes();
                    // init with {...} - possibly C# <7 style with "new List<...>"
                    bool listInitializationWithCurlyBracketsContainsList = children.SingleOrDefault(a => a.RawKind == 8618 /* GenericName */)?.ToString()?.Contains("List") == true
                        || children.SingleOrDefault(a => a.RawKind == 8617 /* QualifiedName */)?.ToString()?.Contains("System.Collections.Generic.List") == true;
                    
                    // With neither a generic name containing List nor a qualified
                    // System.Collections.Generic.List child, the result depends on a child of raw
                    // kind 8645 starting with "{". SingleOrDefault throws
                    // InvalidOperationException if two children share a kind.
                    if(!listInitializationWithCurlyBracketsContainsList)
                        return children.SingleOrDefault(a => a.RawKind == 8645)?.ToString()?.StartsWith("{") == true;
                        
                    return true;
            }

            return false;
        }

        private static ConditionNode GetConditionNodeForKnownInvocationType(KnownInvocationType invocationType, InvocationExpressionSyntax invok, BinaryExpressionSyntax node)
        {
            Operator expOp;
            string left = node.Left.ToString();
            string right = node.Right.ToString();
            switch (invocationType)
            {
                case KnownInvocationType.StringNullOrEmpty:
                    expOp = GetAsStringOperator(node);
                    // Only IsEmpty and IsNotEmpty replace the left text with the checked argument;
                    // with Equals the full call text stays on the left, as in
                    // string.IsNullOrEmpty(s) == x.
                    if (expOp != Operator.Equals)
                        left = GetFirstArgument(invok);
                    break;
                case KnownInvocationType.Numeric:
                    expOp = GetIsNumericOperator(node);
                    // Example: x.IsNumeric() == false gives ("x", "false", IsNotNumeric).
                    left = GetLeftMember(invok);
                    break;
                default:
                    expOp = GetAsBoolOperator(node);
                    break;
            }

            return new ConditionNode(left, right, expOp);
        }

        private static string GetFirstArgument(InvocationExpressionSyntax invok)
        {
            // Needs at least one argument; indexing an empty argument list throws
            // ArgumentOutOfRangeException.
            return invok.ArgumentList.Arguments[0].ToString();
        }

        private static string GetLeftMember(InvocationExpressionSyntax invok)
        {
            // Checks for an invocation, then a member access, then a literal, then an identifier.
            // Identifiers come last because the method name is also an identifier child, and
            // FirstOrDefault picks the receiver written before it, so a.b.Contains(y) gives "a.b".
            // Throws ArgumentException when no match is found.
            var children = invok.Expression.ChildNodes().ToArray();

            var innerInvocation = children.OfType<InvocationExpressionSyntax>().FirstOrDefault();
            if (innerInvocation != null)
                return innerInvocation.ToString();

            var memberAccess = children.OfType<MemberAccessExpressionSyntax>().FirstOrDefault();
            if (memberAccess != null)
                return memberAccess.ToString();

            var literal = children.OfType<LiteralExpressionSyntax>().FirstOrDefault();
            if (literal != null)
                return literal.ToString();

            var identifier = children.OfType<IdentifierNameSyntax>().FirstOrDefault();
            if (identifier != null)
                return identifier.ToString();

            throw new ArgumentException("Cannot parse");
        }

        private static Operator GetIsNumericOperator(BinaryExpressionSyntax node)
        {
            // Any right side other than the literal false, including true or a variable, gives
            // IsNumeric.
            return node.Right.Kind() == SyntaxKind.FalseLiteralExpression
                ? Operator.IsNotNumeric
                : Operator.IsNumeric;
        }

        private static Operator GetAsStringOperator(BinaryExpressionSyntax node)
        {
            switch (node.Right.Kind())
            {
                case SyntaxKind.TrueLiteralExpression:
                    return Operator.IsEmpty;
                case SyntaxKind.FalseLiteralExpression:
                    return Operator.IsNotEmpty;
                default:
                    return Operator.Equals;
            }
        }

        private static Operator GetAsBoolOperator(BinaryExpressionSyntax node)
        {
            // A literal false on the left inverts the result: flag == false gives IsFalse, and
            // false == false gives IsTrue. A true literal on the left is not checked, so true ==
            // flag gives Equals.
            bool leftIsFalse = node.Left.Kind() == SyntaxKind.FalseLiteralExpression;
            switch (node.Right.Kind())
            {
                case SyntaxKind.TrueLiteralExpression:
                    return leftIsFalse ? Operator.IsFalse : Operator.IsTrue;
                case SyntaxKind.FalseLiteralExpression:
                    return leftIsFalse ? Operator.IsTrue : Operator.IsFalse;
                default:
                    return Operator.Equals;
            }
        }

        private static KnownInvocationType GetKnownInvocation(InvocationExpressionSyntax invok)
        {
            var predefTypes = invok.Expression.ChildNodes().OfType<PredefinedTypeSyntax>().FirstOrDefault();
            var allIndentifiers = invok.Expression.ChildNodes().OfType<IdentifierNameSyntax>().ToArray();

            if (allIndentifiers.FirstOrDefault()?.Identifier.ValueText == "IsNullOrEmpty"
                && predefTypes?.Keyword.ValueText == "String".ToLower())
                return KnownInvocationType.StringNullOrEmpty;

            if (allIndentifiers.LastOrDefault()?.Identifier.ValueText == "IsNumeric")
                return KnownInvocationType.Numeric;

            return KnownInvocationType.UnknownInvok;
        }

        /// <summary>
        /// Result of GetKnownInvocation; UnknownInvok sends the comparison through
        /// GetAsBoolOperator.
        /// </summary>
        private enum KnownInvocationType
        {
            StringNullOrEmpty = 0,
            Numeric = 1,
            UnknownInvok = 2,
        }
    }
}
