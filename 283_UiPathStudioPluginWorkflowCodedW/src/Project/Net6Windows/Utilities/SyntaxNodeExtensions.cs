/*
 * Roslyn syntax edits: adding members, reordering a type's members, merging using directives and
 * building method declarations from local functions or text lines. Roslyn nodes are immutable, so
 * each method returns a node and the caller must keep that returned value.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.IdentityModel.Tokens;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Utilities;

public static class SyntaxNodeExtensions
{
    /// <summary>All the trivia within the node, that of its structured trivia (such as documentation comments) included.</summary>
    public static IEnumerable<SyntaxTrivia> GetNestedTrivia(this SyntaxNode node) => node.DescendantTrivia(descendIntoTrivia: true);

    /// <summary>
    /// With no members it returns false and a null result. Otherwise it returns true even for a
    /// node that is neither a type nor an enum, leaving modifiedNode null, so check the out value
    /// too. For an enum, every member must be an EnumMemberDeclarationSyntax or the Cast throws.
    /// </summary>
    public static bool TryAddMembers(this BaseTypeDeclarationSyntax node, IEnumerable<MemberDeclarationSyntax> members, out SyntaxNode? modifiedNode)
    {
        modifiedNode = null;
        if (members.IsNullOrEmpty())
        {
            return false;
        }
        
        var array = members as MemberDeclarationSyntax[] ?? members.ToArray();
        modifiedNode = node switch
        {
            TypeDeclarationSyntax type => type.AddMembers(array),
            EnumDeclarationSyntax type => type.AddMembers(array.Cast<EnumMemberDeclarationSyntax>().ToArray()),
            _ => null
        };

        return true;
    }

    /// <summary>
    /// Appends after existing members rather than replacing them. An empty list, or any other node
    /// kind including an enum, returns node unchanged.
    /// </summary>
    public static SyntaxNode WithMembers(this SyntaxNode node, IEnumerable<MemberDeclarationSyntax> typeDefinitions)
    {
        if (typeDefinitions.IsNullOrEmpty())
        {
            return node;
        }
        
        var array = typeDefinitions as MemberDeclarationSyntax[] ?? typeDefinitions.ToArray();
        return node switch
        {
            BaseNamespaceDeclarationSyntax @namespace => @namespace.AddMembers(array),
            CompilationUnitSyntax compilation => compilation.AddMembers(array),
            TypeDeclarationSyntax type => type.AddMembers(array),
            _ => node
        };
    }
    
    /// <summary>
    /// Only type declarations are reordered; every other node comes back as passed.
    /// </summary>
    public static SyntaxNode SortMembers(this SyntaxNode node)
    {
        if (node is not TypeDeclarationSyntax type)
        {
            return node;
        }

        var currentMethods = type.Members.ToList();
        // The result holds fields, then properties, then methods, each in source order. Every
        // other member kind, such as constructors, events or nested types, follows in source order.
        var fields = currentMethods.OfType<FieldDeclarationSyntax>().ToList<MemberDeclarationSyntax>();
        var properties = currentMethods.OfType<PropertyDeclarationSyntax>().ToList<MemberDeclarationSyntax>();
        var methods = currentMethods.OfType<MethodDeclarationSyntax>().ToList<MemberDeclarationSyntax>();
        var others = currentMethods.Where(m => m is not (FieldDeclarationSyntax or PropertyDeclarationSyntax or MethodDeclarationSyntax)).ToList();

        // For example, [constructor, M(), field f, property P] becomes [f, P, M(), constructor].
        return type.WithMembers(SyntaxFactory.List(fields.Concat(properties).Concat(methods).Concat(others)));
    }

    /// <summary>
    /// Matching is by directive text, so a using that differs only in inner spacing counts as new.
    /// Repeats inside usings stay, so System.Linq given twice to a unit lacking it is added twice.
    /// </summary>
    public static CompilationUnitSyntax AddUsingsUnique(this CompilationUnitSyntax node, IEnumerable<UsingDirectiveSyntax> usings)
    {
        if (usings.IsNullOrEmpty())
        {
            return node;
        }

        var currentUsings = node.Usings.Select(u => u.ToString()).ToList();
        var usingsToImport = usings.ToList();
        usingsToImport.RemoveAll(import => currentUsings.Contains(import.ToString()));
        
        return node.AddUsings(usingsToImport.ToArray());
    }
    
    /// <summary>
    /// Only the return type, name, parameter list and block body are copied. A local function with
    /// an arrow body yields a method without a body.
    /// </summary>
    public static MethodDeclarationSyntax ToMethodDeclaration(this LocalFunctionStatementSyntax localFunction)
    {
        return SyntaxFactory
            .MethodDeclaration(localFunction.ReturnType, localFunction.Identifier)
            .WithParameterList(localFunction.ParameterList)
            .WithBody(localFunction.Body);
    }
    
    /// <summary>
    /// Each line that is not blank once spaces are removed becomes one expression statement of a
    /// void method. For example, "Foo()\n  \nBar(1)" gives void Name() { Foo(); Bar(1); }.
    /// </summary>
    public static MethodDeclarationSyntax ToMethodDeclaration(this string body, string identifier)
    {
        var bodyBlock = SyntaxFactory.Block(body
            .Split('\n')
            .Where(line => !line.Replace(" ", "").Replace("\n", "").IsNullOrEmpty())
            .Select(line => SyntaxFactory.ExpressionStatement(SyntaxFactory.ParseExpression(line))));

        return SyntaxFactory.MethodDeclaration(SyntaxFactory.PredefinedType(SyntaxFactory.Token(SyntaxKind.VoidKeyword)), SyntaxFactory.Identifier(identifier))
            .WithBody(bodyBlock);
    }
}
