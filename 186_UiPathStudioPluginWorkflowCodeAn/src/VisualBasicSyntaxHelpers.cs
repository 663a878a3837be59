/*
 * Turns Visual Basic Roslyn syntax nodes into ConditionNode models, each made of a left text, an
 * optional right text and an Operator, and maps Or/And kinds to a LogicalOperator. Literals,
 * identifiers and member accesses become a truth test on their own source text. Invocations are
 * classed by the called name into string or numeric checks. Binary comparisons map to comparison
 * operators, and an equality with a call on the left goes through GetKnownInvocation and
 * GetConditionNodeForKnownInvocationType. IsArray and IsList separately test a flat node sequence
 * for array or List creation shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis
{
    public static class VisualBasicSyntaxHelpers
    {
        /// <summary>
        /// Only OrExpression and AndExpression map; any other kind throws ArgumentException.
        /// </summary>
        public static LogicalOperator GetLogicalOperator(this SyntaxKind syntax)
        {
            switch (syntax)
            {
                case SyntaxKind.OrExpression:
                    return LogicalOperator.Or;
                case SyntaxKind.AndExpression:
                    return LogicalOperator.And;
                default: throw new ArgumentException($"Invalid value {syntax}");
            }
        }

        /// <summary>
        /// True and False literals give the lowercase texts "true" and "false" with IsTrue or
        /// IsFalse. Any other literal, such as 5, keeps its source text as an IsTrue check.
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

        /// <summary>
        /// Member accesses and bare identifiers are treated as boolean values tested for true,
        /// using their exact source text.
        /// </summary>
        public static ConditionNode GetModel(this MemberAccessExpressionSyntax node)
        {
            return new ConditionNode(node.ToString(), null, Operator.IsTrue);
        }

        public static ConditionNode GetModel(this IdentifierNameSyntax node)
        {
            return new ConditionNode(node.ToString(), null, Operator.IsTrue);
        }

        /// <summary>
        /// Counts run over the whole sequence, so the result is true only when exactly one node of
        /// each of the three kinds is present; a sequence holding two ArrayCreationExpression nodes
        /// gives false.
        /// </summary>
        public static bool IsArray(IEnumerable<SyntaxNode> tokens)
        {
            return tokens.Count(a => a.RawKind == (int)SyntaxKind.ArrayCreationExpression) == 1
                && tokens.Count(a => a.RawKind == (int)SyntaxKind.ArrayRankSpecifier) == 1
                && tokens.Count(a => a.RawKind == (int)SyntaxKind.CollectionInitializer) == 1;
        }

        /// <summary>
        /// Needs at least three nodes, yet only the first is inspected. It must be an
        /// ObjectCreationExpression whose direct children include a generic name containing "List",
        /// a qualified name containing the full List type name, or an initializer starting with
        /// "From"; any one of these is enough.
        /// </summary>
        public static bool IsList(IEnumerable<SyntaxNode> tokens)
        {
            if (tokens.Count() < 3)
            {
                return false;
            }
            var first = tokens.First();
            var children = first.ChildNodes();

            if (first.RawKind == (int)SyntaxKind.ObjectCreationExpression)
            {
                // Each test reads the child's source text; a missing child gives null and counts
                // as false. More than one direct child of the same kind makes SingleOrDefault
                // throw.
                var type = children.SingleOrDefault(a => a.RawKind == (int)SyntaxKind.GenericName)?.ToString()?.Contains("List") == true;
                var type2 = children.SingleOrDefault(a => a.RawKind == (int)SyntaxKind.QualifiedName)?.ToString()?.Contains("System.Collections.Generic.List") == true;
                var type3 = children.SingleOrDefault(a => a.RawKind == (int)SyntaxKind.ObjectCollectionInitializer)?.ToString()?.StartsWith("From") == true;

                return type || type2 || type3;
            }

            return false;
        }

        /// <summary>
        /// The call is classed by the last identifier, the called method's name, so x.Contains(y) is
        /// classed as Contains and x.IsNumeric as IsNumeric, not by the receiver's name.
        /// </summary>
        public static ConditionNode GetModel(this InvocationExpressionSyntax invok)
        {
            // Only direct children of the called expression are read: for a.b.Contains(y) these
            // are the member access a.b and the identifier Contains. A bare call such as
            // IsNumeric(x) has no identifier child nodes, so method is null and the call falls
            // through to the textual case.
            var type = invok.Expression.ChildNodes().OfType<PredefinedTypeSyntax>().FirstOrDefault();
            var ids = invok.Expression.ChildNodes().OfType<IdentifierNameSyntax>().ToArray();
            var idstart = ids.FirstOrDefault();
            var idend = ids.LastOrDefault();

            var method = idend?.Identifier.ValueText;
            if (idend?.Identifier.ValueText == "IsNumeric")
            {
                method = "IsNumeric";
            }

            switch (method)
            {
                // Taken only when the receiver is a predefined type keyword whose text equals
                // lowercase "string"; otherwise IsNullOrEmpty falls to the textual case.
                case "IsNullOrEmpty" when type?.Keyword.ValueText == "String".ToLower():
                    return new ConditionNode(GetFirstArgument(invok), null, Operator.IsEmpty);
                case "StartsWith":
                    return new ConditionNode(GetLeftMember(invok), GetFirstArgument(invok), Operator.StartsWith);
                case "EndsWith":
                    return new ConditionNode(GetLeftMember(invok), GetFirstArgument(invok), Operator.EndsWith);
                case "Contains":
                    return new ConditionNode(GetLeftMember(invok), GetFirstArgument(invok), Operator.Contains);
                case "IsNumeric":
                    // The right side is the text "True".
                    return new ConditionNode(GetLeftMember(invok), true.ToString(), Operator.IsNumeric);
            }

            // any other case => textual rendering
            return new ConditionNode(invok.ToString(), null, Operator.IsTrue);
        }

        /// <summary>
        /// Always throws, so a unary expression such as Not x cannot be modeled.
        /// </summary>
        public static ConditionNode GetModel(this UnaryExpressionSyntax node)
        {
            throw new ArgumentException("Cannot parse unary");
        }

        /// <summary>
        /// Both sides are kept as source text, so x &gt; 5 gives left "x", right "5" and
        /// GreaterThan. Kinds not listed throw ArgumentException.
        /// </summary>
        public static ConditionNode GetModel(this BinaryExpressionSyntax node)
        {
            var operatorKind = node.Kind();
            var left = node.Left.ToString();
            var right = node.Right.ToString();

            Operator kindToOperator;
            switch (operatorKind)
            {
                case SyntaxKind.GreaterThanExpression:
                    kindToOperator = Operator.GreaterThan;
                    break;
                case SyntaxKind.GreaterThanOrEqualExpression:
                    kindToOperator = Operator.GreaterThanOrEqual;
                    break;
                case SyntaxKind.LessThanOrEqualExpression:
                    kindToOperator = Operator.LessThanOrEqual;
                    break;
                case SyntaxKind.LessThanExpression:
                    kindToOperator = Operator.LessThan;
                    break;
                // Tested before the plain equality case so that a call on the left can be classed
                // by its method.
                case SyntaxKind.EqualsExpression when node.Left is InvocationExpressionSyntax invok:
                    return GetConditionNodeForKnownInvocationType(GetKnownInvocation(invok), invok, node);
                case SyntaxKind.EqualsExpression:
                    // Against a boolean literal this gives IsTrue or IsFalse, so x = False becomes
                    // left "x", right "False", IsFalse; any other right side gives Equals.
                    kindToOperator = GetAsBoolOperator(node);
                    break;
                case SyntaxKind.NotEqualsExpression:
                    kindToOperator = Operator.NotEquals;
                    break;
                default:
                    throw new ArgumentException($"Invalid kind {operatorKind}");
            }
            return new ConditionNode(left, right, kindToOperator);
        }

        enum KnownInvocationType
        {
            StringNullOrEmpty,
            Numeric,
            UnknownInvok
        }

        /// <summary>
        /// String.IsNullOrEmpty(s) = True gives left "s" with IsEmpty, and = False gives
        /// IsNotEmpty; compared with anything else the operator is Equals and left stays the whole
        /// call text. For IsNumeric, left becomes the receiver; unknown calls use the boolean
        /// mapping with the full call as left.
        /// </summary>
        private static ConditionNode GetConditionNodeForKnownInvocationType(KnownInvocationType invocationType, InvocationExpressionSyntax invok, BinaryExpressionSyntax node)
        {
            Operator kindToOperator;
            var left = node.Left.ToString();
            var right = node.Right.ToString();
            switch(invocationType)
            {
                case KnownInvocationType.StringNullOrEmpty:
                    kindToOperator = GetAsStringOperator(node);
                    if (kindToOperator!= Operator.Equals)
                    {
                        left = GetFirstArgument(invok);
                    }
                    break;
                case KnownInvocationType.Numeric:
                    kindToOperator = GetIsNumericOperator(node);
                    left = GetLeftMember(invok);
                    break;
                default:
                    kindToOperator = GetAsBoolOperator(node);
                    break;
            }
            return new ConditionNode(left, right, kindToOperator);
        }

        /// <summary>
        /// Indexes the first argument directly, so a call with no arguments throws.
        /// </summary>
        private static string GetFirstArgument(InvocationExpressionSyntax invok)
        {
            return invok.ArgumentList.Arguments[0].ToString();
        }

        /// <summary>
        /// Picks the receiver among the called expression's direct children in a fixed priority: an
        /// invocation, then a member access, then a literal, then an identifier. For
        /// a.b.EndsWith(c) this yields "a.b"; for x.Contains(y) the first identifier "x". Anything
        /// else throws.
        /// </summary>
        private static string GetLeftMember(InvocationExpressionSyntax invok)
        {
            var leftExpressions = invok.Expression.ChildNodes().ToArray();
            var leftInvok = leftExpressions.OfType<InvocationExpressionSyntax>().FirstOrDefault();
            if (leftInvok != null)
            {
                return leftInvok.ToString();
            }
            var leftMember = leftExpressions.OfType<MemberAccessExpressionSyntax>().FirstOrDefault();
            if (leftMember != null)
            {
                return leftMember.ToString();
            }
            var leftLiteral = leftExpressions.OfType<LiteralExpressionSyntax>().FirstOrDefault();
            if (leftLiteral != null)
            {
                return leftLiteral.ToString();
            }
            var leftIdentifier = leftExpressions.OfType<IdentifierNameSyntax>().FirstOrDefault(); // single var... no dot
            if (leftIdentifier != null)
            {
                return leftIdentifier.ToString();
            }
            throw new ArgumentException("Cannot parse");
        }

        /// <summary>
        /// Comparing with False gives IsNotNumeric; True or any other right side gives IsNumeric.
        /// </summary>
        private static Operator GetIsNumericOperator(BinaryExpressionSyntax node)
        {
            var rightType = node.Right.Kind();
            switch (rightType)
            {
                case SyntaxKind.TrueLiteralExpression:
                    return Operator.IsNumeric;
                case SyntaxKind.FalseLiteralExpression:
                    return Operator.IsNotNumeric;
            }
            return Operator.IsNumeric;
        }

        /// <summary>
        /// Only a True or False literal on the right turns the check into IsEmpty or IsNotEmpty;
        /// otherwise it stays a plain Equals.
        /// </summary>
        private static Operator GetAsStringOperator(BinaryExpressionSyntax node)
        {
            var rightType = node.Right.Kind();
            switch (rightType)
            {
                case SyntaxKind.TrueLiteralExpression:
                    return Operator.IsEmpty;
                case SyntaxKind.FalseLiteralExpression:
                    return Operator.IsNotEmpty;
            }
            return Operator.Equals;
        }

        /// <summary>
        /// Only the right-hand literal picks the operator, and a False literal on the left flips
        /// it: x = True gives IsTrue, False = True gives IsFalse, False = False gives IsTrue. True
        /// = x has no literal on the right and gives Equals.
        /// </summary>
        private static Operator GetAsBoolOperator(BinaryExpressionSyntax node)
        {
            var leftType = node.Left.Kind();
            var rightType = node.Right.Kind();

            var reversed = leftType == SyntaxKind.FalseLiteralExpression;
            switch (rightType)
            {
                case SyntaxKind.TrueLiteralExpression:
                    return !reversed ? Operator.IsTrue : Operator.IsFalse;
                case SyntaxKind.FalseLiteralExpression:
                    return !reversed ? Operator.IsFalse : Operator.IsTrue;
            }
            return Operator.Equals;
        }

        /// <summary>
        /// IsNullOrEmpty is matched on the first identifier and needs the lowercase "string" type
        /// keyword, while IsNumeric is matched on the last identifier.
        /// </summary>
        private static KnownInvocationType GetKnownInvocation(InvocationExpressionSyntax invok)
        {
            var type = invok.Expression.ChildNodes().OfType<PredefinedTypeSyntax>().FirstOrDefault();
            var ids = invok.Expression.ChildNodes().OfType<IdentifierNameSyntax>().ToArray();
            var idstart = ids.FirstOrDefault();
            var idend = ids.LastOrDefault();

            if (idstart?.Identifier.ValueText == "IsNullOrEmpty")
            {
                if (type?.Keyword.ValueText == "String".ToLower())
                {
                    return KnownInvocationType.StringNullOrEmpty;
                }
            }
            if (idend?.Identifier.ValueText == "IsNumeric")
            {
                return KnownInvocationType.Numeric;
            }

            return KnownInvocationType.UnknownInvok;
        }
    }
}
