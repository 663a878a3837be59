/*
 * Builds VB source that declares the workflow variables and assigns each expression to a local
 * inside one module method, so the VB compiler can report errors in the expressions. Compile
 * renders the program through the base class's CreateProgram, parses it, and returns an unemitted
 * compilation along with the parsed tree for reading diagnostics. The variable and expression
 * builders here supply the two text blocks that the template places in Sub Main.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using System.Activities;
using UiPath.Project;
using UiPath.Project.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionCompiler
{
    public class VisualBasicExpressionCompiler : ExpressionCompilerBase
    {
        /// <summary>
        /// A line break is built into the per-namespace template because a VB statement ends at the
        /// end of its line, so the namespace entries cannot share one line.
        /// </summary>
        protected override string Template => @"<namespaces: { namespace | 'Imports <namespace>" + Environment.NewLine + @"' }>
              Module ValidationModule
                Sub Main()
                  <variables>
                  <expressions>
                End Sub
              End Module";

        public override Compilation Compile(IEnumerable<string> expressionTexts, IEnumerable<string> namespaces,
            IEnumerable<string> assemblyNames, IEnumerable<Variable> variables, out SyntaxTree tree)
        {
            tree = VisualBasicSyntaxTree.ParseText(CreateProgram(expressionTexts, namespaces, variables));

            // Embedding the VB core runtime lets VB-specific constructs compile without a separate
            // reference to the VB runtime assembly. As in the C# compiler, library output needs no
            // entry point despite Sub Main.
            var programOptions = new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary, embedVbCoreRuntime: true, optimizationLevel: OptimizationLevel.Release)
                .WithAssemblyIdentityComparer(DesktopAssemblyIdentityComparer.Default);

            var compilation = VisualBasicCompilation.Create("ExpressionValidation")
                .WithOptions(programOptions)
                .AddReferences(GetAssemblies(assemblyNames))
                .AddSyntaxTrees(tree);

            return compilation;
        }

        protected override string GetVariablesAsString(IEnumerable<Variable> variables)
        {
            var sb = new StringBuilder();

            foreach (var variable in variables)
            {
                var name = variable.Type.GetFriendlyTypeName(ExpressionLanguage.VisualBasic);

                // VB lets a Dim without an initializer be read, so no default value is needed. For
                // a variable x whose type renders as T, the line is "Dim x As T ".
                sb.AppendLine($"Dim {variable.Name} As {name} ");
            }

            return sb.ToString();
        }

        protected override string GetExpressionsString(IEnumerable<string> expressions)
        {
            var sb = new StringBuilder();

            var i = 0;

            foreach (var expression in expressions)
            {
                // Dim without As infers each local's type from its expression. For "a + 1" and
                // "b", the output is "Dim temp0 = a + 1" then "Dim temp1 = b".
                sb.AppendLine($"Dim temp{i++} = {expression}");
            }

            return sb.ToString();
        }
    }
}
