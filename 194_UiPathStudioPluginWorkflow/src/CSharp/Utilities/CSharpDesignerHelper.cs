/*
 * Checks a C# workflow expression by compiling it with Roslyn, infers its result type, collects
 * the namespaces it uses, and returns a CSharpValue<T> or CSharpReference<T> activity holding the
 * same text. The Recompile methods first confirm the activity is a C# text expression, then take
 * its variable scope from the designer model and its imports, and hand everything to
 * CreatePrecompiledCSharpValue or CreatePrecompiledCSharpReference. Those call Compile, which
 * wraps the expression in a generated class and either reuses a cached compilation or builds a new
 * one. Error diagnostics are turned into one SourceExpressionException by the static rule list;
 * otherwise the type of the generated local becomes the return type, and the types it touches
 * become import references.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.ExpressionParser;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Collections.Immutable;
using System.Windows;
using Microsoft.CSharp.Activities;
using Microsoft.VisualBasic.Activities;
using System.Reflection;
using Microsoft.CodeAnalysis.Text;
using UiPath.Project;
using UiPath.Project.Extensions;
using UiPath.Studio.Plugin.Workflow.CSharp;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Utilities;
using ExpressionUtilities = UiPath.Studio.Plugin.Workflow.CodeAnalysis.Utilities.ExpressionUtilities;

namespace UiPath.Studio.Plugin.Workflow.CSharp.Utilities
{

    internal static class CSharpDesignerHelper
    {
        /// <summary>
        /// Each diagnostic message passes through these rules in list order, and each rule gets the
        /// previous rule's output. ReplaceCsharpFiveOrLowerErrorMessage must run before
        /// RemoveErrorCodeRule, because the code "CS8026" it looks for sits in the part that
        /// RemoveErrorCodeRule cuts away.
        /// </summary>
        private static readonly List<Func<string, string>> _diagnosticProcessingRules = new List<Func<string, string>> {
            RemoveValidationClassRule, ReplaceCsharpFiveOrLowerErrorMessage, RemoveErrorCodeRule
        };
        /// <summary>
        /// Throws ArgumentException unless the activity is an ITextExpression whose language is the
        /// C# display name.
        /// </summary>
        public static Activity RecompileCSharpValue(ActivityWithResult cSharpValue, EditingContext editingContext, out Type returnType, out SourceExpressionException compileError, out VisualBasicSettings vbSettings)
        {      
            var textExpression = cSharpValue as ITextExpression;
            if (textExpression == null || textExpression.Language != ExpressionUtilities.CSharpDisplayName)
            {
                throw new ArgumentException();
            }
            
            var expressionText = textExpression.ExpressionText;
            var parserContext = GetParserContext(cSharpValue, editingContext);

            GetAllImportReferences(cSharpValue, out var namespaces, out var assemblies);
            var precompiledCSharpValue =
                CreatePrecompiledCSharpValue(null, expressionText, namespaces, assemblies, parserContext, out returnType, out compileError, out vbSettings);
            return precompiledCSharpValue;
        }

        /// <summary>
        /// Same steps as RecompileCSharpValue, but the result is built as a reference, so the
        /// expression must also be assignable.
        /// </summary>
        public static Activity RecompileCSharpReference(ActivityWithResult cSharpReference, EditingContext editingContext, out Type returnType, out SourceExpressionException compileError, out VisualBasicSettings vbSettings)
        {
           
            var textExpression = cSharpReference as ITextExpression;
            if (textExpression == null || textExpression.Language != ExpressionUtilities.CSharpDisplayName)
            {
                throw new ArgumentException();
            }

            var expressionText = textExpression.ExpressionText;
            var parserContext = GetParserContext(cSharpReference, editingContext);

            GetAllImportReferences(cSharpReference, out var namespaces, out var assemblies);
            var precompiledCSharpReference =
                CreatePrecompiledCSharpReference(null, expressionText, namespaces, assemblies, parserContext, out returnType, out compileError, out vbSettings);
            return precompiledCSharpReference;
        }

        /// <summary>
        /// returnType starts as object and stays object when compilation fails. vbSettings is
        /// always a new instance, and it stays empty on failure. With a null targetType, a failed
        /// compile therefore yields CSharpValue&lt;object&gt;.
        /// </summary>
        public static Activity CreatePrecompiledCSharpValue(Type targetType, string expressionText, IEnumerable<string> namespaces, IEnumerable<string> referencedAssemblies, LocationReferenceEnvironment environment, out Type returnType, out SourceExpressionException compileError, out VisualBasicSettings vbSettings, ICSharpCompilationCache cache = null)
        {
            vbSettings = new VisualBasicSettings();

            returnType = typeof(object);

            var compilation = Compile(targetType, expressionText, namespaces, referencedAssemblies, environment, out var tree, cache);

            var diagnostics = compilation.GetDiagnostics();
            // Only Error severity counts; warnings leave compileError null.
            if (diagnostics.Any(d => d.Severity == DiagnosticSeverity.Error))
            {
                compileError = BuildCompileError(diagnostics);
            }
            else
            {
                compileError = null;
                var variableDeclaration = GetVariableDeclaration(tree);

                var semanticModel = compilation.GetSemanticModel(tree);
                // The local's declared type is bound through the semantic model, so a "var"
                // declaration resolves to the inferred type.
                var type = GetExpressionType(semanticModel, variableDeclaration);
                returnType = type;
                AddImportReferences(tree.GetRoot(), semanticModel, vbSettings);
            }

            if (targetType == null)
                targetType = returnType;

            // T is known only at run time, so the closed factory type is made by reflection: a
            // returnType of int gives CSharpExpressionFactory<int> and then CSharpValue<int>.
            var cSharpExpressionFactory = (CSharpExpressionFactory)Activator.CreateInstance(CSharpExpressionFactoryType.MakeGenericType(targetType));
            return cSharpExpressionFactory.CreateCSharpValue(expressionText);
        }

        /// <summary>
        /// Follows CreatePrecompiledCSharpValue, and adds a check that the expression is a location
        /// that can be assigned.
        /// </summary>
        public static Activity CreatePrecompiledCSharpReference(Type targetType, string expressionText, IEnumerable<string> namespaces, IEnumerable<string> referencedAssemblies, LocationReferenceEnvironment environment, out Type returnType, out SourceExpressionException compileError, out VisualBasicSettings vbSettings, ICSharpCompilationCache cache = null)
        {
            vbSettings = new VisualBasicSettings();

            returnType = typeof(object);

            var compilation = Compile(targetType, expressionText, namespaces, referencedAssemblies, environment, out var tree, cache);

            var diagnostics = compilation.GetDiagnostics();
            if (diagnostics.Any(d => d.Severity == DiagnosticSeverity.Error))
            {
                compileError = BuildCompileError(diagnostics);
            }
            else
            {
                compileError = null;
                var variableDeclaration = GetVariableDeclaration(tree);

                var semanticModel = compilation.GetSemanticModel(tree);
                // When this check fails, the error text is prefixed with "InvalidLValueExpression"
                // and the return type falls back to object. Import references are still collected
                // below.
                if (!CSharpExpressionUtilities.IsLocation(semanticModel, variableDeclaration, targetType, out var error))
                {
                    compileError = new SourceExpressionException("InvalidLValueExpression " + error);
                    returnType = typeof(object);
                }
                else
                {
                    var type = GetExpressionType(semanticModel, variableDeclaration);
                    returnType = type;
                }
                AddImportReferences(tree.GetRoot(), semanticModel, vbSettings);
            }

            if (targetType == null)
                targetType = returnType;

            var cSharpExpressionFactory = (CSharpExpressionFactory)Activator.CreateInstance(CSharpExpressionFactoryType.MakeGenericType(targetType));
            return cSharpExpressionFactory.CreateCSharpReference(expressionText);
        }

        /// <summary>
        /// The ParserContext is built over the designer model item of the activity, and it serves
        /// as the LocationReferenceEnvironment that supplies the variables in scope.
        /// </summary>
        private static ParserContext GetParserContext(ActivityWithResult cSharpValue, EditingContext editingContext)
        {
            var modelTreeManager = editingContext.Services.GetService<ModelTreeManager>();
            ModelItem modelItem = modelTreeManager.GetModelItem(cSharpValue, true);
            var parserContext = new ParserContext(modelItem);

            return parserContext;
        }

        /// <summary>
        /// Closed over the inferred or requested type, so the activity it creates carries that
        /// result type.
        /// </summary>
        private sealed class CSharpExpressionFactory<T> : CSharpExpressionFactory
        {
            public override Activity CreateCSharpReference(string expressionText)
            {
                var reference = new CSharpReference<T>();
                reference.ExpressionText = expressionText;

                return reference;
            }

            public override Activity CreateCSharpValue(string expressionText)
            {
                var value = new CSharpValue<T>();
                value.ExpressionText = expressionText;

                return value;
            }
        }

        /// <summary>
        /// The non-generic base lets callers invoke the factory through a cast without knowing T at
        /// compile time.
        /// </summary>
        private abstract class CSharpExpressionFactory
        {
            public abstract Activity CreateCSharpValue(string expressionText);
            public abstract Activity CreateCSharpReference(string expressionText);
        }

        static readonly Type CSharpExpressionFactoryType = typeof(CSharpExpressionFactory<>);

        /// <summary>
        /// Takes the last local declaration in the generated program. ValidationMethod is emitted
        /// after GetExpressionTree, so this is normally the validationVariable declaration.
        /// LastOrDefault gives null if there is none.
        /// </summary>
        private static LocalDeclarationStatementSyntax GetVariableDeclaration(SyntaxTree tree)
        {
            return tree.GetRoot().DescendantNodes().OfType<LocalDeclarationStatementSyntax>().LastOrDefault();
        }

        private static Type GetExpressionType(SemanticModel semanticModel, LocalDeclarationStatementSyntax variableDeclaration)
        {
            var symbolInfo = semanticModel.GetSymbolInfo(variableDeclaration.Declaration.Type);
            return SymbolToTypeHelper.GetType(symbolInfo.Symbol);
        }

        /// <summary>
        /// Finds the types used by the local declarations, resolves each type's assembly name
        /// through the non-public AssemblyReference.GetFastAssemblyName, and records the pair of
        /// assembly name and namespace as an import reference.
        /// </summary>
        private static void AddImportReferences(SyntaxNode startNode, SemanticModel model, VisualBasicSettings vbSettings)
        {
            var semanticModelParser = new SemanticModelParser(startNode, model);

            semanticModelParser.Parse(node => node.GetType() == typeof(LocalDeclarationStatementSyntax));

            var method = typeof(AssemblyReference).GetMethod("GetFastAssemblyName", BindingFlags.NonPublic | BindingFlags.Static);
            // Reflection on a non-public member can fail to find it, and then the whole import
            // step stops with this exception.
            if (method == null)
                throw new ApplicationException("AddImport method not found");

            foreach (var type in semanticModelParser.GetAllTypes())
            {
                var assembly = type.Assembly;
                // Dynamically emitted assemblies are skipped, and no import is recorded for their
                // types.
                if (assembly.IsDynamic)
                    continue;
                var assemblyName = (method.Invoke(null, new object[] { assembly }) as AssemblyName)?.Name;
                // Types whose assembly name cannot be resolved are left out of the imports.
                if (assemblyName != null)
                {
                    var importReference = new VisualBasicImportReference { Assembly = assemblyName, Import = type.Namespace };
                    vbSettings.ImportReferences.Add(importReference);
                }
            }
        }

        /// <summary>
        /// The compilation is given only the references; the parsed expression tree is added last.
        /// A cache can therefore hold a tree-less compilation and share it across expressions that
        /// have the same referenced assemblies.
        /// </summary>
        private static Compilation Compile(Type targetType, string expressionText, IEnumerable<string> namespaces, IEnumerable<string> referencedAssemblies, LocationReferenceEnvironment environment, out SyntaxTree tree, ICSharpCompilationCache cache = null)
        {
            var program = CreateCSharpProgram(targetType, expressionText, namespaces, environment);

            tree = CSharpSyntaxTree.ParseText(program, GetParseOptions());

            var targetReferencesSignature = CSharpCompilationCache.BuildSignature(referencedAssemblies);
            // The cache is used only when it holds an instance and its signature matches this
            // reference set. AddSyntaxTrees returns a new compilation and leaves the cached one
            // unchanged.
            if (cache != null && cache.Instance != null && targetReferencesSignature == cache.ReferencesSignature)
            {
                return cache.Instance.AddSyntaxTrees(tree);
            }

            // The assemblies of System.Linq.Expressions and of VisualBasic are always added, so
            // the generated GetExpressionTree method and the VisualBasic type can be resolved
            // whatever the project references.
            var mandatoryAssemblies = GetMandatoryAssemblies();
            var compilationReferences = MetadataHelper.GetMetadataReferences(referencedAssemblies).
                Union(mandatoryAssemblies.Select(a => a.GetReference()));

            // The desktop identity comparer lets references to different versions of framework
            // assemblies unify during binding.
            var options = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: OptimizationLevel.Release)
                .WithAssemblyIdentityComparer(DesktopAssemblyIdentityComparer.Default);

            var compilation = CSharpCompilation.Create("ExpressionValidation")
                .WithOptions(options)
                .AddReferences(compilationReferences);

            if (cache != null)
            {
                // Stored before the tree is added, so the cached compilation holds references
                // only.
                cache.Update(compilation, targetReferencesSignature);
            }

            return compilation.AddSyntaxTrees(tree);
        }

        private static CSharpParseOptions GetParseOptions()
        {
            return new CSharpParseOptions(documentationMode: DocumentationMode.Parse);
        }

        /// <summary>
        /// Turns each assembly reference into a full name. An AssemblyName is preferred over a
        /// loaded Assembly, and entries with neither are dropped.
        /// </summary>
        private static void GetAllImportReferences(Activity activity, out IList<string> namespaces, out IList<string> assemblies)
        {
            CSharpHelper.GetAllImportReferences(activity, true, out namespaces, out var assembliesReferences);

            assemblies = new List<string>();
            foreach (var item in assembliesReferences)
            {
                if (item.AssemblyName != null)
                    assemblies.Add(item.AssemblyName.FullName);
                else if (item.Assembly != null)
                    assemblies.Add(item.Assembly.FullName);
            }
        }

        /// <summary>
        /// Example: namespace System, one int variable "count", a null target type and the
        /// expression "count + 1" give " using System;  namespace ValidationNamespace { public
        /// class ValidationClass { int count = default(int); …GetExpressionTree…private void
        /// ValidationMethod() { var validationVariable =  count + 1  ; } } }".
        /// </summary>
        private static string CreateCSharpProgram(Type targetType, string expression, IEnumerable<string> namespaces, LocationReferenceEnvironment environment)
        {
            var varsStringBuilder = new StringBuilder();
            // Each variable or argument in scope becomes a field of ValidationClass, so the
            // expression binds to it by name and type.
            foreach (var locationReference in environment.GetLocationReferences())
            {
                varsStringBuilder.AppendLine(GenerateWorkflowVariableDeclaration(locationReference));
            }

            var namespacesStringBuilder = new StringBuilder();
            foreach (string ns in namespaces)
                namespacesStringBuilder.Append($" using {ns}; ");

            // Also compiling the expression as the body of an Expression<Func<object>> lambda
            // makes constructs that are not allowed in expression trees show up as compile errors.
            string expressionTreeMethod = GetExpressionTreeMethod(expression);
            return $"{namespacesStringBuilder} namespace ValidationNamespace " +
                    "{ public class ValidationClass {" +
                        varsStringBuilder +
                        expressionTreeMethod +
                        @"private void ValidationMethod() { " +
                             (targetType.GetFriendlyTypeName(ExpressionLanguage.CSharp) ?? "var") +
                            @" validationVariable = "
                    + $" {expression} " + @" ; } } }";
        }

        private static string GetExpressionTreeMethod(string expression)
        {
            return @"System.Linq.Expressions.Expression GetExpressionTree()
            {
                System.Linq.Expressions.Expression<System.Func<object>> expression = () => " + expression + @";
                return expression;
            }";
        }

        /// <summary>
        /// For example, a reference named "count" of type int yields " int count = default(int);".
        /// </summary>
        private static string GenerateWorkflowVariableDeclaration(LocationReference locationReference)
        {
            var typeName = locationReference.Type.GetFriendlyTypeName(ExpressionLanguage.CSharp);
            return $" {typeName} {locationReference.Name} = default({typeName});";
        }

        /// <summary>
        /// Only error diagnostics are used. Identical friendly messages are merged by Distinct and
        /// the rest are joined by newlines into one exception message.
        /// </summary>
        private static SourceExpressionException BuildCompileError(IEnumerable<Diagnostic> diagnostics)
        {
            var errList = new List<string>();
            foreach (var errorMessage in diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error))
            {
                errList.Add(ExtractFriendlyMessageFromDiagnose(errorMessage));
            }

            var ex = new SourceExpressionException(string.Join(Environment.NewLine, errList.Distinct()).ToString());
            return ex;
        }

        private static string ExtractFriendlyMessageFromDiagnose(Diagnostic diagnostic)
        {
            string diagnosticMessage = diagnostic.ToString();
            _diagnosticProcessingRules.ForEach((r) => diagnosticMessage = r(diagnosticMessage));
            return diagnosticMessage;
        }

        private static string ReplaceCsharpFiveOrLowerErrorMessage(string text)
        {
            if (text.Contains("CS8026"))    // Feature '{0}' is not available in C# 5.  Please use language version {2} or greater.
                return ExceptionMessages.CSharp5OrLowerVersionError;
            return text;
        }

        /// <summary>
        /// Keeps the text after the last colon, so "(1,120): error CS0103: The name 'x' does not
        /// exist" becomes " The name 'x' does not exist". With no colon, LastIndexOf gives -1 and
        /// the whole text is kept.
        /// </summary>
        private static string RemoveErrorCodeRule(string text)
        {
            return text.Substring(text.LastIndexOf(':') + 1);
        }

        /// <summary>
        /// Drops the qualifier the generated wrapper class adds, so "ValidationClass.count" reads
        /// as "count".
        /// </summary>
        private static string RemoveValidationClassRule(string text)
        {
            return text.Replace("ValidationClass.", "");
        }


        /// <summary>
        /// The metadata is read from the assembly files each time a compilation is built without
        /// the cache.
        /// </summary>
        private static IEnumerable<AssemblyMetadata> GetMandatoryAssemblies()
        {
            yield return AssemblyMetadata.CreateFromFile(typeof(System.Linq.Expressions.Expression).Assembly.Location);
            yield return AssemblyMetadata.CreateFromFile(typeof(VisualBasic).Assembly.Location);
        }
    }
}
