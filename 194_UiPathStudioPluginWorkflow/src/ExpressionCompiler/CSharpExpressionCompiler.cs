/*
 * Builds C# source that wraps workflow expressions in a throwaway method and hands it to the C#
 * compiler so the expressions can be checked for errors. Compile renders the program through the
 * base class's CreateProgram, which calls back into the two string builders here and fills the
 * template. It parses the result and returns an unemitted compilation along with the parsed tree,
 * so a caller can read diagnostics and locate them in that tree.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using System.Activities;
using UiPath.Project;
using UiPath.Project.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionCompiler
{
    public class CSharpExpressionCompiler : ExpressionCompilerBase
    {
        /// <summary>
        /// Namespaces fill the placeholder at the top of the template and become using directives.
        /// Variable declarations come before the expressions inside one private method, so every
        /// expression can refer to every workflow variable.
        /// </summary>
        protected override string Template => @"<namespaces: { namespace | using <namespace>; }>
              namespace ValidationNamespace
              {
                public class ValidationClass
                {
                  private void ValidationMethod()
                  {
                    <variables>
                    <expressions>
                  }
                }
              }";

        public override Compilation Compile(IEnumerable<string> expressionTexts, IEnumerable<string> namespaces,
            IEnumerable<string> assemblyNames, IEnumerable<Variable> variables, out SyntaxTree tree)
        {
            tree = CSharpSyntaxTree.ParseText(CreateProgram(expressionTexts, namespaces, variables));

            // Library output needs no entry point. The desktop identity comparer unifies framework
            // assembly versions, so references built against different framework versions do not
            // produce mismatch errors.
            var programOptions = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: OptimizationLevel.Release)
                .WithAssemblyIdentityComparer(DesktopAssemblyIdentityComparer.Default);

            var compilation = CSharpCompilation.Create("ExpressionsValidation")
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
                var name = variable.Type.GetFriendlyTypeName(ExpressionLanguage.CSharp);

                // Each local is initialised with default(...) because C# rejects reading an
                // unassigned local. Without this, every expression that uses a variable would
                // report a spurious error. If a variable x has a type that renders as T, the line
                // is " T x = default(T);".
                sb.AppendLine($" {name} {variable.Name} = default({name});");
            }

            return sb.ToString();
        }

        protected override string GetExpressionsString(IEnumerable<string> expressions)
        {
            var sb = new StringBuilder();

            var i = 0;

            foreach (var expression in expressions)
            {
                // Numbering the locals keeps their names distinct. For "a + 1" and "b", the output
                // is "var temp0 = a + 1;" then "var temp1 = b;". With var, each expression must
                // produce a value whose type the compiler can infer.
                sb.AppendLine($"var temp{i++} = {expression};");
            }

            return sb.ToString();
        }
    }
}
