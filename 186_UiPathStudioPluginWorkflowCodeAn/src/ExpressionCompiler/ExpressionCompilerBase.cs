/*
 * Turns workflow expressions, grouped into nested scopes, into source text for a language-specific
 * compiler, and gathers the metadata references that compiler needs. Subclasses supply the
 * templates, the declaration syntax and the Compile methods, while this class walks the scopes. In
 * the scoped form, CreateProgram renders one method per root scope, and SetChildrenScopes then
 * recurses so that each child scope becomes a block inside its parent, with its own arguments and
 * expressions. Temp names come from a single counter kept for the lifetime of the instance.
 * Indentation is a tab count that grows by one per nesting level.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;

using UiPath.Project;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Interfaces;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.CSharp.Utilities;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.ExpressionCompiler
{
    public abstract class ExpressionCompilerBase : IExpressionCompiler
    {
        protected abstract IEnumerable<string> MandatoryAssemblies { get; }

        public abstract ExpressionLanguage ExpressionLanguage { get; }

        public abstract Compilation Compile(IEnumerable<ExpressionsInScope> rootExpressions, IEnumerable<string> namespaces, IEnumerable<string> assemblyNames);

        public abstract Compilation Compile(IEnumerable<string> expressionTexts, IEnumerable<string> namespaces, IEnumerable<string> assemblyNames, IEnumerable<IVariableModel> variables);
        protected abstract string Template { get; }
        protected abstract string ExpressionTemplate { get; }
        protected abstract string ChildrenScopeTemplate();

        protected abstract string WorkflowMethodTemplate(int methodNumber);

        protected abstract string GetVariablesAsString(IEnumerable<IVariableModel> variables, int indentation = 0);

        protected abstract string GetExpressionsString(IEnumerable<string> expressions, int indentation = 0);

        /// <summary>
        /// The counter is never reset, so temp numbering keeps rising across every CreateProgram
        /// call made on the same instance.
        /// </summary>
        private int _tempCounter;

        /// <summary>
        /// Temps are numbered across every scope this compiler writes, so a child scope never
        /// reuses a temp name from an enclosing one.
        /// </summary>
        protected int NextTempIndex() => _tempCounter++;

        /// <summary>
        /// Flat form: fills ExpressionTemplate's three placeholders in one pass with indentation 0,
        /// so the generated declarations carry no leading tabs.
        /// </summary>
        protected string CreateProgram(IEnumerable<string> expressions, IEnumerable<string> namespaces, IEnumerable<IVariableModel> variables)
        {
            var template = new StringTemplate(ExpressionTemplate);
            template.Add("namespaces", namespaces);
            template.Add("variables", GetVariablesAsString(variables));
            template.Add("expressions", GetExpressionsString(expressions));

            return template.Render();
        }

        protected string CreateProgram(IEnumerable<ExpressionsInScope> rootExpressions, IEnumerable<string> namespaces)
        {
            // Local function that renders each root scope as a numbered method, starting from 0
            // within this call; the header and closing lines use the language's default
            // indentation, and the body sits one tab deeper.
            IEnumerable<string> SetWorkflows(IEnumerable<ExpressionsInScope> workflows, int indentation)
            {
                var methodNumber = 0;
                var output = new List<string>();
                foreach (var rootExpression in workflows)
                {
                    var template = new StringTemplate(WorkflowMethodTemplate(methodNumber++));
                    template.Add("indentation", GetIndendation(GetDefaultIndentation()));
                    // Arguments and expressions go one tab deeper than the method header; with the
                    // C# default of 2, the header gets two tabs and the body three.
                    SetRootVariablesAndExpressions(template, rootExpression, indentation + 1);
                    // Outer-scope arguments are declared only at method level, not in child
                    // blocks, because nested blocks already see the enclosing method's locals.
                    template.Add("outerScopeVariables", GetVariablesAsString(rootExpression.OuterScopeArguments, indentation + 1));
                    // Children start at the body's depth, so their opening and closing lines align
                    // with the body and their contents sit one tab further in.
                    template.Add("childrenScopes", SetChildrenScopes(rootExpression, indentation + 1));
                    output.Add(template.Render());
                }
                return output;
            }

            var mainTemplate = new StringTemplate(Template);
            mainTemplate.Add("namespaces", namespaces);
            mainTemplate.Add("workflows", SetWorkflows(rootExpressions, GetDefaultIndentation()));

            return mainTemplate.Render();
        }

        /// <summary>
        /// Recursive: each level adds one tab and descends through ChildScopes until a scope has
        /// none, returning one rendered block per child in order.
        /// </summary>
        private IEnumerable<string> SetChildrenScopes(ExpressionsInScope rootScope, int indendation)
        {
            var childrenScopes = new List<string>();
            foreach (var childScope in rootScope.ChildScopes)
            {
                var template = new StringTemplate(ChildrenScopeTemplate());
                template.Add("indentation", GetIndendation(indendation));
                SetRootVariablesAndExpressions(template, childScope, indendation + 1);
                template.Add("childrenScopes", SetChildrenScopes(childScope, indendation + 1));
                childrenScopes.Add(template.Render());
            }
            return childrenScopes;
        }

        private void SetRootVariablesAndExpressions(StringTemplate template, ExpressionsInScope rootScope, int indentation)
        {
            template.Add("variables", GetVariablesAsString(rootScope.Arguments, indentation));
            template.Add("expressions", GetExpressionsString(GetListOfExpressionsString(rootScope.Expressions), indentation));
        }

        /// <summary>
        /// Keeps only expressions with a non-blank DefaultValue or DefinedExpression, and prefers
        /// DefaultValue; for example, DefaultValue "5" with DefinedExpression "x + 1" yields "5",
        /// while a blank DefaultValue yields "x + 1".
        /// </summary>
        private static IEnumerable<string> GetListOfExpressionsString(IEnumerable<IExpressionModel> expressions)
        {
            var containsDefinedExpressions = expressions.Where(e => !string.IsNullOrWhiteSpace(e.DefaultValue) || !string.IsNullOrWhiteSpace(e.DefinedExpression));
            return containsDefinedExpressions.Select(e => !string.IsNullOrWhiteSpace(e.DefaultValue) ? e.DefaultValue : e.DefinedExpression);
        }

        protected IEnumerable<MetadataReference> GetAssemblies(IEnumerable<string> assemblyNames)
        {
            // Union drops duplicate names, so a caller that names a mandatory assembly does not
            // get it referenced twice.
            return MetadataHelper.GetMetadataReferences(assemblyNames.Union(MandatoryAssemblies));
        }

        protected static string GetIndendation(int indentationLevel)
        {
            // One tab per level; level 0 gives an empty string.
            return new string('\t', indentationLevel);
        }

        /// <summary>
        /// Every language other than Visual Basic gets 2.
        /// </summary>
        private int GetDefaultIndentation()
        {
            // for C# the methods are nested in a namespace and a class, additional indentation is needed
            return ExpressionLanguage != ExpressionLanguage.VisualBasic ? 2 : 1;
        }
    }
}
