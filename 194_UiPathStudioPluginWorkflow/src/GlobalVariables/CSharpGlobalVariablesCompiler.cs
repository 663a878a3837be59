/*
 * Turns global variable definitions into C# source for two static classes and builds a C# library
 * compilation from them. GetSyntaxTrees splits the definitions by their Constant flag. For each
 * group it fills a template's members and properties placeholders with text from
 * CreateMembersDefinition and one of the property builders, then parses the result. Every backing
 * field is the variable name with a leading underscore, and every property uses the bare name, so
 * the member and property builders must keep that naming in step. The base class's Run calls
 * GetSyntaxTrees first and then passes the trees to CreateCompilation.
 */
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.IO.Abstractions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Project;
using UiPath.Project.Extensions;
using UiPath.Shared;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Workflow.Shared.GlobalVariables;

namespace UiPath.Studio.Plugin.Workflow.GlobalVariables
{
    /// <summary>
    /// C# flavour of the compiler; the base class drives the build, and this class supplies the
    /// source text and the compilation options.
    /// </summary>
    internal class CSharpGlobalVariablesCompiler : GlobalVariablesCompiler
    {
        /// <summary>
        /// The &lt;members&gt; and &lt;properties&gt; placeholders are filled by GetSyntaxTrees;
        /// the event is private, so outside code can listen only through
        /// SubscribeToPropertyChanged. The template engine reads '&lt;' as the start of a
        /// placeholder, so the generic brackets of the code are escaped (\&lt;).
        /// </summary>
        protected override string GlobalVariablesTemplate => @"using System;
namespace GlobalVariablesNamespace
{
    public static class GlobalVariables
    {
        private delegate void PropertyChangedHandler(string propertyName, object propertyValue);
        private static event PropertyChangedHandler PropertyChanged;

		<members>

		<properties>

        internal static bool SetIfChanged\<T>(T value, ref T newValue)
        {
            if (!System.Collections.Generic.EqualityComparer\<T>.Default.Equals(value, newValue))
            {
                newValue = value;
                return true;
            }
            return false;
        }

        internal static void SubscribeToPropertyChanged(Action\<string, object> callback)
        {
            PropertyChanged += (name, value) => { callback(name, value); };
        }
    }
}";

        /// <summary>
        /// Constants get no event and no SetIfChanged helper, because their properties are built
        /// without setters.
        /// </summary>
        protected override string GlobalConstantsTemplate => @"using System;
namespace GlobalConstantsNamespace
{
    public static class GlobalConstants
    {
		<members>

		<properties>
    }
}";

        public CSharpGlobalVariablesCompiler(IFileSystem fileSystem, IAssemblyContainer assemblyContainer) : base(fileSystem, assemblyContainer) { }

        /// <summary>
        /// Always returns exactly two trees, even when a group is empty; an empty group still
        /// renders a valid class with no members.
        /// </summary>
        protected override IEnumerable<SyntaxTree> GetSyntaxTrees(IEnumerable<GlobalVariableDefinition> globalVariables)
        {
            // Materialised once because the same filtered sequence is walked by both the member
            // builder and the property builder.
            var globals = globalVariables.Where(v => !v.Constant)
                                         .ToArray();
            var globalsStringTemplate = new StringTemplate(GlobalVariablesTemplate);
            var globalsVariablesMembersDefinition = CreateMembersDefinition(globals);
            var globalsVariablesPropertiesDefinition = CreatePropertiesDefinition_GetSet(globals);
            globalsStringTemplate.Add("members", globalsVariablesMembersDefinition);
            globalsStringTemplate.Add("properties", globalsVariablesPropertiesDefinition);
            // ParseText does not throw on bad syntax, such as an invalid Expression; the errors
            // surface only as diagnostics when Run emits, and Run then returns false.
            var globalsSyntaxTree = CSharpSyntaxTree.ParseText(globalsStringTemplate.Render());

            var globalConstants = globalVariables.Where(v => v.Constant)
                                                 .ToArray();
            var globalConstantsStringTemplate = new StringTemplate(GlobalConstantsTemplate);
            var globalConstantsMembersDefinition = CreateMembersDefinition(globalConstants);
            var globalConstantsPropertiesDefinition = CreatePropertiesDefinition_Get(globalConstants);
            globalConstantsStringTemplate.Add("members", globalConstantsMembersDefinition);
            globalConstantsStringTemplate.Add("properties", globalConstantsPropertiesDefinition);
            var globalConstantsSyntaxTree = CSharpSyntaxTree.ParseText(globalConstantsStringTemplate.Render());

            return new[] { globalsSyntaxTree, globalConstantsSyntaxTree };
        }

