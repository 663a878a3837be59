/*
 * Lists the identifier names used in a C# or Visual Basic expression. It wraps the expression in a
 * class as a field initializer, parses that text with Roslyn and collects every simple-name node
 * inside the initializer. Names that match a parameter of an enclosing lambda are dropped, so
 * names from outside the expression's own lambdas remain, together with member names such as
 * called methods.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.VisualBasic;
using CSharpSyntax = Microsoft.CodeAnalysis.CSharp.Syntax;
using VBSyntax = Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace UiPath.LanguageModel.Workflow.Utils;

public class ExpressionsUtils
{
    /// <summary>
    /// Doubled braces come out of string.Format as single braces, and the expression lands in {0},
    /// where it parses as the value of a field.
    /// </summary>
    private const string CSharpExpressionTemplate =
        """
        public class FakeClass
        {{
            private object _dHGqPwkm85mQdw9VmDO7 = {0}";
        }}";
        """;
    private const string VBExpressionTemplate =
        """
        Public Class FakeClass
            Dim _dHGqPwkm85mQdw9VmDO7 = {0}";
        End Class";
        """;

    public static async Task<IEnumerable<string>> GetIdentifiersInCSharpExpression(string expression)
    {
        var tree = await CSharpSyntaxTree.ParseText(string.Format(CSharpExpressionTemplate, expression)).GetRootAsync();
        // The first equals-value clause is the field initializer holding the expression; if none
        // is found, the result is empty.
        var valueClause = tree.DescendantNodes().OfType<CSharpSyntax.EqualsValueClauseSyntax>().FirstOrDefault();

        // For "items.Where(x => x.Age > limit)" this yields items, Where, Age and limit, because x
        // is a lambda parameter; the results are lazy and keep duplicates.
        var identifiers = valueClause?.DescendantNodes().OfType<CSharpSyntax.IdentifierNameSyntax>().Where(node => !IsCSharpLambdaParameter(node)) ??
                          Enumerable.Empty<CSharpSyntax.IdentifierNameSyntax>();

        return identifiers.Select(n => n.Identifier.Text);
    }

    public static bool IsCSharpLambdaParameter(CSharpSyntax.IdentifierNameSyntax node)
    {
        // Matches by name only and checks every enclosing lambda up to the root; because
        // DescendantNodes includes nested lambdas, a parameter declared in an inner lambda also
        // hides that name elsewhere in the outer one.
        var current = node.Parent;

        while (current is not null)
        {
            if (current is CSharpSyntax.LambdaExpressionSyntax lambda)
            {
                var parameters = lambda.DescendantNodes().OfType<CSharpSyntax.ParameterSyntax>();

                if (parameters.Any(param => param.Identifier.Text == node.Identifier.Text))
                {
                    return true;
                }
            }

            current = current.Parent;
        }

        return false;
    }

    public static async Task<IEnumerable<string>> GetIdentifiersInVBExpression(string expression)
    {
        var tree = await VisualBasicSyntaxTree.ParseText(string.Format(VBExpressionTemplate, expression)).GetRootAsync();
        var valueClause = tree.DescendantNodes().OfType<VBSyntax.EqualsValueSyntax>().FirstOrDefault();

        var identifiers = valueClause?.DescendantNodes().OfType<VBSyntax.IdentifierNameSyntax>()
                                     .Where(node => !IsVBLamdaParameter(node)) ??
                          Array.Empty<VBSyntax.IdentifierNameSyntax>();

        return identifiers.Select(n => n.Identifier.Text);
    }

    private static bool IsVBLamdaParameter(VBSyntax.IdentifierNameSyntax node)
    {
        var current = node.Parent;

        while (current is not null)
        {
            if (current is VBSyntax.LambdaExpressionSyntax lambda)
            {
                var parameters = lambda.DescendantNodes().OfType<VBSyntax.ParameterSyntax>();

                // A Visual Basic parameter's Identifier is a modified identifier, so the name
                // token sits one level further down.
                if (parameters.Any(param => param.Identifier.Identifier.Text == node.Identifier.Text))
                {
                    return true;
                }
            }

            current = current.Parent;
        }

        return false;
    }
}
