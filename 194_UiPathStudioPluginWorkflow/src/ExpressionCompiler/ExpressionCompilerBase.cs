/*
 * Shared skeleton for the language-specific expression compilers. Each subclass supplies a source
 * template and two string builders, one for variable declarations and one for expression
 * statements. CreateProgram combines these into one source text. GetAssemblies turns the requested
 * assembly names plus a fixed minimum set into metadata references for the compilation.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using System.Activities;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.CSharp.Utilities;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionCompiler
{
    public abstract class ExpressionCompilerBase : IExpressionCompiler
    {
        public abstract Compilation Compile(IEnumerable<string> expressionTexts, IEnumerable<string> namespaces, IEnumerable<string> assemblyNames,
            IEnumerable<Variable> variables, out SyntaxTree tree);

        /// <summary>
        /// The namespaces go in as a raw list, which the template iterates. Variables and
        /// expressions are first turned into source text by the subclass, then inserted whole into
        /// their placeholders.
        /// </summary>
        protected string CreateProgram(IEnumerable<string> expressions, IEnumerable<string> namespaces, IEnumerable<Variable> variables)
        {
            var template = new StringTemplate(Template);

            template.Add("namespaces", namespaces);
            template.Add("variables", GetVariablesAsString(variables));
            template.Add("expressions", GetExpressionsString(expressions));

            return template.Render();
        }

        protected abstract string GetVariablesAsString(IEnumerable<Variable> variables);

        protected IEnumerable<MetadataReference> GetAssemblies(IEnumerable<string> assemblyNames)
        {
            // Union adds the mandatory assemblies and drops repeats. If a caller already passes
            // "System", it is referenced once, not twice.
            return MetadataHelper.GetMetadataReferences(assemblyNames.Union(_mandatoryAssemblies));
        }

        /// <summary>
        /// These names are always added to whatever the caller asks for, so basic types resolve
        /// even when the caller passes no assembly names.
        /// </summary>
        protected IEnumerable<string> _mandatoryAssemblies = new[]
        {
            "mscorlib",
            "System"
        };

        protected abstract string GetExpressionsString(IEnumerable<string> expressions);

        protected abstract string Template { get; }
    }
}
