/*
 * Produces Visual Basic source that declares workflow variables and binds each expression to an
 * inferred local, then builds a VB Roslyn compilation from it so the expressions can be checked.
 * It plugs into CreateProgram in ExpressionCompilerBase. The flat overload fills a single Sub in
 * ValidationModule, while the scoped overload emits one ValidationScopeN Sub per root scope and
 * nests child scopes as With blocks. The compiler options make undeclared names an error but allow
 * implicit conversions and type inference, which the untyped temp declarations written here rely
 * on.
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
using Microsoft.CodeAnalysis.VisualBasic;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.ExpressionCompiler
{
    public sealed class VisualBasicExpressionCompiler : ExpressionCompilerBase
    {
        /// <summary>
        /// Flat layout: each namespace becomes an Imports line, and all declarations and
        /// expressions land in the module's ValidationMethod.
        /// </summary>
        protected override string ExpressionTemplate =>
            @"<namespaces: { namespace | Imports <namespace>" + Environment.NewLine + @" }>
Module ValidationModule
    Sub ValidationMethod
        <variables>
        <expressions>
    End Sub
End Module";

        /// <summary>
        /// Outer layout for the scoped form: the rendered Subs are inserted between Module and End
        /// Module.
        /// </summary>
        protected override string Template =>
@"<namespaces: { namespace | Imports <namespace>" + Environment.NewLine + @" }>
Module ValidationModule
<workflows: { workflow | <workflow> }>
End Module" + Environment.NewLine;

        /// <summary>
        /// Interpolation splices in the number, which is why the template's braces are doubled;
        /// methodNumber 0 yields "Sub ValidationScope0()". Outer-scope declarations come before the
        /// scope's own.
        /// </summary>
        protected override string WorkflowMethodTemplate(int methodNumber)
        {
            return $@"<indentation>Sub ValidationScope{methodNumber}()<outerScopeVariables><variables><expressions>
<childrenScopes: {{ childScope | <childScope> }}>
<indentation>End Sub{Environment.NewLine}";
        }

        /// <summary>
        /// VB has no bare block statement, so "With True ... End With" serves as one: locals
        /// declared with Dim inside it are scoped to that block, which keeps a child's declarations
        /// out of its parent.
        /// </summary>
        protected override string ChildrenScopeTemplate()
        {
            return @"<indentation>With True<variables><expressions>
<childrenScopes: { childScope | <childScope> }>
<indentation>End With" + Environment.NewLine;
        }

        /// <summary>
        /// Besides the assembly that defines System.Object, the System assembly is always
        /// referenced.
        /// </summary>
        protected override IEnumerable<string> MandatoryAssemblies => new[] { typeof(object).Assembly.GetName().Name, "System" };

        public override ExpressionLanguage ExpressionLanguage => ExpressionLanguage.VisualBasic;

        /// <summary>
        /// Flat overload; the compilation is returned without being emitted.
        /// </summary>
        public override Compilation Compile(IEnumerable<string> expressionTexts, IEnumerable<string> namespaces, IEnumerable<string> assemblyNames, IEnumerable<IVariableModel> variables)
        {
            var tree = VisualBasicSyntaxTree.ParseText(CreateProgram(expressionTexts, namespaces, variables));
            // Option Strict Off accepts implicit narrowing conversions, Option Infer lets "Dim
            // tempN = expr" take the expression's type, and Option Explicit makes any undeclared
            // name an error. The VB runtime is embedded, so no separate Microsoft.VisualBasic
            // reference is needed, and overflow checking is on.
            var options = new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary,
                                                            scriptClassName: "Script",
                                                            optionStrict: OptionStrict.Off,
                                                            optionInfer: true,
                                                            optionExplicit: true,
                                                            optionCompareText: false,
                                                            embedVbCoreRuntime: true,
                                                            optimizationLevel: OptimizationLevel.Release,
                                                            checkOverflow: true)
                                                            .WithAssemblyIdentityComparer(DesktopAssemblyIdentityComparer.Default);
            var compilation = VisualBasicCompilation.Create("ExpressionValidation")
                                                    .WithOptions(options)
                                                    .AddReferences(GetAssemblies(assemblyNames))
                                                    .AddSyntaxTrees(tree);
            return compilation;
        }

        /// <summary>
        /// Scoped overload, with the same options and references as the flat one.
        /// </summary>
        public override Compilation Compile(IEnumerable<ExpressionsInScope> rootExpressions, IEnumerable<string> namespaces, IEnumerable<string> assemblyNames)
        {
            var tree = VisualBasicSyntaxTree.ParseText(CreateProgram(rootExpressions, namespaces));
            var options = new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary,
                                                            scriptClassName: "Script",
                                                            optionStrict: OptionStrict.Off,
                                                            optionInfer: true,
                                                            optionExplicit: true,
                                                            optionCompareText: false,
                                                            embedVbCoreRuntime: true,
                                                            optimizationLevel: OptimizationLevel.Release,
                                                            checkOverflow: true)
                                                            .WithAssemblyIdentityComparer(DesktopAssemblyIdentityComparer.Default);
            var compilation = VisualBasicCompilation.Create("ExpressionValidation")
                                                    .WithOptions(options)
                                                    .AddReferences(GetAssemblies(assemblyNames))
                                                    .AddSyntaxTrees(tree);
            return compilation;
        }

        protected override string GetVariablesAsString(IEnumerable<IVariableModel> variables, int indendation = 0)
        {
            var variablesBuilder = new StringBuilder();

            // The leading newline moves the first declaration off the template line it is spliced
            // into, such as the Sub header; empty input adds nothing.
            if (variables.Any())
            {
                variablesBuilder.AppendLine();
            }

            foreach (var variable in variables)
            {
                // Uses Name when the variable also implements IMemberModelInternal and that Name
                // is non-null; otherwise it uses DisplayName.
                var variableName = (variable as IMemberModelInternal)?.Name ?? variable.DisplayName;
                var variableType = variable.Type.GetTypeSafe().GetFriendlyTypeName(ExpressionLanguage.VisualBasic);
                // No initializer is needed because VB gives every Dim local its type's default
                // value; for example, "Dim total As Integer" starts at 0.
                variablesBuilder.AppendLine($"{GetIndendation(indendation)}Dim {variableName} As {variableType} ");
            }

            return variablesBuilder.ToString();
        }

        protected override string GetExpressionsString(IEnumerable<string> expressions, int indendation = 0)
        {
            var expressionsBuilder = new StringBuilder();

            if (expressions.Any())
            {
                expressionsBuilder.AppendLine();
            }

            foreach (var expression in expressions)
            {
                // Each temp's type is inferred from its expression because Option Infer is on;
                // with the counter at 2, "a & b" renders as "Dim temp2 = a & b". The shared
                // counter keeps temp names unique across nested With blocks.
                expressionsBuilder.AppendLine($"{GetIndendation(indendation)}Dim temp{NextTempIndex()} = {expression}");
            }

            return expressionsBuilder.ToString();
        }
    }
}
