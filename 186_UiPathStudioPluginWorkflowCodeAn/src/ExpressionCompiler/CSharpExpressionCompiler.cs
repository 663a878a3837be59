/*
 * Generates C# source that wraps workflow expressions in a generated class, then builds a Roslyn
 * compilation from it so the expressions can be type-checked against the project's namespaces,
 * assemblies and variables. The templates here are filled in by CreateProgram in
 * ExpressionCompilerBase. The flat overload puts every variable and expression into one
 * ValidationMethod. The scoped overload emits one ValidationScopeN method per root scope, with
 * nested brace blocks for child scopes. This class only supplies the C# syntax for declarations
 * and temps; scope traversal, indentation and reference gathering happen in the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UiPath.Shared;
using UiPath.Studio.Analyzer.Models;
using UiPath.Project;
using UiPath.Project.Extensions;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity.Interfaces;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using UiPath.Studio.Plugin.Workflow.CSharp.Utilities;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.ExpressionCompiler
{
    public class CSharpExpressionCompiler : ExpressionCompilerBase
    {
        /// <summary>
        /// Layout for the flat Compile overload: the namespaces list expands to one using directive
        /// each, and the variables and expressions placeholders receive the text from
        /// GetVariablesAsString and GetExpressionsString.
        /// </summary>
        protected override string ExpressionTemplate =>
            @"<namespaces: { namespace | using <namespace>; }>
              namespace ValidationNamespace
              {
                public sealed class ValidationClass
                {
                  private void ValidationMethod()
                  {
                    <variables>
                    <expressions>
                  }
                }
              }";

        /// <summary>
        /// Outer layout for the scoped overload: each rendered workflow method is placed inside
        /// ValidationClass, and NewLine is concatenated in so that each using directive lands on
        /// its own line.
        /// </summary>
        protected override string Template =>
@"<namespaces: { namespace | using <namespace>;" + Environment.NewLine + @" }>
namespace ValidationNamespace
{
    public sealed class ValidationClass
    {
<workflows: { workflow | <workflow> }>
    }
}" + Environment.NewLine;

        /// <summary>
        /// The method number is spliced in by string interpolation, so the braces meant for the
        /// template are doubled; for methodNumber 1 the header reads "private void
        /// ValidationScope1()". Outer-scope variables are declared before the scope's own arguments
        /// and expressions.
        /// </summary>
        protected override string WorkflowMethodTemplate(int methodNumber)
        {
            return $@"<indentation>private void ValidationScope{methodNumber}()
<indentation>{{<outerScopeVariables><variables><expressions>
<childrenScopes: {{ childScope | <childScope> }}>
<indentation>}}{Environment.NewLine}";
        }

        /// <summary>
        /// A child scope becomes a bare brace block, which in C# opens a new local scope, so its
        /// declarations are visible only inside it and its nested blocks.
        /// </summary>
        protected override string ChildrenScopeTemplate()
        {
            return @"<indentation>{<variables><expressions>
<childrenScopes: { childScope | <childScope> }>
<indentation>}" + Environment.NewLine;
        }

        /// <summary>
        /// The assembly that defines System.Object is always referenced, in addition to whatever
        /// assemblies the caller names.
        /// </summary>
        protected override IEnumerable<string> MandatoryAssemblies => new[] { typeof(object).Assembly.GetName().Name };

        public override ExpressionLanguage ExpressionLanguage => ExpressionLanguage.CSharp;

        /// <summary>
        /// Flat overload: every expression is checked inside one method body against the given
        /// variables, and the compilation is returned without being emitted.
        /// </summary>
        public override Compilation Compile(IEnumerable<string> expressionTexts, IEnumerable<string> namespaces, IEnumerable<string> assemblyNames, IEnumerable<IVariableModel> variables)
        {
            var tree = CSharpSyntaxTree.ParseText(CreateProgram(expressionTexts, namespaces, variables));
            // Produces a library with unsafe code disallowed, and compares reference identities
            // using the .NET Framework desktop binding rules.
            var options = new CSharpCompilationOptions(
                OutputKind.DynamicallyLinkedLibrary,
                optimizationLevel: OptimizationLevel.Release,
                allowUnsafe : false)
                    .WithAssemblyIdentityComparer(DesktopAssemblyIdentityComparer.Default);

            var compilation = CSharpCompilation.Create("ExpressionsValidation")
                                               .WithOptions(options)
                                               .AddReferences(GetAssemblies(assemblyNames))
                                               .AddSyntaxTrees(tree);
            return compilation;
        }

        /// <summary>
        /// Scoped overload: it uses the same options and references as the flat one, but its source
        /// nests child scopes inside per-workflow methods.
        /// </summary>
        public override Compilation Compile(IEnumerable<ExpressionsInScope> rootExpressions, IEnumerable<string> namespaces, IEnumerable<string> assemblyNames)
        {
            var tree = CSharpSyntaxTree.ParseText(CreateProgram(rootExpressions, namespaces));
            var options = new CSharpCompilationOptions(
                OutputKind.DynamicallyLinkedLibrary,
                optimizationLevel: OptimizationLevel.Release,
                allowUnsafe : false)
                    .WithAssemblyIdentityComparer(DesktopAssemblyIdentityComparer.Default);

            var compilation = CSharpCompilation.Create("ExpressionsValidation")
                                               .WithOptions(options)
                                               .AddReferences(GetAssemblies(assemblyNames))
                                               .AddSyntaxTrees(tree);
            return compilation;
        }

        protected override string GetVariablesAsString(IEnumerable<IVariableModel> variables, int indendation = 0)
        {
            var variablesBuilder = new StringBuilder();

            // The leading newline moves the first declaration off the template line it is spliced
            // into, such as the opening brace; empty input yields an empty string.
            if (variables.Any())
            {
                variablesBuilder.AppendLine();
            }

            foreach (var variable in variables)
            {
                // Uses Name when the variable also implements IMemberModelInternal and that Name
                // is non-null; otherwise it falls back to DisplayName.
                var variableName = (variable as IMemberModelInternal)?.Name ?? variable.DisplayName;
                var variableType = variable.Type.GetTypeSafe().GetFriendlyTypeName(ExpressionLanguage.CSharp);
                // Each local is given default(T) because C# rejects reading an unassigned local,
                // and the expressions that follow may read it; for example, if the friendly name
                // is "int", a variable called count renders as "int count = default(int);".
                variablesBuilder.AppendLine($"{GetIndendation(indendation)}{variableType} {variableName} = default({variableType});");
            }

            return variablesBuilder.ToString();
        }

        protected override string GetExpressionsString(IEnumerable<string> expressions, int indentation = 0)
        {
            var expressionsBuilder = new StringBuilder();

            if (expressions.Any())
            {
                expressionsBuilder.AppendLine();
            }

            // Each expression becomes the initializer of an implicitly typed temp, so it is
            // compiled as a value; for example, "x + 1" at indentation 3 with the counter at 4
            // becomes three tabs followed by "var temp4 = x + 1;".
            foreach (var expression in expressions)
            {
                // The counter is shared across calls, so a child block never reuses a temp name
                // from an enclosing block, which C# would report as a clash.
                expressionsBuilder.AppendLine($"{GetIndendation(indentation)}var temp{NextTempIndex()} = {expression};");
            }

            return expressionsBuilder.ToString();
        }
    }
}
