/*
 * Central read-only definitions that the workflow project code uses to refer to Excel business
 * types. They cover a tokenizable description of the workbook handle with its constructor argument
 * map, workflow type definitions for the workbook, the business sequence and the workbook card,
 * and the bindings variable. The business sequence type is resolved from its text name once, on
 * first use, and the cached result serves every later call.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Project
{
    internal static class BusinessProjectConstants
    {
        /// <summary>
        /// Same key as the AutoSave entry in the constructor argument map of
        /// WorkbookTypeInfoDefinition below.
        /// </summary>
        public const string WorkbookCardSaveProperty = "AutoSave";
        /// <summary>
        /// Expression-bodied, so each read builds a fresh instance with a fresh array, and a caller
        /// changing its copy does not affect other callers. Each of the eight pairs maps a key
        /// (left) to a constructor argument name (right).
        /// </summary>
        public static TokenizableTypeInfo WorkbookTypeInfoDefinition => new TokenizableTypeInfo
        {
            TypeName = "UiPath.Excel.IWorkbookQuickHandle, UiPath.Excel.Activities",
            ConstructorName = "WorkbookQuickHandle",
            ConstructorArgumentsMap = new[]
            {
                new KeyValuePair<string, string>("FilePath", "workbookPath"),
                new KeyValuePair<string, string>("AccessPassword", "password"),
                new KeyValuePair<string, string>("OpenExcelAtRuntime", "visible"),
                new KeyValuePair<string, string>("AutoSave", "autoSave"),
                new KeyValuePair<string, string>("CreateNewFile", "createNew"),
                new KeyValuePair<string, string>("EditPassword", "editPassword"),
                new KeyValuePair<string, string>("IsReadOnly", "readOnly"),
                new KeyValuePair<string, string>("IsWorkspace", "isWorkspace")
            }
        };

        /// <summary>
        /// The lambda runs on the first Value access, after all static initializers have finished,
        /// so BusinessSequenceType is already set even though it is declared further down.
        /// Type.GetType returns null when the assembly-qualified name cannot be resolved, and Lazy
        /// caches that null like any other result.
        /// </summary>
        private static Lazy<Type> _businesSequenceType = new Lazy<Type>(
            () => Type.GetType(BusinessSequenceType.TypeAsText));

        /// <summary>
        /// Every call returns the same cached Type, or the same null.
        /// </summary>
        public static Type GetBusinessSequenceType()
        {
            return _businesSequenceType.Value;
        }

        /// <summary>
        /// Workflow variable that holds a bindings repository, created from the default value
        /// expression when the variable is initialized.
        /// </summary>
        public static readonly WorkflowVariableDefinition
            BindingsVariable = new WorkflowVariableDefinition()
            {
                // Do not add dot in Name. MS Expression Editor identifies the variables by name, no matter the scope.
                // Therefore, when opening an expression containing a name between two dots (e.g. ".Saved."),
                // the Expression Editor would come to the cropped name (in this example, "Saved") searching for the
                // variable with the name that contains dots.
                Name = "Saved",
                DefaultValueExpression = "new UiPath.Activities.System.Binding.BindingsRepository()",
                TypeNamespace = "UiPath.Activities.System.Binding",
                TypeName = "BindingsRepository",
                TypeAssembly = "UiPath.System.Activities"
            };

        /// <summary>
        /// Type definitions are given as namespace, type name and assembly, so a type can be named
        /// without loading its assembly.
        /// </summary>
        public static readonly WorkflowTypeDefinition
            WorkbookType = new WorkflowTypeDefinition
            {
                TypeNamespace = "UiPath.Excel",
                TypeName = "IWorkbookQuickHandle",
                TypeAssembly = "UiPath.Excel.Activities"
            };

        public static readonly WorkflowTypeDefinition
            BusinessSequenceType = new WorkflowTypeDefinition
            {
                TypeNamespace = "UiPath.Excel.Activities.Business",
                TypeName = "SequenceX",
                TypeAssembly = "UiPath.Excel.Activities"
            };

        public static readonly WorkflowTypeDefinition
           WorkbookCardType = new WorkflowTypeDefinition
           {
               TypeNamespace = "UiPath.Excel.Activities.Business",
               TypeName = "ExcelApplicationCard",
               TypeAssembly = "UiPath.Excel.Activities"
           };
    }
}
