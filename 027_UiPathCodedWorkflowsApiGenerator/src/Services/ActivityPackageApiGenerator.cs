/*
 * Builds, from the package context, the Roslyn syntax trees for three C# source files: a public
 * service interface, a public class that implements it, and a public registry class that
 * implements ICodedWorkflowsServiceRegistry. All three go into a namespace named after the
 * context's AssemblyName. Their type names come from its PackageName, so the files refer to each
 * other consistently. For each method metadata entry, the activity API generator adds a group of
 * members to both the interface and the class. The syntax service supplies the class's fields and
 * constructor and the registry's property, method, usings and attributes.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using UiPath.CodedWorkflowsApiGenerator.Interfaces;
using UiPath.CodedWorkflowsApiGenerator.Utils;
using UiPath.CodedWorkflows;

namespace UiPath.CodedWorkflowsApiGenerator.Services;

internal class ActivityPackageApiGenerator : IActivityPackageApiGenerator
{
    private readonly IActivityApiGenerator _activityApiGenerator;
    private readonly ISyntaxService _syntaxService;
    /// <summary>
    /// Supplies the namespace, package name, usings and method metadata that every generated file
    /// is built from.
    /// </summary>
    private readonly IApiServiceGeneratorContext _context;

    public ActivityPackageApiGenerator(IActivityApiGenerator activityApiGenerator, ISyntaxService syntaxService, IApiServiceGeneratorContext context)
    {
        _activityApiGenerator = activityApiGenerator;
        _syntaxService = syntaxService;
        _context = context;
    }
    /// <summary>
    /// Each entry maps a source file name to its compilation unit. The three names must differ,
    /// because the collection initializer calls Add, which throws on a duplicate key.
    /// </summary>
    public Dictionary<string, SyntaxNode> GenerateServicePackage()
    {
        return new Dictionary<string, SyntaxNode>
        {
            { ApiPackageUtils.SourceFileName(BuildClassName()),GenerateImplementationCodeSyntax() },
            { ApiPackageUtils.SourceFileName(BuildInterfaceName()),GenerateInterfaceCodeSyntax() },
            { ApiPackageUtils.SourceFileName(BuildRegistryClassName()),GenerateRegistrySyntax() }
        };

    }

    private SyntaxNode GenerateInterfaceCodeSyntax()
    {
        var compilationUnitSyntax = SyntaxFactory.CompilationUnit();
        var namespaceDeclarationSyntax = SyntaxFactory.NamespaceDeclaration(SyntaxFactory.ParseName(_context.AssemblyName));

        // Syntax nodes are immutable, so each AddMembers returns a new declaration that has to be
        // reassigned, or the added members are lost.
        var interfaceDeclarationSyntax = SyntaxFactory.InterfaceDeclaration(BuildInterfaceName())
            .AddModifiers(SyntaxFactory.Token(SyntaxKind.PublicKeyword));

        // One metadata entry may yield several members, hence the array; the class below walks the
        // context's method list in the same way.
        foreach (var methodMetadata in _context.GetMethodsMetadata())
        {
            interfaceDeclarationSyntax = interfaceDeclarationSyntax.AddMembers(_activityApiGenerator.GenerateInterfaceSyntaxMembers(methodMetadata).ToArray());
        }

        // Usings are sorted by key before they are added, so the emitted order does not depend on
        // the dictionary's enumeration order.
        compilationUnitSyntax = compilationUnitSyntax.AddUsings(_context.Usings
            .OrderBy(o => o.Key).Select(o => o.Value).ToArray()
        );
        compilationUnitSyntax = compilationUnitSyntax.AddMembers(
            namespaceDeclarationSyntax
                .AddMembers(
                    interfaceDeclarationSyntax
                )
        );

        return compilationUnitSyntax;
    }

    private SyntaxNode GenerateImplementationCodeSyntax()
    {
        var compilationUnitSyntax = SyntaxFactory.CompilationUnit();
        var namespaceDeclarationSyntax = SyntaxFactory.NamespaceDeclaration(SyntaxFactory.ParseName(_context.AssemblyName));

        var classDeclarationSyntax = SyntaxFactory.ClassDeclaration(BuildClassName())
            .AddModifiers(SyntaxFactory.Token(SyntaxKind.PublicKeyword));
        // The class names the interface as its base by its simple name, which resolves because
        // both are emitted into the same namespace.
        classDeclarationSyntax = classDeclarationSyntax.WithBaseList(
            SyntaxFactory.BaseList(
                SyntaxFactory.SingletonSeparatedList<BaseTypeSyntax>(
                    SyntaxFactory.SimpleBaseType(SyntaxFactory.IdentifierName(BuildInterfaceName()))
                )
            )
        );

        // Fields are added before the constructor, which receives the class name so that it
        // matches the declaration.
        classDeclarationSyntax = classDeclarationSyntax.AddMembers(_syntaxService.BuildFieldDeclarations());
        classDeclarationSyntax = classDeclarationSyntax.AddMembers(_syntaxService.BuildConstructorDeclaration(BuildClassName()));

        foreach (var methodMetadata in _context.GetMethodsMetadata())
        {
            classDeclarationSyntax = classDeclarationSyntax.AddMembers(_activityApiGenerator.GenerateClassSyntaxMembers(methodMetadata).ToArray());
        }

        compilationUnitSyntax = compilationUnitSyntax.AddUsings(_context.Usings
            .OrderBy(o => o.Key).Select(o => o.Value).ToArray()
        );

        compilationUnitSyntax = compilationUnitSyntax.AddMembers(
            namespaceDeclarationSyntax
                .AddMembers(classDeclarationSyntax)
        );

        return compilationUnitSyntax;
    }

    private SyntaxNode GenerateRegistrySyntax()
    {
        var compilationUnitSyntax = SyntaxFactory.CompilationUnit();
        var namespaceDeclarationSyntax = SyntaxFactory.NamespaceDeclaration(SyntaxFactory.ParseName(_context.AssemblyName));

        var classDeclarationSyntax = SyntaxFactory.ClassDeclaration(BuildRegistryClassName())
            .AddModifiers(SyntaxFactory.Token(SyntaxKind.PublicKeyword));
        // The base type is written as the bare interface name, so it resolves only if the usings
        // from BuildRegistryUsings bring ICodedWorkflowsServiceRegistry into scope.
        classDeclarationSyntax = classDeclarationSyntax.WithBaseList(
            SyntaxFactory.BaseList(
                SyntaxFactory.SingletonSeparatedList<BaseTypeSyntax>(
                    SyntaxFactory.SimpleBaseType(SyntaxFactory.ParseTypeName(nameof(ICodedWorkflowsServiceRegistry)))
                )
            )
        );

        // AutoImportedNamespaces returns the context's using keys as strings, taken unsorted,
        // unlike the using directives of the other two files.
        var autoImportedNamespacesExpressionSyntax =
            _syntaxService.BuildArrayCreationWithStringsExpressionSyntax(_context.Usings.Keys);
        var autoImportedNamespacesPropertySyntax = _syntaxService.BuildPropertyDeclarationSyntax(
            nameof(ICodedWorkflowsServiceRegistry.AutoImportedNamespaces),
            "IEnumerable<string>",
            autoImportedNamespacesExpressionSyntax);
        classDeclarationSyntax = classDeclarationSyntax.AddMembers(
            autoImportedNamespacesPropertySyntax);

        // AutoImportedTypes lists only the service interface, not the implementation class.
        var autoImportedTypesExpressionSyntax =
            _syntaxService.BuildArrayCreationWithTypesExpressionSyntax(
                new List<string>()
                {
                    BuildInterfaceName()
                });
        var autoImportedTypesPropertySyntax = _syntaxService.BuildPropertyDeclarationSyntax(
            nameof(ICodedWorkflowsServiceRegistry.AutoImportedTypes),
            "IEnumerable<Type>",
            autoImportedTypesExpressionSyntax);
        classDeclarationSyntax = classDeclarationSyntax.AddMembers(
            autoImportedTypesPropertySyntax);

        var registerMethodSyntax = _syntaxService.BuildRegisterMethod();
        classDeclarationSyntax = classDeclarationSyntax.AddMembers(
            registerMethodSyntax);

        // The registry takes its usings and compilation-unit attributes from the syntax service
        // rather than from the context's usings.
        compilationUnitSyntax = compilationUnitSyntax.AddUsings(
            _syntaxService.BuildRegistryUsings());
        compilationUnitSyntax = compilationUnitSyntax.AddAttributeLists(_syntaxService.BuildRegistryAttributeList());
        compilationUnitSyntax = compilationUnitSyntax.AddMembers(
            namespaceDeclarationSyntax
                .AddMembers(classDeclarationSyntax)
        );

        return compilationUnitSyntax;
    }

    /// <summary>
    /// All three name builders derive from PackageName through ApiPackageUtils, so file names, the
    /// class's base list and the registry's type list stay in agreement.
    /// </summary>
    private string BuildClassName()
    {
        return ApiPackageUtils.ServiceClassName(_context.PackageName);
    }

    private string BuildInterfaceName()
    {
        return ApiPackageUtils.ServiceInterfaceName(_context.PackageName);
    }

    private string BuildRegistryClassName()
    {
        return ApiPackageUtils.RegistryName(_context.PackageName);
    }
}
