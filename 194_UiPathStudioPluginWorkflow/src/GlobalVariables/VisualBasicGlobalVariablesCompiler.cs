/*
 * Turns global variable definitions into Visual Basic source for two modules and builds a VB
 * library compilation from them. It follows the same flow as the C# compiler. GetSyntaxTrees
 * separates variables from constants, fills each template's members and properties placeholders,
 * and parses the rendered text with the VB parser. Backing fields carry a leading underscore and
 * properties use the bare name, so the member and property builders must agree on names. This type
 * is not registered in GlobalVariablesServiceRegistry, which maps the base type to the C#
 * compiler.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Shared;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Workflow.Shared.GlobalVariables;
using System.IO.Abstractions;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.GlobalVariables
{
    internal class VisualBasicGlobalVariablesCompiler : GlobalVariablesCompiler
    {
        public VisualBasicGlobalVariablesCompiler(IFileSystem fileSystem, IAssemblyContainer assemblyContainer) : base(fileSystem, assemblyContainer) { }

        /// <summary>
        /// A Module makes every member shared, so no Shared keyword is needed. VB writes generics
        /// as (Of T), so unlike the C# template nothing here needs escaping for the template
        /// engine. The event is private and is reached from outside only through
        /// SubscribeToPropertyChanged.
        /// </summary>
        protected override string GlobalVariablesTemplate => @"Imports System
Namespace GlobalVariablesNamespace
    Public Module GlobalVariables
        Private Delegate Sub PropertyChangedHandler(ByVal propertyName As String, ByVal propertyValue As Object)
        Private Event PropertyChanged As PropertyChangedHandler

		<members>

		<properties>

        Friend Function SetIfChanged(Of T)(ByVal value As T, ByRef newValue As T) As Boolean
            If Not System.Collections.Generic.EqualityComparer(Of T).Default.Equals(value, newValue) Then
                newValue = value
                Return True
            End If

            Return False
        End Function

        Friend Sub SubscribeToPropertyChanged(ByVal callback As Action(Of String, Object))
            AddHandler PropertyChanged, Sub(name, value)
                                            callback(name, value)
                                        End Sub
        End Sub
    End Module
End Namespace
";

        /// <summary>
        /// The constants module has no event and no SetIfChanged, because its properties are
        /// generated read-only.
        /// </summary>
        protected override string GlobalConstantsTemplate => @"Imports System
Namespace GlobalConstantsNamespace
    Public Module GlobalConstants
		<members>

		<properties>
    End Module
End Namespace
";

        /// <summary>
        /// embedVbCoreRuntime embeds the VB runtime helpers into the output, so the generated
        /// assembly needs no separate Microsoft.VisualBasic reference for them.
        /// </summary>
        protected override Compilation CreateCompilation(string assemblyName,
            IEnumerable<SyntaxTree> syntaxTrees,
            IEnumerable<Assembly> dependencies)
        {
            var metadataReferences = GetMetadataReferences(dependencies);
            VisualBasicCompilationOptions compilationOptions =
                new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary,
                    embedVbCoreRuntime: true,
                    optimizationLevel: OptimizationLevel.Release);
            return VisualBasicCompilation.Create(assemblyName, syntaxTrees, metadataReferences,
                compilationOptions);
        }

        /// <summary>
        /// Always returns two trees, the variables module first and then the constants module, even
        /// when either group is empty.
        /// </summary>
        protected override IEnumerable<SyntaxTree> GetSyntaxTrees(IEnumerable<GlobalVariableDefinition> globalVariables)
        {
            // Materialised once because the member builder and the property builder each walk the
            // same filtered set.
            var globals = globalVariables.Where(v => !v.Constant)
                                         .ToArray();
            var globalsStringTemplate = new StringTemplate(GlobalVariablesTemplate);
            var globalsVariablesMembersDefinition = CreateMembersDefinition(globals);
            var globalsVariablesPropertiesDefinition = CreatePropertiesDefinition_GetSet(globals);
            globalsStringTemplate.Add("members", globalsVariablesMembersDefinition);
            globalsStringTemplate.Add("properties", globalsVariablesPropertiesDefinition);
            // Syntax errors are not thrown here; they become diagnostics, and Run fails when it
            // emits.
            var globalsSyntaxTree = VisualBasicSyntaxTree.ParseText(globalsStringTemplate.Render());

            var globalConstants = globalVariables.Where(v => v.Constant)
                                                 .ToArray();
            var globalConstantsStringTemplate = new StringTemplate(GlobalConstantsTemplate);
            var globalConstantsMembersDefinition = CreateMembersDefinition(globalConstants);
            var globalConstantsPropertiesDefinition = CreatePropertiesDefinition_Get(globalConstants);
            globalConstantsStringTemplate.Add("members", globalConstantsMembersDefinition);
            globalConstantsStringTemplate.Add("properties", globalConstantsPropertiesDefinition);
            var globalConstantsSyntaxTree = VisualBasicSyntaxTree.ParseText(globalConstantsStringTemplate.Render());

            return new[] { globalsSyntaxTree, globalConstantsSyntaxTree };
        }

        /// <summary>
        /// Emits one Private field per definition and picks its initializer the same way as the C#
        /// version. A null Expression gives Nothing. A literal is converted from text at run time.
        /// Any other Expression is inserted unchanged, so it must be valid VB for the field's type.
        /// For example, a non-literal Count with Expression 5 yields Private _Count as &lt;type&gt;
        /// = 5.
        /// </summary>
        private static string CreateMembersDefinition(IEnumerable<GlobalVariableDefinition> globalVariables)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var globalVariable in globalVariables)
            {
                var memberDefinition = $"Private _{globalVariable.Name} as " +
                                       $"{GetTypeFullName(globalVariable, ExpressionLanguage.VisualBasic)}";
                if (globalVariable.Expression != null)
                {
                    if (globalVariable.IsLiteral)
                    {
                        // A literal is converted at run time by the type's TypeConverter and then
                        // CType; its text is quoted with each double quote doubled, as VB requires
                        // inside a string.
                        var literalText = globalVariable.Expression.Replace("\"", "\"\"");
                        memberDefinition += $" = CType(System.ComponentModel.TypeDescriptor.GetConverter(GetType({GetTypeFullName(globalVariable, ExpressionLanguage.VisualBasic)}))?.ConvertFromString(\"{literalText}\"), {GetTypeFullName(globalVariable, ExpressionLanguage.VisualBasic)})";
                    }
                    else
                    {
                        // The expression is pasted verbatim; VB needs no terminator, so nothing is
                        // appended.
                        memberDefinition += $" = {globalVariable.Expression}";
                    }
                }
                else
                {
                    // Nothing in VB stands for the type's default value, so value types start at
                    // zero rather than null.
                    memberDefinition += " = Nothing";
                }
                
                stringBuilder.AppendLine(memberDefinition);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Builds a read/write property per variable. The field is passed to SetIfChanged, whose
        /// ByRef parameter lets it update the field directly, and PropertyChanged is raised only
        /// when the value actually changed. For example, setting Count from 3 to 4 raises ("Count",
        /// 4), while setting 4 again raises nothing.
        /// </summary>
        private static string CreatePropertiesDefinition_GetSet(IEnumerable<GlobalVariableDefinition> globalVariables)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var globalVariable in globalVariables)
            {
                var propertyType = GetTypeFullName(globalVariable, ExpressionLanguage.VisualBasic);
                stringBuilder.AppendLine($@"Public Property {globalVariable.Name} as {propertyType}
                                        Get
                                            Return _{globalVariable.Name}
                                        End Get
                                        Set(ByVal value as {propertyType})
                                            If (SetIfChanged(value, _{globalVariable.Name})) Then
                                                RaiseEvent PropertyChanged(nameof({globalVariable.Name}), value)
                                            End If
                                        End Set
                                    End Property");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Constants become ReadOnly properties over their backing fields, so generated code can
        /// read them but never assign them.
        /// </summary>
        private static string CreatePropertiesDefinition_Get(IEnumerable<GlobalVariableDefinition> globalConstants)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var globalConstant in globalConstants)
            {
                var propertyType = GetTypeFullName(globalConstant, ExpressionLanguage.VisualBasic);
                stringBuilder.AppendLine($@"Public ReadOnly Property {globalConstant.Name} as {propertyType}
                                        Get
                                            Return _{globalConstant.Name}
                                        End Get
                                    End Property");
            }

            return stringBuilder.ToString();
        }
    }
}
