/*
 * Builds Roslyn syntax nodes for a generated C# class that runs workflows through a runtime, plus
 * the registry code that registers that class with a service locator. The generated pieces refer
 * to each other by fixed identifiers. The field and constructor create `_workflowRuntime`.
 * `BuildPropertiesDeclarationSyntax` declares `properties`, which `BuildExecutionNodes` consumes.
 * `BuildExecutionNodes` declares `executionResult`, which the out-argument assignments and the
 * return statement read. A caller must therefore emit these fragments in that order inside one
 * method body. Type names, assembly references and the package name all come from the shared
 * injected context.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis;
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;
using UiPath.CodedWorkflowsApiGenerator.Interfaces;
using UiPath.CodedWorkflowsApiGenerator.Utils;
using UiPath.Activities.Contracts;
using UiPath.CodedWorkflows;

namespace UiPath.CodedWorkflowsApiGenerator.Services
{
    /// <summary>
    /// Stateless apart from the injected context, so one instance can build fragments for several
    /// generated methods in any sequence, as long as the emitted statements keep the ordering the
    /// identifiers require.
    /// </summary>
    public class SyntaxService : ISyntaxService
    {
        /// <summary>
        /// Resolves metadata types to C# type names, collects assembly references for the generated
        /// code, and supplies the package and assembly names used in the registry output.
        /// </summary>
        private readonly IApiServiceGeneratorContext _context;

        public SyntaxService(IApiServiceGeneratorContext context)
        {
            this._context = context;
        }

        /// <summary>
        /// Turns one parameter's metadata into a declaration such as `out string result`, when the
        /// context maps the type to `string` and the direction is Out. It returns null when the
        /// type cannot be resolved, so callers must check the result before adding it to a
        /// parameter list.
        /// </summary>
        public ParameterSyntax BuildParameterSyntax(ParameterMetadata parameter)
        {
            // Unlike the other builders, this uses the Try form, so an unknown type skips the
            // parameter instead of reaching `GetTypeSyntaxName`.
            if (!_context.TryGetTypeSyntax(parameter.Type, out var parameterType))
            {
                return null;
            }
            
            // `Name` is the C# identifier, while `OriginalName` (used elsewhere) is the key the
            // workflow itself uses, so the two may differ.
            var parameterSyntax = SyntaxFactory.Parameter(SyntaxFactory.Identifier(parameter.Name)).WithType(SyntaxFactory.ParseTypeName(parameterType));
            if (parameter.Direction == ArgumentDirection.Out)
            {
                parameterSyntax = parameterSyntax.AddModifiers(SyntaxFactory.Token(SyntaxKind.OutKeyword));
            }            
            // InOut becomes `ref`, so the generated body can both read the incoming value into
            // `properties` and assign the result back.
            if (parameter.Direction == ArgumentDirection.InOut)
            {
                parameterSyntax = parameterSyntax.AddModifiers(SyntaxFactory.Token(SyntaxKind.RefKeyword));
            }
            if (parameter.HasDefault)
            {
                // The `default` literal is used because it is valid for any target type, so no
                // per-type default value needs to be computed.
                parameterSyntax = parameterSyntax.WithDefault(SyntaxFactory.EqualsValueClause(SyntaxFactory.LiteralExpression(SyntaxKind.DefaultLiteralExpression)));
            }

            return parameterSyntax;
        }

        /// <summary>
        /// A null return parameter means the workflow has no return value, so the generated method
        /// is declared `void`.
        /// </summary>
        public TypeSyntax BuildReturnTypeSyntax(ParameterMetadata parameter)
        {
            if (parameter == null)
            {
                return SyntaxFactory.PredefinedType(SyntaxFactory.Token(SyntaxKind.VoidKeyword));
            }

            // This uses `GetTypeSyntaxName` directly, with no Try check, so the context decides
            // what happens for an unresolvable type.
            return SyntaxFactory.ParseTypeName(_context.GetTypeSyntaxName(parameter.Type));
        }

        /// <summary>
        /// Emits `return (T)executionResult["OriginalName"];`. It must only be used when a return
        /// parameter exists, because `BuildExecutionNodes` then declares `executionResult`. The
        /// cast is needed because the indexer yields values the generated code treats as untyped.
        /// </summary>
        public ReturnStatementSyntax BuildReturnStatementSyntax(ParameterMetadata returnParameter)
        {
            return SyntaxFactory.ReturnStatement(
                SyntaxFactory.CastExpression(
                    SyntaxFactory.ParseTypeName(_context.GetTypeSyntaxName(returnParameter.Type)),
                    SyntaxFactory.ElementAccessExpression(SyntaxFactory.IdentifierName("executionResult"))
                        .WithArgumentList(
                            SyntaxFactory.BracketedArgumentList(
                                SyntaxFactory.SingletonSeparatedList(
                                    SyntaxFactory.Argument(
                                        SyntaxFactory.LiteralExpression(
                                            SyntaxKind.StringLiteralExpression,
                                            SyntaxFactory.Literal(returnParameter.OriginalName))))))));
        }

        /// <summary>
        /// Produces one `Name = (T)executionResult["OriginalName"];` statement per Out or InOut
        /// parameter, in list order. An empty list, or a list with only In parameters, gives an
        /// empty array. These statements are valid only after the `executionResult` declaration
        /// from `BuildExecutionNodes`.
        /// </summary>
        public StatementSyntax[] BuildAssignmentsForOutArguments(List<ParameterMetadata> parametersMetadata)
        {
            var result = new List<StatementSyntax>();
            // The filter is "not In", so InOut parameters are written back as well as Out ones. It
            // mirrors the condition `BuildExecutionNodes` uses to decide whether to capture the
            // result.
            var outputs = parametersMetadata.Where(p => p.Direction != ArgumentDirection.In);

            foreach (var output in outputs)
            {
                var outputType = SyntaxFactory.ParseTypeName(_context.GetTypeSyntaxName(output.Type));
                var assignmentBlock = SyntaxFactory.ExpressionStatement(
                    SyntaxFactory.AssignmentExpression(
                        SyntaxKind.SimpleAssignmentExpression,
                        SyntaxFactory.IdentifierName(output.Name),
                        SyntaxFactory.CastExpression(
                            outputType,
                            SyntaxFactory.ElementAccessExpression(SyntaxFactory.IdentifierName("executionResult"))
                                .WithArgumentList(
                                    SyntaxFactory.BracketedArgumentList(
                                        SyntaxFactory.SingletonSeparatedList(
                                            SyntaxFactory.Argument(
                                                SyntaxFactory.LiteralExpression(
                                                    SyntaxKind.StringLiteralExpression,
                                                    SyntaxFactory.Literal(output.OriginalName)))))))));

                result.Add(assignmentBlock);
            }

            // Statements are returned in the same order as the parameters appear in the metadata
            // list.
            return result.ToArray();
        }

        /// <summary>
        /// Declares `private IWorkflowRuntime _workflowRuntime;` and registers the assemblies the
        /// generated code needs through the context. The second argument `true` is passed only for
        /// the extensions type; what it changes is decided by the context.
        /// </summary>
        public MemberDeclarationSyntax[] BuildFieldDeclarations()
        {
            // The type is written by its simple name, so the generated file compiles only if a
            // matching using and reference are present, which the calls below help arrange.
            var field = SyntaxFactory.FieldDeclaration(SyntaxFactory.VariableDeclaration(SyntaxFactory.ParseTypeName(nameof(IWorkflowRuntime)))
                .WithVariables(SyntaxFactory.SingletonSeparatedList(SyntaxFactory.VariableDeclarator(SyntaxFactory.Identifier("_workflowRuntime")))))
                .WithModifiers(
                    SyntaxFactory.TokenList(
                        SyntaxFactory.Token(SyntaxKind.PrivateKeyword)));
            
            _context.AddReference(typeof(ActivityContext));
            _context.AddReference(typeof(IWorkflowRuntime));
            _context.AddReference(typeof(WorflowExecutorExtensions), true);

            return new MemberDeclarationSyntax[] { field };
        }

        /// <summary>
        /// Emits `public ClassName(ActivityContext activityContext) { _workflowRuntime =
        /// activityContext.GetExtension&lt;IWorkflowRuntime&gt;(); }`. `className` must equal the
        /// enclosing generated class name, or the result is not a valid constructor. This
        /// initialises the field declared by `BuildFieldDeclarations`.
        /// </summary>
        public ConstructorDeclarationSyntax BuildConstructorDeclaration(string className)
        {
            var result = SyntaxFactory.ConstructorDeclaration(
                SyntaxFactory.Identifier(className))
                .WithModifiers(
                    SyntaxFactory.TokenList(
                        SyntaxFactory.Token(SyntaxKind.PublicKeyword)))
                .WithParameterList(
                    SyntaxFactory.ParameterList(
                        SyntaxFactory.SingletonSeparatedList<ParameterSyntax>(
                            SyntaxFactory.Parameter(
                                SyntaxFactory.Identifier("activityContext"))
                            .WithType(
                                SyntaxFactory.ParseTypeName(nameof(ActivityContext))))))
                .WithBody(
                    SyntaxFactory.Block(
                        SyntaxFactory.ExpressionStatement(
                            SyntaxFactory.AssignmentExpression(
                                SyntaxKind.SimpleAssignmentExpression,
                                SyntaxFactory.IdentifierName("_workflowRuntime"),
                                SyntaxFactory.InvocationExpression(
                                    SyntaxFactory.MemberAccessExpression(
                                        SyntaxKind.SimpleMemberAccessExpression,
                                        SyntaxFactory.IdentifierName("activityContext"),
                                        SyntaxFactory.GenericName(
                                            SyntaxFactory.Identifier("GetExtension"))
                                        .WithTypeArgumentList(SyntaxFactory.TypeArgumentList(SyntaxFactory.SingletonSeparatedList(SyntaxFactory.ParseTypeName(nameof(IWorkflowRuntime)))))))))));
                
            return result;
        }
        
        /// <summary>
        /// Returns four statements that run the workflow. First, `var parameters = new
        /// WorkflowParameters("&lt;xaml&gt;", properties);`. Then `parameters.AssemblyName =
        /// this.GetType().Assembly.FullName;`. Then `var executor =
        /// _workflowRuntime.CreateWorkflowExecutor(parameters);`. Last, either `var executionResult
        /// = executor.Execute();` or a bare `executor.Execute();`. `properties` must already be
        /// declared by `BuildPropertiesDeclarationSyntax`.
        /// </summary>
        public StatementSyntax[] BuildExecutionNodes(string methodName, List<ParameterMetadata> parameters, ParameterMetadata returnParameter)
        {
            // The `var` identifier is built with the contextual `VarKeyword` kind so it prints as
            // `var`. The workflow file name is derived from `methodName` by
            // `ApiPackageUtils.XamlFileName`.
            var parametersDeclarationSyntax = SyntaxFactory.LocalDeclarationStatement(
                SyntaxFactory.VariableDeclaration(
                    SyntaxFactory.IdentifierName(
                        SyntaxFactory.Identifier(
                            SyntaxFactory.TriviaList(),
                            SyntaxKind.VarKeyword,
                            "var",
                            "var",
                            SyntaxFactory.TriviaList())))
                .WithVariables(
                    SyntaxFactory.SingletonSeparatedList(
                        SyntaxFactory.VariableDeclarator(
                            SyntaxFactory.Identifier("parameters"))
                        .WithInitializer(
                            SyntaxFactory.EqualsValueClause(
                                SyntaxFactory.ObjectCreationExpression(
                                    SyntaxFactory.IdentifierName(
                                        "WorkflowParameters"))
                                .WithArgumentList(
                                    SyntaxFactory.ArgumentList(
                                        SyntaxFactory.SeparatedList<ArgumentSyntax>(
                                            new SyntaxNodeOrToken[]
                                            {
                                                SyntaxFactory.Argument(SyntaxFactory.LiteralExpression(SyntaxKind.StringLiteralExpression, SyntaxFactory.Literal(ApiPackageUtils.XamlFileName(methodName)))),
                                                SyntaxFactory.Token(SyntaxKind.CommaToken),
                                                SyntaxFactory.Argument(SyntaxFactory.IdentifierName("properties"))
                                            }
                                        ))))))));
            
            // `this.GetType()` is evaluated when the generated code runs, so the assembly name is
            // that of the runtime type of the generated instance.
            var assemblyNameAssignmentStatement = SyntaxFactory.ExpressionStatement(
                SyntaxFactory.AssignmentExpression(
                    SyntaxKind.SimpleAssignmentExpression,
                    SyntaxFactory.MemberAccessExpression(
                        SyntaxKind.SimpleMemberAccessExpression,
                        SyntaxFactory.IdentifierName("parameters"),
                        SyntaxFactory.IdentifierName("AssemblyName")),
                    SyntaxFactory.MemberAccessExpression(
                        SyntaxKind.SimpleMemberAccessExpression,
                        SyntaxFactory.MemberAccessExpression(
                            SyntaxKind.SimpleMemberAccessExpression,
                            SyntaxFactory.InvocationExpression(
                                SyntaxFactory.MemberAccessExpression(
                                    SyntaxKind.SimpleMemberAccessExpression,
                                    SyntaxFactory.ThisExpression(),
                                    SyntaxFactory.IdentifierName("GetType"))),
                            SyntaxFactory.IdentifierName("Assembly")),
                        SyntaxFactory.IdentifierName(nameof(System.Reflection.Assembly.FullName)))));

            // Calls the runtime held in `_workflowRuntime`, so this statement depends on the
            // generated constructor having run first.
            var executorVariableSyntax = SyntaxFactory.LocalDeclarationStatement(
                SyntaxFactory.VariableDeclaration(
                    SyntaxFactory.IdentifierName(
                        SyntaxFactory.Identifier(
                            SyntaxFactory.TriviaList(),
                            SyntaxKind.VarKeyword,
                            "var",
                            "var",
                            SyntaxFactory.TriviaList())))
                .WithVariables(
                    SyntaxFactory.SingletonSeparatedList(
                        SyntaxFactory.VariableDeclarator(
                            SyntaxFactory.Identifier("executor"))
                        .WithInitializer(
                            SyntaxFactory.EqualsValueClause(
                                SyntaxFactory.InvocationExpression(
                                    SyntaxFactory.MemberAccessExpression(
                                        SyntaxKind.SimpleMemberAccessExpression,
                                        SyntaxFactory.IdentifierName("_workflowRuntime"),
                                        SyntaxFactory.IdentifierName("CreateWorkflowExecutor")))
                                .WithArgumentList(
                                    SyntaxFactory.ArgumentList(
                                        SyntaxFactory.SingletonSeparatedList<ArgumentSyntax>(SyntaxFactory.Argument(SyntaxFactory.IdentifierName("parameters"))))))))));
            
            StatementSyntax result;

            // The result is captured only when something will read it. For example, a method with
            // one In parameter and no return value gets a bare `executor.Execute();`. Adding a
            // single Out parameter turns it into `var executionResult = executor.Execute();`,
            // which the out-argument assignments then index.
            if (returnParameter != null || parameters.Any(p => p.Direction != ArgumentDirection.In))
            {
                result = SyntaxFactory.LocalDeclarationStatement(
                    SyntaxFactory.VariableDeclaration(
                        SyntaxFactory.IdentifierName(
                            SyntaxFactory.Identifier(
                                SyntaxFactory.TriviaList(),
                                SyntaxKind.VarKeyword,
                                "var",
                                "var",
                                SyntaxFactory.TriviaList())))
                    .WithVariables(
                        SyntaxFactory.SingletonSeparatedList(
                            SyntaxFactory.VariableDeclarator(
                                SyntaxFactory.Identifier("executionResult"))
                            .WithInitializer(
                                SyntaxFactory.EqualsValueClause(
                                    SyntaxFactory.InvocationExpression(
                                        SyntaxFactory.MemberAccessExpression(
                                            SyntaxKind.SimpleMemberAccessExpression,
                                            SyntaxFactory.IdentifierName("executor"),
                                            SyntaxFactory.IdentifierName("Execute"))))))));
            }
            else
            {
                result = SyntaxFactory.ExpressionStatement(
                    SyntaxFactory.InvocationExpression(
                        SyntaxFactory.MemberAccessExpression(
                            SyntaxKind.SimpleMemberAccessExpression,
                            SyntaxFactory.IdentifierName("executor"),
                            SyntaxFactory.IdentifierName("Execute"))));     
            }

            // The order is fixed: `parameters` must exist before `AssemblyName` is set and before
            // the executor is created, and the executor must exist before `Execute` is called.
            return new []{parametersDeclarationSyntax, assemblyNameAssignmentStatement, executorVariableSyntax, result};
        }

        /// <summary>
        /// Emits `var properties = new Dictionary&lt;string, object&gt; { { "OriginalName", Name },
        /// ... };` for every In and InOut parameter. For example, an In parameter named `count`
        /// with original name `Count` gives `{ "Count", count }`. With no such parameters, the
        /// dictionary is created with an empty initializer.
        /// </summary>
        public LocalDeclarationStatementSyntax BuildPropertiesDeclarationSyntax(List<ParameterMetadata> parameters)
        {
            List<InitializerExpressionSyntax> initializerExpressions = new();
            
            // Out parameters are skipped because C# forbids reading an out parameter before it has
            // been assigned, and at this point nothing has assigned them.
            foreach (var parameter in parameters.Where(p => p.Direction != ArgumentDirection.Out))
            {
                var initializerExpression = SyntaxFactory.InitializerExpression(
                    SyntaxKind.ComplexElementInitializerExpression,
                    SyntaxFactory.SeparatedList<ExpressionSyntax>(
                        new SyntaxNodeOrToken[]
                        {
                            SyntaxFactory.LiteralExpression(SyntaxKind.StringLiteralExpression,
                                SyntaxFactory.Literal(parameter.OriginalName)),
                            SyntaxFactory.Token(SyntaxKind.CommaToken),
                            SyntaxFactory.IdentifierName(parameter.Name)
                        }));
            
                initializerExpressions.Add(initializerExpression);
            }
            
            // The generic type is parsed from a string by its simple name, so the generated file
            // needs `System.Collections.Generic` in scope.
            var dictionaryExpression = SyntaxFactory.ObjectCreationExpression(
                    SyntaxFactory.ParseTypeName("Dictionary<string, object>"))
                .WithInitializer(
                    SyntaxFactory.InitializerExpression(
                        SyntaxKind.CollectionInitializerExpression,
                        SyntaxFactory.SeparatedList<ExpressionSyntax>(initializerExpressions)));

            var result =  SyntaxFactory.LocalDeclarationStatement(
                SyntaxFactory.VariableDeclaration(
                    SyntaxFactory.IdentifierName(
                        SyntaxFactory.Identifier(
                            SyntaxFactory.TriviaList(),
                            SyntaxKind.VarKeyword,
                            "var",
                            "var",
                            SyntaxFactory.TriviaList())))
                .WithVariables(
                    SyntaxFactory.SingletonSeparatedList(
                        SyntaxFactory.VariableDeclarator(
                            SyntaxFactory.Identifier("properties"))
                        .WithInitializer(SyntaxFactory.EqualsValueClause(dictionaryExpression)))));

            return result;
        }

        /// <summary>
        /// Emits an expression-bodied property such as `public string[] Names =&gt; new[]{...};`.
        /// The whitespace is normalised with four-space indentation and CRLF line endings. The
        /// expression usually comes from one of the array builders below.
        /// </summary>
        public PropertyDeclarationSyntax BuildPropertyDeclarationSyntax(string propertyName, string propertyType,
            ExpressionSyntax initializerExpression)
        {
            var result = SyntaxFactory.PropertyDeclaration(
                SyntaxFactory.ParseTypeName(propertyType),
                SyntaxFactory.Identifier(propertyName))
                .WithModifiers(
                    SyntaxFactory.TokenList(
                        SyntaxFactory.Token(SyntaxKind.PublicKeyword)))
                .WithExpressionBody(
                    SyntaxFactory.ArrowExpressionClause(initializerExpression))
                .WithSemicolonToken(
                    SyntaxFactory.Token(SyntaxKind.SemicolonToken))
                .NormalizeWhitespace("    ", "\r\n", elasticTrivia: false);

            return result;
        }

        /// <summary>
        /// Builds an implicitly typed array of string literals. Every element, including the last,
        /// is followed by a comma, which C# array initializers accept. For example, `["a", "b"]`
        /// becomes `new[]{"a","b",}`.
        /// </summary>
        public ExpressionSyntax BuildArrayCreationWithStringsExpressionSyntax(
            IEnumerable<string> initializerArrayElements)
        {
            var elements = new List<SyntaxNodeOrToken>();
            foreach (var item in initializerArrayElements)
            {
                // `SyntaxFactory.Literal` escapes the text, so quotes or backslashes in an item
                // still produce a valid string literal.
                var stringLiteral = SyntaxFactory.LiteralExpression(SyntaxKind.StringLiteralExpression,
                    SyntaxFactory.Literal(item));
                elements.Add(stringLiteral);
                elements.Add(SyntaxFactory.Token(SyntaxKind.CommaToken));
            }

            return SyntaxFactory.ImplicitArrayCreationExpression(
                SyntaxFactory.InitializerExpression(
                    SyntaxKind.ArrayInitializerExpression,
                    SyntaxFactory.SeparatedList<ExpressionSyntax>(elements)));
        }

        /// <summary>
        /// Builds an implicitly typed `Type[]` of `typeof` expressions from type name strings. For
        /// example, `["int", "string"]` becomes `new[]{typeof(int),typeof(string),}`. Each item is
        /// parsed as a type name, so the generated file must be able to resolve it.
        /// </summary>
        public ExpressionSyntax BuildArrayCreationWithTypesExpressionSyntax(
            IEnumerable<string> initializerArrayElements)
        {
            var elements = new List<SyntaxNodeOrToken>();
            foreach (var item in initializerArrayElements)
            {
                var typeOf = SyntaxFactory.TypeOfExpression(SyntaxFactory.ParseTypeName(item));
                elements.Add(typeOf);
                elements.Add(SyntaxFactory.Token(SyntaxKind.CommaToken));
            }

            return SyntaxFactory.ImplicitArrayCreationExpression(
                SyntaxFactory.InitializerExpression(
                    SyntaxKind.ArrayInitializerExpression,
                    SyntaxFactory.SeparatedList<ExpressionSyntax>(elements)));
        }

        /// <summary>
        /// Emits `public void Register(ICodedWorkflowsServiceLocator serviceLocator) {
        /// serviceLocator.RegisterType&lt;IService, Service&gt;(); }`. The interface and class
        /// names are derived from the context's package name, so they must match the names used
        /// when the service class itself was generated.
        /// </summary>
        public MethodDeclarationSyntax BuildRegisterMethod()
        {
            var result = SyntaxFactory.MethodDeclaration(SyntaxFactory.PredefinedType(SyntaxFactory.Token(SyntaxKind.VoidKeyword)),
                    SyntaxFactory.Identifier("Register"))
                .WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PublicKeyword)))
                .WithParameterList(
                    SyntaxFactory.ParameterList(
                        SyntaxFactory.SingletonSeparatedList(SyntaxFactory.Parameter(SyntaxFactory.Identifier("serviceLocator"))
                            .WithType(SyntaxFactory.ParseTypeName("ICodedWorkflowsServiceLocator")))))
                .WithBody(
                    SyntaxFactory.Block(
                        SyntaxFactory.SingletonList<StatementSyntax>(
                            SyntaxFactory.ExpressionStatement(
                                SyntaxFactory.InvocationExpression(
                                        SyntaxFactory.MemberAccessExpression(
                                            SyntaxKind.SimpleMemberAccessExpression,
                                            SyntaxFactory.IdentifierName("serviceLocator"),
                                            SyntaxFactory.GenericName(
                                                    SyntaxFactory.Identifier("RegisterType"))
                                                .WithTypeArgumentList(
                                                    SyntaxFactory.TypeArgumentList(
                                                        SyntaxFactory.SeparatedList<TypeSyntax>(
                                                            new SyntaxNodeOrToken[]
                                                            {
                                                                SyntaxFactory.IdentifierName(
                                                                    ApiPackageUtils.ServiceInterfaceName(_context.PackageName)),
                                                                SyntaxFactory.Token(SyntaxKind.CommaToken),
                                                                SyntaxFactory.IdentifierName(
                                                                    ApiPackageUtils.ServiceClassName(_context.PackageName))
                                                            })))))))))
                .NormalizeWhitespace("    ", "\r\n", elasticTrivia: false);

            return result;
        }

        /// <summary>
        /// Emits `[assembly: CodedWorkflowsServiceRegistryAttribute(typeof(Registry))]`, with the
        /// registry type name derived from the package name. Because `nameof` yields the full class
        /// name, the `Attribute` suffix is kept in the output.
        /// </summary>
        public AttributeListSyntax BuildRegistryAttributeList()
        {
            return SyntaxFactory.AttributeList(SyntaxFactory.SingletonSeparatedList(
                                SyntaxFactory.Attribute(SyntaxFactory.IdentifierName(nameof(CodedWorkflowsServiceRegistryAttribute)))
                                    .WithArgumentList(
                                        SyntaxFactory.AttributeArgumentList(SyntaxFactory.SingletonSeparatedList(
                                            SyntaxFactory.AttributeArgument(SyntaxFactory.TypeOfExpression(
                                                SyntaxFactory.IdentifierName(
                                                    ApiPackageUtils.RegistryName(_context.PackageName)))))))))
                .WithTarget(SyntaxFactory.AttributeTargetSpecifier(SyntaxFactory.Token(SyntaxKind.AssemblyKeyword)));
        }

        /// <summary>
        /// Collects the usings for the registry file, keyed by namespace. The collection
        /// initializer calls `Dictionary.Add`, so an assembly name equal to one of the fixed
        /// namespaces, such as `System`, throws `ArgumentException`, and a null assembly name
        /// throws `ArgumentNullException`.
        /// </summary>
        public UsingDirectiveSyntax[] BuildRegistryUsings()
        {
            var usings = new Dictionary<string, UsingDirectiveSyntax>
            {
                {
                    typeof(IEnumerable<>).Namespace,
                    SyntaxFactory.UsingDirective(
                        SyntaxFactory.ParseName(typeof(IEnumerable<>).Namespace))
                },
                {
                    typeof(CodedWorkflowsServiceRegistryAttribute).Namespace, 
                    SyntaxFactory.UsingDirective(
                        SyntaxFactory.ParseName(typeof(CodedWorkflowsServiceRegistryAttribute).Namespace))
                },
                {
                    nameof(System),
                    SyntaxFactory.UsingDirective(
                        SyntaxFactory.ParseName(nameof(System)))
                },
                {
                    _context.AssemblyName,
                    SyntaxFactory.UsingDirective(
                        SyntaxFactory.ParseName(_context.AssemblyName))
                }
            };

            // Sorting by namespace string with the default comparer gives a stable order in the
            // output. For example, `System` sorts before `System.Collections.Generic`.
            var result = usings.OrderBy(o => o.Key)
                .Select(o => o.Value);

            return result.ToArray();
        }
    }
}
