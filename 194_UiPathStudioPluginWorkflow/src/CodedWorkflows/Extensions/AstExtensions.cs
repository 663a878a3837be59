/*
 * Predicates and line lookups over Actipro .NET AST nodes. They tell block bodies apart from nodes
 * that should not take a breakpoint, and map node offsets to snapshot lines.
 */
using System.Linq;
using ActiproSoftware.Text.Languages.DotNet.Ast.Implementation;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Parsing;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Extensions;

internal static class AstExtensions
{
    public static bool IsBlockBody(this IAstNode node)
    {
        return node is MethodBody or BlockStatement or IfStatement or ElseIfSection or ForEachStatement or ForStatement or WhileStatement or ConstructorDeclaration
            or ConstructorBody or SwitchStatement or PropertyBody;
    }

    public static bool IsExcludedFromBreakpoint(this IAstNode node)
    {
        // The && sits outside the type pattern, so FilterExcludePredicate runs for every matched
        // type; it only changes the answer for field declarations.
        return node is NamespaceBody or NamespaceDeclaration or UsingStatement or UsingDirectiveSection or UsingDirective or ClassDeclaration or InterfaceDeclaration
            or InterfaceBody or StructureDeclaration or StructureBody or AttributeSection or FieldDeclaration or EventBody or EventDeclaration or DelegateDeclaration
            && FilterExcludePredicate(node);
    }

    /// <summary>
    /// StartLine and EndLine need both offsets set, so check HasOffset first; the null-forgiving
    /// Value read throws on a node without offsets.
    /// </summary>
    public static int StartLine(this IAstNode node, IDotNetParseData data)
    {
        return data.Snapshot.OffsetToPosition(node.StartOffset!.Value).Line;
    }

    public static int EndLine(this IAstNode node, IDotNetParseData data)
    {
        return data.Snapshot.OffsetToPosition(node.EndOffset!.Value).Line;
    }

    public static bool HasOffset(this IAstNode node)
    {
        return node.StartOffset != null && node.EndOffset != null;
    }

    /// <summary>
    /// A field is excluded only when it has children and its first variable declarator has no
    /// initializer. For example, int x; is excluded, while int x = 5; can take a breakpoint. A
    /// field node with no children is not excluded.
    /// </summary>
    private static bool FilterExcludePredicate(IAstNode node)
    {
        if (node is FieldDeclaration)
        {
            if (!node.HasChildren)
            {
                return false;
            }

            var declarator = node.Children.OfType<VariableDeclarator>().FirstOrDefault();
            return declarator?.Initializer == null;
        }

        return true;
    }
}