        /// <summary>
        /// Builds one read/write property per variable. The setter writes the backing field and
        /// raises PropertyChanged only when SetIfChanged finds the value different. For example,
        /// setting Count from 3 to 3 raises nothing, while setting it from 3 to 4 raises ("Count",
        /// 4). The doubled braces in the interpolated verbatim string render as single braces in
        /// the generated code.
        /// </summary>
        private static string CreatePropertiesDefinition_GetSet(IEnumerable<GlobalVariableDefinition> globalVariables)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var globalVariable in globalVariables)
            {
                stringBuilder.AppendLine($@"public static {GetTypeFullName(globalVariable, ExpressionLanguage.CSharp)} {globalVariable.Name}
                                    {{
                                        get => _{globalVariable.Name};
                                        set
                                        {{
                                        if (SetIfChanged(value, ref _{globalVariable.Name}))
                                                                PropertyChanged?.Invoke(nameof({globalVariable.Name}), value);
                                        }}
                                    }}");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Builds a getter-only property over each constant's backing field, so generated code can
        /// read a constant but never assign it.
        /// </summary>
        private static string CreatePropertiesDefinition_Get(IEnumerable<GlobalVariableDefinition> globalConstants)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var globalConstant in globalConstants)
            {
                stringBuilder.AppendLine($@"public static {GetTypeFullName(globalConstant, ExpressionLanguage.CSharp)} {globalConstant.Name}
                                    {{
                                        get => _{globalConstant.Name};
                                    }}");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Emits one private static field per definition and picks its initializer from three
        /// cases. A null Expression gives default. A literal is converted from text at run time.
        /// Any other Expression is pasted in unchanged as C# code, so it must be valid C# that
        /// yields the field's type. For example, a non-literal variable Count with Expression 5
        /// produces a field _Count initialised with = 5;.
        /// </summary>
        private static string CreateMembersDefinition(IEnumerable<GlobalVariableDefinition> globalVariables)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var globalVariable in globalVariables)
            {
                var memberDefinition = "private static " + GetTypeFullName(globalVariable, ExpressionLanguage.CSharp) + " _" + globalVariable.Name;
                if (globalVariable.Expression != null)
                {
                    if (globalVariable.IsLiteral)
                    {
                        // A literal is stored as text and turned into the typed value at run time
                        // by the type's TypeConverter; the text is emitted as an escaped C# string
                        // literal, so quotes and backslashes inside it are kept as written.
                        memberDefinition += $" = ({GetTypeFullName(globalVariable, ExpressionLanguage.CSharp)}) System.ComponentModel.TypeDescriptor.GetConverter(typeof({GetTypeFullName(globalVariable, ExpressionLanguage.CSharp)}))?.ConvertFromString({SymbolDisplay.FormatLiteral(globalVariable.Expression, true)});";
                    }
                    else
                    {
                        // The expression text goes in verbatim, and the closing semicolon is added
                        // here.
                        memberDefinition += " = " + globalVariable.Expression + ";";
                    }
                }
                else
                {
                    // With no expression the field starts as default, which is null for reference
                    // types and zero for numeric types.
                    memberDefinition += " = default;";
                }
                
                stringBuilder.AppendLine(memberDefinition);
            }

            return stringBuilder.ToString();
        }
        

        /// <summary>
        /// Builds a release-optimised DLL compilation; the references come from the base class, so
        /// the core library and the activity assemblies are both visible to the generated code.
        /// </summary>
        protected override Compilation CreateCompilation(string assemblyName,
            IEnumerable<SyntaxTree> syntaxTrees,
            IEnumerable<Assembly> dependencies)
        {
            var metadataReferences = GetMetadataReferences(dependencies);

            CSharpCompilationOptions compilationOptions = new CSharpCompilationOptions(
                               OutputKind.DynamicallyLinkedLibrary,                                                                                                   
                               optimizationLevel: OptimizationLevel.Release);

            return CSharpCompilation.Create(assemblyName, syntaxTrees, metadataReferences,
                compilationOptions);
        }
    }
}
