/*
 * Generates C# descriptor classes from the project's object repository metadata and merges them
 * into a coded workflow file. GenerateAndMergeAsync runs the work on the thread pool, one run at a
 * time under a semaphore. A run goes ahead only after InitializeWith has set the project name and
 * file path, and only when the object browser service is present and supported. MergeInternal
 * builds a fresh compilation unit from the metadata tree (app, version, screen, element). It swaps
 * the two generated namespaces into the parsed workflow file, or appends them when they are
 * absent, and writes the normalized text back. The SyntaxFactory helpers below produce static
 * lookup classes in {project}.ObjectRepository and per-screen and per-element classes in
 * {project}._Implementation.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Utils;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Workflow.Shared.Utilities;
using System.Threading;
using static Microsoft.CodeAnalysis.CSharp.SyntaxFactory;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.ObjectRepository
{
    /// <summary>
    /// Every generation reads the project name and workflow path set by InitializeWith, so
    /// InitializeWith must run before GenerateAndMergeAsync.
    /// </summary>
    public class ObjectRepositoryCodeGenerator : IObjectRepositoryCodeGenerator
    {
        private readonly IFileSystem _fileSystem;
        private readonly IObjectBrowserWorkflowService _objectBrowserService;
        private readonly IProjectWrapper _projectWrapper;
        /// <summary>
        /// Null until InitializeWith runs, and ShouldGenerate refuses null or empty. The value also
        /// prefixes both generated namespace names.
        /// </summary>
        private string _projectName;
        /// <summary>
        /// The file that a merge reads, and the file it writes back.
        /// </summary>
        private string _codedWorkflowPath; 
        /// <summary>
        /// Element and Screen are matched against ObjectModel.Type and also serve as generated
        /// property names in the definition classes. App is only matched as a type.
        /// </summary>
        private const string Element = "Element";
        private const string Screen = "Screen";
        private const string App = "App";
        /// <summary>
        /// Name of the outer static class that holds one nested static class per app.
        /// </summary>
        private const string Descriptors = "Descriptors";
        /// <summary>
        /// An initial count of 1 makes this an async-awaitable lock. Concurrent
        /// GenerateAndMergeAsync calls queue behind it rather than being dropped.
        /// </summary>
        private readonly SemaphoreSlim _isGenerating = new(1);

        /// <summary>
        /// The object browser service is optional. When it is null, ShouldGenerate refuses every
        /// run.
        /// </summary>
        public ObjectRepositoryCodeGenerator(
            IFileSystem fileSystem,
            IProjectWrapper projectWrapper,
            IObjectBrowserWorkflowService objectBrowserService = null)
        {
            _objectBrowserService = objectBrowserService;
            _fileSystem = fileSystem;
            _projectWrapper = projectWrapper;
        }

        /// <summary>
        /// Fetches all objects under the local source and turns the flat list into a unit holding
        /// the ObjectRepository namespace, then the _Implementation namespace, with four-space
        /// indent and CRLF line ends. It dereferences _objectBrowserService, so callers must first
        /// pass ShouldGenerate.
        /// </summary>
        private async Task<CompilationUnitSyntax> BuildDescriptorsCompilationSyntax()
        {
            var localSource = _objectBrowserService.GetLocalSource();
            var objects = await _objectBrowserService.GetObjectsMetadataRecursiveAsync(localSource, null, CancellationToken.None, true);
            var compilationUnit = CompilationUnit();
            // GenerateObjectsClass uses FindAll, so the metadata is materialized once into a List.
            var (objectsNamespace, implementationNamespace) = GenerateObjectsClass(objects.ToList(), Descriptors);
            var targetCompilationUnit = compilationUnit.AddMembers(objectsNamespace, implementationNamespace);
            var xnormalizedTargetCompilationUnit = targetCompilationUnit.NormalizeWhitespace(indentation: "    ", eol: "\r\n");
            return xnormalizedTargetCompilationUnit;
        }

        /// <summary>
        /// Returns at once and does the work on the thread pool. The callback receives the written
        /// file text on a pool thread. It is not invoked when the version check or ShouldGenerate
        /// fails, or when an exception occurs, because exceptions are traced and swallowed.
        /// </summary>
        public void GenerateAndMergeAsync(Action<string> callback)
        {
            Task.Run(async () =>
            {
                try
                {
                    // The checks run after the wait, so each queued call re-evaluates them against
                    // the state current at its turn.
                    await _isGenerating.WaitAsync();

                    // The package version check is awaited first, and ShouldGenerate runs only
                    // when that check passes.
                    if (!await CodedWorkflowSharedUtils.AreCodedWorkflowsDependenciesMinimumVersionInstalledAsync(CodedWorkflowConstants.MinimumRequirementPackageCodedWorkflowsORGeneration, _projectWrapper)
                        || !ShouldGenerate())
                    {
                        return;
                    }

                    // The same path is passed as the destination that MergeInternal writes.
                    var output = await MergeInternal(_codedWorkflowPath);
                    callback.Invoke(output);
                }
                catch (Exception ex)
                {
                    ex.Trace();
                }
                finally
                {
                    // Released in finally so that a failed run never blocks later ones.
                    _isGenerating.Release();
                }
            });
        }

        /// <summary>
        /// Guards each later use of the object browser service and of the project name, which names
        /// the generated namespaces.
        /// </summary>
        private bool ShouldGenerate()
        {
            if (_objectBrowserService is null || !_objectBrowserService.IsSupported() || _projectName.IsNullOrEmpty())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The path last given to InitializeWith; null before the first call.
        /// </summary>
        public string CodedWorkflowPath => _codedWorkflowPath;

        /// <summary>
        /// Only stores the two values. It neither validates them nor starts generation.
        /// </summary>
        public void InitializeWith(string projectName, string codedWorkflowPath)
        {
            _projectName = projectName;
            _codedWorkflowPath = codedWorkflowPath;
        }

        /// <summary>
        /// Regenerates the descriptor code and rewrites the workflow file so it holds the fresh
        /// ObjectRepository and _Implementation namespaces while keeping its other members. The
        /// source text is read from _codedWorkflowPath and the merged result is written to
        /// filePath. The returned string is the text that was written.
        /// </summary>
        private async Task<string> MergeInternal(string filePath)
        {
            var targetCompilation = await BuildDescriptorsCompilationSyntax();
            // A synchronous read through the IFileSystem abstraction. A missing file throws here,
            // and GenerateAndMergeAsync traces the exception.
            var workflowTree = CSharpSyntaxTree.ParseText(_fileSystem.File.ReadAllText(_codedWorkflowPath));
            var workflowsRoot = await workflowTree.GetRootAsync() as CompilationUnitSyntax;

            // Matches only top-level block namespaces named exactly {project}.ObjectRepository and
            // {project}._Implementation. A namespace with another name, or nested elsewhere,
            // counts as absent.
            var (objectsNamespaceFromWorkflow, implementationNamespaceFromWorkflow)
                = GetNamespacesFromCompilation(workflowsRoot);

            var (objectsNamespaceFromTarget, implementationNamespaceFromTarget)
                = GetNamespacesFromCompilation(targetCompilation);

            CompilationUnitSyntax compilationUnitWithReplacedNamespaces;


            // The presence of the ObjectRepository namespace alone chooses between replacing and
            // appending. The implementation namespace found with it is replaced in the same pass.
            if (objectsNamespaceFromWorkflow != null)
            {
                var nodesToReplace = new Dictionary<SyntaxNode, SyntaxNode>()
                {
                    { objectsNamespaceFromWorkflow, objectsNamespaceFromTarget },
                    { implementationNamespaceFromWorkflow, implementationNamespaceFromTarget },
                };

                // ReplaceNodes rewrites both old namespaces in one tree walk. The callback ignores
                // the rewritten node and returns the generated one, so everything inside the old
                // namespaces is discarded.
                compilationUnitWithReplacedNamespaces = workflowsRoot.ReplaceNodes(nodesToReplace.Keys,
                    (node, rewrittenNode) => nodesToReplace[node]);
            }
            else
            {
                // When the file has no generated code yet, both namespaces are appended after the
                // existing members, ObjectRepository before _Implementation.
                compilationUnitWithReplacedNamespaces = workflowsRoot.AddMembers(objectsNamespaceFromTarget);
                compilationUnitWithReplacedNamespaces =
                    compilationUnitWithReplacedNamespaces.AddMembers(implementationNamespaceFromTarget);
            }

            // The generated code refers to descriptor interfaces such as IScreenDescriptor. This
            // directive is added once, only when its text is not already among the top-level
            // usings.
            compilationUnitWithReplacedNamespaces = AddUsingDirectiveIfNotExists(compilationUnitWithReplacedNamespaces,
                                            "UiPath.CodedWorkflows.DescriptorIntegration");

            // Normalization applies to the whole unit, so the user's own code in the file is
            // reformatted as well, not only the generated part.
            var result = compilationUnitWithReplacedNamespaces.NormalizeWhitespace(indentation: "    ", eol: "\r\n")
                .ToFullString();

            // Overwrites the whole target file.
            _fileSystem.File.WriteAllText(filePath, result);
            return result;
        }


        (NamespaceDeclarationSyntax, NamespaceDeclarationSyntax) GenerateObjectsClass(List<ObjectModel> objectModels, string className)
        {
            // Walks the flat metadata as a tree linked by ParentRef to Reference: each App, its
            // first child (taken as the version), every child of that version as a screen, and the
            // Element-typed descendants of each screen. Returns the ObjectRepository namespace,
            // holding static class className with one static class per app. Also returns the
            // implementation namespace, holding the screen and element classes.
            var finalObjectsClass = CreateStaticClass(className);


            var compilationUnit = CompilationUnit();
            // Also receives the two shared definition classes added just below.
            var implementationNamespace = NamespaceDeclaration(
                ParseName(ImplementationNamespace));
            objectModels.FindAll(model => model.Type == Screen);
            // Only models whose Type is exactly App start a branch. Objects that no app reaches
            // are never emitted.
            var apps = objectModels.FindAll(model => model.Type == App);
            implementationNamespace = implementationNamespace.AddMembers(
                GenerateScreenDescriptorDefinition(),
                GenerateElementDescriptorDefinition()
            );
            foreach (var app in apps)
            {
                // This name serves as the static class name in ObjectRepository and, with an
                // underscore prefix, as the nested implementation namespace.
                var validApplicationClassName = AsValidIdentifier(app.Name);
                var finalApplicationClass = CreateStaticClass(validApplicationClassName);

                // Only the first model, in list order, whose ParentRef is the app is used. An app
                // with no child is skipped and gets no class at all.
                var versionOfApp = objectModels.FirstOrDefault(x => x.ParentRef == app.Reference);
                if (versionOfApp is null)
                {
                    continue;
                }
                // Every child of the version becomes a screen class, whatever its Type.
                var screens = objectModels.Where(x => x.ParentRef == versionOfApp.Reference) ?? Enumerable.Empty<ObjectModel>();
                foreach (var screen in screens)
                {
                    var validScreenClassName = AsValidIdentifier(screen.Name);
                    // Screen class names carry the __ prefix: a screen named Main becomes class
                    // __Main, implementing IScreenDescriptor.
                    var finalScreenClass = CreateClass(AsIdentifier(validScreenClassName), "IScreenDescriptor");


                    // Must come before element generation. It adds the parameterless constructor,
                    // which UpdateFirstConstructor then extends with one assignment per top-level
                    // element.
                    finalScreenClass = AddScreenMethods(finalScreenClass, screen);

                    // Takes only the direct Element children of the screen. Deeper elements are
                    // reached by the recursion inside GenerateObjectsClassForElements.
                    var screenElements = objectModels.FindAll(model =>
                        model.Type == Element && model.ParentRef == screen.Reference);

                    // Example with app Calc, screen Main and element Ok: the path is _Calc._Main,
                    // so Ok's class becomes __Ok in namespace _Calc._Main under _Implementation.
                    // __Main gets property Ok and the constructor line Ok = new
                    // _Implementation._Calc._Main.__Ok(this, null). The return value is ignored
                    // because the ref parameter already holds the updated class.
                    GenerateObjectsClassForElements(
                        objectModels,
                        ref finalScreenClass,
                        screenElements,
                        $"_{validApplicationClassName}._{validScreenClassName}",
                        ref implementationNamespace,
                        true);


                    // Adds to the app class a public static property named after the screen,
                    // initialized with a new instance. In the example it is Main, of type
                    // _Implementation._Calc.__Main. The type path is relative and starts at
                    // _Implementation.
                    finalApplicationClass = finalApplicationClass.AddMembers(CreateStaticPropertyWithInitializer(
                        $"_Implementation._{validApplicationClassName}.{AsIdentifier(validScreenClassName)}",
                        validScreenClassName,
                        $"new _Implementation._{validApplicationClassName}.{AsIdentifier(validScreenClassName)}()"));

                    // Each screen class gets its own declaration of namespace _Calc inside
                    // _Implementation. Several screens of one app produce repeated declarations of
                    // the same namespace, which C# merges.
                    implementationNamespace = implementationNamespace
                                              .AddMembers(WrapWithNamespace($"_{validApplicationClassName}",
                                              finalScreenClass));
                }

                // The app class joins the outer class only after all its screens are added. Syntax
                // nodes are immutable, and each AddMembers returns a new node.
                finalObjectsClass = finalObjectsClass.AddMembers(finalApplicationClass);
            }


            // The ObjectRepository namespace wraps only the outer class. The implementation
            // namespace is returned as accumulated.
            return (
               WrapWithNamespace($"{_projectName}.ObjectRepository", finalObjectsClass),
                implementationNamespace
            );
        }



        /// <summary>
        /// Gives a screen class a GetDefinition method returning _screenDescriptor, the
        /// _screenDescriptor member, and a public parameterless constructor that fills that member
        /// with the screen's reference and display name. Members appear in the generated class in
        /// the order they are added.
        /// </summary>
        private static ClassDeclarationSyntax AddScreenMethods(
            ClassDeclarationSyntax screenClass, ObjectModel screen)
        {
            var validScreenClassName = AsValidIdentifier(screen.Name);

            screenClass = screenClass.AddMembers(GetDescriptorDefinition());
            screenClass = screenClass.AddMembers(GenerateReadOnlyField("_screenDescriptor", $"ScreenDescriptorDefinition"));
            screenClass = screenClass.AddMembers(GenerateScreenConstructor(AsIdentifier(validScreenClassName), screen.Reference, screen.Name));
            return screenClass;
        }

        /// <summary>
        /// Adds one property per element to objectsClass and one class per element to
        /// namespaceDeclarationSyntax, recursing into each element's Element-typed children. Both
        /// ref parameters receive the updated nodes, and the return value is the same updated
        /// objectsClass. An empty elements list returns objectsClass unchanged.
        /// </summary>
        ClassDeclarationSyntax GenerateObjectsClassForElements(
            List<ObjectModel> objectModels,
            ref ClassDeclarationSyntax objectsClass,
            List<ObjectModel> elements,
            string parentFullyQualifiedName,
            ref NamespaceDeclarationSyntax namespaceDeclarationSyntax,
            bool isScreen = false)
        {
            foreach (var element in elements)
            {
                // The children of this element, passed to the recursive call. An element without
                // children ends the recursion.
                var elementClassPropertiesDefinitions = objectModels.FindAll((ObjectModel model) =>
                    model.Type == Element && model.ParentRef == element.Reference);
                var validElementClassName = AsValidIdentifier(element.Name);
                var finalElementClass = CreateClass(AsIdentifier(validElementClassName), "IElementDescriptor");

                // The element constructor is added before recursion so that the recursive
                // UpdateFirstConstructor calls find it and append the creation of child elements.
                finalElementClass = AddElementsMethods(finalElementClass, element);


                // Recursion runs first, so the namespaces of an element's descendants are added
                // before the element's own namespace. The returned value is the element's
                // completed class declaration, which is wrapped in a namespace further down.
                var tempNamespace = GenerateObjectsClassForElements(objectModels, ref finalElementClass,
                    elementClassPropertiesDefinitions, $"{parentFullyQualifiedName}._{validElementClassName}", ref namespaceDeclarationSyntax);


                // The property takes the bare identifier as its name and the __ class as its type.
                // For Ok under _Calc._Main it reads public _Implementation._Calc._Main.__Ok Ok {
                // get; private set; }.
                objectsClass = objectsClass.AddMembers(CreatePublicProperty(
                    $"_Implementation.{parentFullyQualifiedName}.{AsIdentifier(validElementClassName)}",
                    validElementClassName));

                // Adds a line to the parent's constructor that creates this element. Under a
                // screen the arguments are this and null: the screen is the screen descriptor and
                // there is no parent element. Under an element they are the constructor's
                // screenDescriptor parameter and this, which passes the screen down and the
                // element as parent. ParseTypeName yields an identifier that also works as an
                // expression.
                objectsClass = UpdateFirstConstructor(objectsClass,
                                                      $"_Implementation.{parentFullyQualifiedName}.{AsIdentifier(validElementClassName)}",
                                                      validElementClassName,
                                                      isScreen
                                                       ? ThisExpression()
                                                      : ParseTypeName("screenDescriptor"),
                                                      isScreen
                                                      ? LiteralExpression(SyntaxKind.NullLiteralExpression)
                                                      : ThisExpression());


                // The element class goes into a namespace named by the parent path inside
                // _Implementation, so it matches the type path used in the property. In the
                // example that is _Calc._Main for Ok, or _Calc._Main._Ok for a child Btn.
                namespaceDeclarationSyntax = namespaceDeclarationSyntax.AddMembers(
                 WrapWithNamespace($"{parentFullyQualifiedName ?? ""}",
                    tempNamespace));
            }

            return objectsClass;
        }


        /// <summary>
        /// Gives an element class three private readonly members (the screen, the parent element
        /// and its own definition), a GetDefinition method returning the definition, and the
        /// two-parameter constructor that fills them.
        /// </summary>
        static ClassDeclarationSyntax AddElementsMethods(ClassDeclarationSyntax elementClass, ObjectModel element)
        {
            var validElementClassName = AsValidIdentifier(element.Name);


            elementClass = elementClass.AddMembers(GenerateReadOnlyField("_screenDescriptor", "IScreenDescriptor"));
            elementClass = elementClass.AddMembers(GenerateReadOnlyField("_parentElementDescriptor", "IElementDescriptor"));
            elementClass = elementClass.AddMembers(GenerateReadOnlyField("_elementDescriptor", "IElementDescriptorDefinition"));

            elementClass = elementClass.AddMembers(GetElementDefinition());

            elementClass = elementClass.AddMembers(GenerateElementConstructor(AsIdentifier(validElementClassName), element.Reference, element.Name));
            return elementClass;
        }

        /// <summary>
        /// Appends Prop = new Type(left, right); as the last statement of the class's first
        /// constructor. A class with no constructor is returned unchanged, and the assignment is
        /// skipped.
        /// </summary>
        static ClassDeclarationSyntax UpdateFirstConstructor(ClassDeclarationSyntax classDeclaration,
                                               string propertyFullTypeName,
                                               string propertyName,
                                               ExpressionSyntax left,
                                               ExpressionSyntax right)
        {
            var constructor = classDeclaration.Members.OfType<ConstructorDeclarationSyntax>().FirstOrDefault();

            if (constructor != null)
            {
                var assignmentStatement = AssignmentExpression(
                                    SyntaxKind.SimpleAssignmentExpression,
                                    IdentifierName(propertyName),
                                    ObjectCreationExpression(ParseTypeName(propertyFullTypeName))
                                        .WithArgumentList(
                                            ArgumentList(
                                                SeparatedList<ArgumentSyntax>(
                                                    new SyntaxNodeOrToken[]
                                                    {
                                                        Argument(left),
                                                        Token(SyntaxKind.CommaToken),
                                                        Argument(right)
                                                    })))
                                       );



                // The constructors generated here are built with block bodies, so Body is not
                // null.
                var updatedConstructor = constructor.WithBody(constructor.Body.AddStatements(ExpressionStatement(assignmentStatement)));

                // ReplaceNode can find the constructor because it was taken from this same
                // classDeclaration instance.
                var updateResult = classDeclaration.ReplaceNode(constructor, updatedConstructor);

                return updateResult;
            }

            return classDeclaration;
        }

        /// <summary>
        /// A public static class with no members, used for the outer class and for each app class.
        /// </summary>
        static ClassDeclarationSyntax CreateStaticClass(string className)
        {
            return ClassDeclaration(className)
                .AddModifiers(
                    Token(SyntaxKind.PublicKeyword),
                    Token(SyntaxKind.StaticKeyword));
        }

        /// <summary>
        /// A public, non-static class with a single base type, given as a type-name string such as
        /// IScreenDescriptor.
        /// </summary>
        static ClassDeclarationSyntax CreateClass(string className, string baseClass)
        {
            return ClassDeclaration(className)
                .AddModifiers(Token(SyntaxKind.PublicKeyword))
                .AddBaseListTypes(SimpleBaseType(ParseTypeName(baseClass)));
        }


        /// <summary>
        /// Name sanitizing is left to GenerateClassUtils, which is passed an empty lambda for its
        /// string callback.
        /// </summary>
        static string AsValidIdentifier(string identifier)
        {
            return GenerateClassUtils.GenerateValidIdentifier(identifier, s => { });
        }


        /// <summary>
        /// Builds T name { get; private set; } with no modifiers; callers add them.
        /// </summary>
        private static PropertyDeclarationSyntax CreateProperty(string typeName, string identifier)
        {
            var type = ParseTypeName(typeName);
            var id = Identifier(identifier);

            return PropertyDeclaration(type, id)
               .AddAccessorListAccessors(
               AccessorDeclaration(SyntaxKind.GetAccessorDeclaration)
               .WithSemicolonToken(Token(SyntaxKind.SemicolonToken)),
                AccessorDeclaration(SyntaxKind.SetAccessorDeclaration)
               .WithModifiers(TokenList(Token(SyntaxKind.PrivateKeyword)))
               .WithSemicolonToken(Token(SyntaxKind.SemicolonToken)));
        }

        /// <summary>
        /// Produces public static T name { get; private set; } = initializer;. The initializer text
        /// goes through ParseExpression, so it must be a valid C# expression.
        /// </summary>
        static PropertyDeclarationSyntax CreateStaticPropertyWithInitializer(string typeName, string identifier, string initializer)
        {
            return CreateProperty(typeName, identifier)
                .WithInitializer(
                EqualsValueClause(ParseExpression(initializer)))
               .WithSemicolonToken(Token(SyntaxKind.SemicolonToken))
                .AddModifiers(
                Token(SyntaxKind.PublicKeyword),
                Token(SyntaxKind.StaticKeyword)
                );
        }

        /// <summary>
        /// An instance property with the same get and private set accessors. The screen or element
        /// constructor assigns it.
        /// </summary>
        static PropertyDeclarationSyntax CreatePublicProperty(string typeName, string identifier)
        {
            return CreateProperty(typeName, identifier)
                .AddModifiers(
                Token(SyntaxKind.PublicKeyword)
                );
        }

        /// <summary>
        /// Builds a member with no accessor list, so its printed text reads private readonly T
        /// name;, the same shape as a field declaration.
        /// </summary>
        public static PropertyDeclarationSyntax GenerateReadOnlyField(string propertyName, string propertyType)
        {
            return PropertyDeclaration(
                 ParseTypeName(propertyType),
                 propertyName)
             .WithModifiers(
                 TokenList(
                     Token(SyntaxKind.PrivateKeyword),
                     Token(SyntaxKind.ReadOnlyKeyword)))
                .WithSemicolonToken(Token(SyntaxKind.SemicolonToken));
        }

        /// <summary>
        /// ParseName accepts dotted names, so a value such as _Calc._Main yields a single namespace
        /// declaration with a qualified name.
        /// </summary>
        static NamespaceDeclarationSyntax WrapWithNamespace(string namespaceName, ClassDeclarationSyntax classDeclaration)
        {
            return NamespaceDeclaration(ParseName(namespaceName)).AddMembers(classDeclaration);
        }

        /// <summary>
        /// Checks only the textual names of top-level usings; usings inside namespaces are not
        /// compared. A new directive is placed after the existing ones.
        /// </summary>
        public static CompilationUnitSyntax AddUsingDirectiveIfNotExists(CompilationUnitSyntax compilationUnit, string usingDirective)
        {
            if (!compilationUnit.Usings.Any(u => u.Name.ToString() == usingDirective))
            {
                var newUsingDirective = UsingDirective(ParseName(usingDirective));
                compilationUnit = compilationUnit.AddUsings(newUsingDirective);
            }

            return compilationUnit;
        }

        /// <summary>
        /// The first match wins. Names are compared as text, so a dotted name must match character
        /// for character.
        /// </summary>
        private static NamespaceDeclarationSyntax GetNamespaceByName(
            CompilationUnitSyntax compilationUnit, string namespaceName)
        {
            return
                compilationUnit.Members.OfType<NamespaceDeclarationSyntax>().FirstOrDefault(namespaceDecl =>
                    namespaceDecl.Name.ToString() == namespaceName);
        }

        /// <summary>
        /// Namespace of the implementation classes. ObjectRepository property types reach it
        /// through the relative path _Implementation.
        /// </summary>
        private string ImplementationNamespace => $"{_projectName}._Implementation";

        /// <summary>
        /// The __ prefix keeps a class name from equalling the property that refers to it, as with
        /// class __Ok exposed as property Ok. This also lets an element hold a child of the same
        /// name without a member sharing its enclosing type's name.
        /// </summary>
        private static string AsIdentifier(string name) => $"__{name}";


        (NamespaceDeclarationSyntax, NamespaceDeclarationSyntax)
            GetNamespacesFromCompilation(CompilationUnitSyntax compilationUnitSyntax)
        {
            // Used for both the parsed workflow file and the generated unit, so both sides are
            // found by the same names.
            var currentObjectsNamespaceFromWorkflow =
                GetNamespaceByName(compilationUnitSyntax, $"{_projectName}.ObjectRepository");
            var currentImplementationNamespaceFromWorkflow =
                GetNamespaceByName(compilationUnitSyntax, ImplementationNamespace);

            return (currentObjectsNamespaceFromWorkflow, currentImplementationNamespaceFromWorkflow);
        }
        /// <summary>
        /// An internal class emitted once into _Implementation, with Screen, Reference and
        /// DisplayName auto-properties that have public get and set. Screen constructors fill it,
        /// with this as Screen.
        /// </summary>
        static ClassDeclarationSyntax GenerateScreenDescriptorDefinition()
        {
            return ClassDeclaration("ScreenDescriptorDefinition")
                .AddModifiers(Token(SyntaxKind.InternalKeyword))
                .AddBaseListTypes(SimpleBaseType(ParseTypeName("IScreenDescriptorDefinition")))
                .AddMembers(PropertyDeclaration(ParseTypeName("IScreenDescriptor"), Screen)
                    .AddModifiers(Token(SyntaxKind.PublicKeyword))
                    .AddAccessorListAccessors(
                        AccessorDeclaration(SyntaxKind.GetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken)),
                        AccessorDeclaration(SyntaxKind.SetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken))),
                     PropertyDeclaration(ParseTypeName("string"), "Reference")
                    .AddModifiers(Token(SyntaxKind.PublicKeyword))
                    .AddAccessorListAccessors(
                        AccessorDeclaration(SyntaxKind.GetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken)),
                        AccessorDeclaration(SyntaxKind.SetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken))),
                     PropertyDeclaration(ParseTypeName("string"), "DisplayName")
                    .AddModifiers(Token(SyntaxKind.PublicKeyword))
                    .AddAccessorListAccessors(
                        AccessorDeclaration(SyntaxKind.GetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken)),
                        AccessorDeclaration(SyntaxKind.SetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken))));

        }
        /// <summary>
        /// Same shape as the screen definition, plus ParentElement and Element. Element
        /// constructors fill it with the screen, the parent and the element itself.
        /// </summary>
        static ClassDeclarationSyntax GenerateElementDescriptorDefinition()
        {

            return ClassDeclaration("ElementDescriptorDefinition")
                     .AddModifiers(Token(SyntaxKind.InternalKeyword))
                .AddBaseListTypes(SimpleBaseType(ParseTypeName("IElementDescriptorDefinition")))
                     .AddMembers(PropertyDeclaration(ParseTypeName("IScreenDescriptor"), Screen)
                        .AddModifiers(Token(SyntaxKind.PublicKeyword))
                        .AddAccessorListAccessors(
                            AccessorDeclaration(SyntaxKind.GetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken)),
                            AccessorDeclaration(SyntaxKind.SetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken))),
                         PropertyDeclaration(ParseTypeName("string"), "Reference")
                        .AddModifiers(Token(SyntaxKind.PublicKeyword))
                        .AddAccessorListAccessors(
                            AccessorDeclaration(SyntaxKind.GetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken)),
                            AccessorDeclaration(SyntaxKind.SetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken))),
                         PropertyDeclaration(ParseTypeName("string"), "DisplayName")
                        .AddModifiers(Token(SyntaxKind.PublicKeyword))
                        .AddAccessorListAccessors(
                            AccessorDeclaration(SyntaxKind.GetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken)),
                            AccessorDeclaration(SyntaxKind.SetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken))),
                         PropertyDeclaration(ParseTypeName("IElementDescriptor"), "ParentElement")
                        .AddModifiers(Token(SyntaxKind.PublicKeyword))
                        .AddAccessorListAccessors(
                            AccessorDeclaration(SyntaxKind.GetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken)),
                            AccessorDeclaration(SyntaxKind.SetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken))),
                         PropertyDeclaration(ParseTypeName("IElementDescriptor"), Element)
                     .AddModifiers(Token(SyntaxKind.PublicKeyword))
                     .AddAccessorListAccessors(
                        AccessorDeclaration(SyntaxKind.GetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken)),
                        AccessorDeclaration(SyntaxKind.SetAccessorDeclaration).WithSemicolonToken(Token(SyntaxKind.SemicolonToken))));

        }
        /// <summary>
        /// The screen-side GetDefinition, returning the _screenDescriptor member.
        /// </summary>
        static MethodDeclarationSyntax GetDescriptorDefinition()
        {
            return GetMethod("IScreenDescriptorDefinition", "GetDefinition", "_screenDescriptor");
        }

        /// <summary>
        /// The element-side GetDefinition, returning the _elementDescriptor member.
        /// </summary>
        static MethodDeclarationSyntax GetElementDefinition()
        {
            return GetMethod("IElementDescriptorDefinition", "GetDefinition", "_elementDescriptor");
        }
        /// <summary>
        /// A public method whose body is only return returnValue; returnValue is emitted as an
        /// identifier, not as a string.
        /// </summary>
        static MethodDeclarationSyntax GetMethod(string returnType, string methodName, string returnValue)
        {
            return MethodDeclaration(
                        ParseTypeName(returnType),
                            methodName)
                        .AddModifiers(
                        Token(SyntaxKind.PublicKeyword))
                        .WithBody(
                   Block(
                        ReturnStatement(IdentifierName(returnValue))));


        }

        /// <summary>
        /// Builds a public parameterless constructor that assigns _screenDescriptor = new
        /// ScreenDescriptorDefinition { Reference, DisplayName, Screen = this }. Literal escapes
        /// the reference and display name into valid C# string literals, so quotes or backslashes
        /// in names do not break the output.
        /// </summary>
        public static ConstructorDeclarationSyntax GenerateScreenConstructor(string constructorName, string reference, string displayName)
        {
            var initializer = ObjectCreationExpression(
          ParseTypeName("ScreenDescriptorDefinition"))
              .WithInitializer(
                  InitializerExpression(SyntaxKind.ObjectInitializerExpression,
                      SeparatedList<ExpressionSyntax>(
                          new[]
                          {
                                AssignmentExpression(
                                       SyntaxKind.SimpleAssignmentExpression,
                                       IdentifierName("Reference"),
                                       LiteralExpression(SyntaxKind.StringLiteralExpression,Literal(reference))
                                       ),
                          AssignmentExpression(
                                 SyntaxKind.SimpleAssignmentExpression,
                                 IdentifierName("DisplayName"),
                                 LiteralExpression(SyntaxKind.StringLiteralExpression,Literal(displayName))
                                   ),
                          AssignmentExpression(
                                 SyntaxKind.SimpleAssignmentExpression,
                                 IdentifierName(Screen),
                                 ThisExpression()
                                   )
                         })));
            // UpdateFirstConstructor later appends the element creation statements after this
            // assignment, so the definition exists before any element is created.
            return ConstructorDeclaration(constructorName)
                        .WithModifiers(
                            TokenList(Token(SyntaxKind.PublicKeyword)))
                        .WithBody(
                            Block(
                                ExpressionStatement(
                                    AssignmentExpression(
                                    SyntaxKind.SimpleAssignmentExpression,
                                    IdentifierName("_screenDescriptor"),
                                    initializer
                                   ))));
        }
        /// <summary>
        /// Builds public __Name(IScreenDescriptor screenDescriptor, IElementDescriptor
        /// parentElementDescriptor). Its body stores both arguments and then creates the element's
        /// definition.
        /// </summary>
        public static ConstructorDeclarationSyntax GenerateElementConstructor(string constructorName, string reference, string displayName)
        {
            // Parameters
            var screenDescriptorParameter = Parameter(Identifier("screenDescriptor"))
            .WithType(IdentifierName("IScreenDescriptor"));

            // Receives null for elements created directly by a screen, because
            // UpdateFirstConstructor passes a null literal there.
            var parentElementDescriptorParameter = Parameter(Identifier("parentElementDescriptor"))
                .WithType(IdentifierName("IElementDescriptor"));

            // Assignments
            var assignmentScreenDescriptor = AssignmentExpression(
                SyntaxKind.SimpleAssignmentExpression,
                IdentifierName("_screenDescriptor"),
                IdentifierName("screenDescriptor"));

            // Must come before the definition assignment, because that initializer reads
            // _parentElementDescriptor.
            var assignmentParentElementDescriptor = AssignmentExpression(
                SyntaxKind.SimpleAssignmentExpression,
                IdentifierName("_parentElementDescriptor"),
                IdentifierName("parentElementDescriptor"));

            // The definition links Element to this instance, ParentElement to the stored parent
            // and Screen to the constructor parameter.
            var assignmentElementDescriptor = AssignmentExpression(
                  SyntaxKind.SimpleAssignmentExpression,
                  IdentifierName("_elementDescriptor"),
                  ObjectCreationExpression(
                      IdentifierName("ElementDescriptorDefinition"))
                  .WithInitializer(
                      InitializerExpression(SyntaxKind.ObjectInitializerExpression,
                          SeparatedList<ExpressionSyntax>(
                              new ExpressionSyntax[]
                              {
                                  AssignmentExpression(
                                      SyntaxKind.SimpleAssignmentExpression,
                                      IdentifierName("Reference"),LiteralExpression(SyntaxKind.StringLiteralExpression,Literal(reference))),
                                   AssignmentExpression(
                                      SyntaxKind.SimpleAssignmentExpression,
                                      IdentifierName("DisplayName"), LiteralExpression(SyntaxKind.StringLiteralExpression,Literal(displayName))),
                                    AssignmentExpression(
                                      SyntaxKind.SimpleAssignmentExpression,
                                      IdentifierName(Element),
                                      ThisExpression()),
                                      AssignmentExpression(
                                      SyntaxKind.SimpleAssignmentExpression,
                                      IdentifierName("ParentElement"),
                                      IdentifierName("_parentElementDescriptor")),
                                       AssignmentExpression(
                                      SyntaxKind.SimpleAssignmentExpression,
                                      IdentifierName(Screen),
                                      IdentifierName("screenDescriptor"))
                              }))));
            // Statements are emitted in the order screen, parent, definition.
            // UpdateFirstConstructor appends child creation after them, so children receive an
            // instance whose members are already set.
            var anonymousTypesElementDescriptor =
                ConstructorDeclaration(
                constructorName)
                .AddModifiers(Token(SyntaxKind.PublicKeyword)).AddParameterListParameters(screenDescriptorParameter, parentElementDescriptorParameter).AddBodyStatements(
               ExpressionStatement(assignmentScreenDescriptor),
               ExpressionStatement(assignmentParentElementDescriptor),
               ExpressionStatement(assignmentElementDescriptor));


            return anonymousTypesElementDescriptor;
        }
    }
}
