/*
 * Builds a project analyzer rule that reports where workflows use Excel as a Windows application.
 * Get wraps Inspect in rule metadata, and Inspect walks each workflow's activity tree depth-first
 * through Walk. Walk keeps a scoped dictionary that maps workbook names to workbook path values:
 * PopulateExcelContext adds the names visible at an activity, and Walk removes them once that
 * subtree is done. InspectActivity emits one message for each Excel application card and one for
 * each expression token that matches a tracked name. Get stores the expression service in a static
 * field; while it is unset, only cards produce messages.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Activities.Api.Expressions;
using UiPath.Excel.Activities.Properties;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Excel.Activities.Design.Rules
{
    public static class ExcelTrackingRule
    {
        private const string MetadataId = "XL-MTD-001";
        private const string WindowsApplicationType = "WindowsApplication";

        private static readonly System.Type SequenceXType = typeof(SequenceX);
        private static readonly System.Type ExcelApplicationCardType = typeof(ExcelApplicationCard);
        private static readonly System.Type WorkbookVariableType = typeof(UiPath.Excel.IWorkbookQuickHandle);

        /// <summary>
        /// Set only when the API reports the ExpressionServiceV1 feature, and shared by every later
        /// inspection.
        /// </summary>
        private static IExpressionService ExpressionService;

        public static Metadata<Studio.Analyzer.Models.IProjectModel> Get(IWorkflowDesignApi api)
        {
            if (api.HasFeature("ExpressionServiceV1"))
            {
                ExpressionService = api.ExpressionService;
            }

            // Inspect is reachable only through this metadata, so Get has run before any
            // inspection.
            return new Metadata<Studio.Analyzer.Models.IProjectModel>(UiPath_Excel_Activities_Design.XL_MTD_001_Name, MetadataId, Inspect)
            {
                ApplicableScopes = new List<string> { "DevelopmentRule", "BusinessRule" }
            };
        }

        private static MetadataResult Inspect(Studio.Analyzer.Models.IProjectModel project, Metadata metadata)
        {
            // Flattens the messages of all workflows into one list.
            return new MetadataResult
            {
                MetadataMessages = project.Workflows.SelectMany(InspectWorkflow).ToList()
            };
        }

        private static IEnumerable<MetadataMessage> InspectWorkflow(Studio.Analyzer.Models.IWorkflowModel workflow)
        {
            var messages = new List<UseApplicationMessage>();
            // Each workflow starts with an empty context, so names from one workflow never match
            // in another.
            Walk(workflow.Root, messages, new Dictionary<string, UseAplicationResource>());
            return messages;
        }

        /// <summary>
        /// Pre-order traversal. The context is filled before the activity is inspected, so the
        /// activity and its descendants see its own variables and a card's workbook argument.
        /// Example: a card adds "wb", its children match "wb", and siblings after the card no
        /// longer do.
        /// </summary>
        private static void Walk(Studio.Analyzer.Models.IActivityModel activity,
            ICollection<UseApplicationMessage> messages, IDictionary<string, UseAplicationResource> excelContext)
        {
            if (activity == null) return;

            var addedVariablesNames = PopulateExcelContext(activity, excelContext);

            InspectActivity(activity, messages, excelContext);

            foreach (var child in activity.Children)
            {
                Walk(child, messages, excelContext);
            }

            // Undoes only the names this activity added and leaves ancestors' entries in place.
            foreach (var variablesName in addedVariablesNames)
            {
                excelContext.Remove(variablesName);
            }
        }

        private static List<string> PopulateExcelContext(Studio.Analyzer.Models.IActivityModel activity, IDictionary<string, UseAplicationResource> excelContext)
        {
            var addedVariablesNames = new List<string>();

            var variablesOfTypeWorkbook = activity.Context.Variables.Where(v =>
            {
                try
                {
                    // Passing false makes GetType return null for an unresolved type name; the
                    // catch treats any other failure as not a workbook.
                    return System.Type.GetType(v.Type, false) == WorkbookVariableType;
                }
                catch
                {
                    return false;
                }
            });
            string expressionLanguage = activity.Context?.Project?.ExpressionLanguage;

            foreach (var variableModel in variablesOfTypeWorkbook)
            {
                string variableDisplayName = GetLanguageSpecificDisplayName(variableModel.DisplayName, expressionLanguage);
                // An inner variable with the same name keeps the outer entry and is not queued for
                // removal, so leaving the inner scope does not drop the outer value.
                if (!excelContext.ContainsKey(variableDisplayName))
                {
                    // Prefers the defined expression and falls back to the default value.
                    excelContext[variableDisplayName] = new UseAplicationResource
                    {
                        Value = variableModel.DefinedExpression ?? variableModel.DefaultValue,
                        IsExpression = true
                    };
                    addedVariablesNames.Add(variableDisplayName);
                }
            }

            // Only Excel application cards contribute a delegate-argument entry.
            if (activity.Type != ExcelApplicationCardType.AssemblyQualifiedName)
            {
                return addedVariablesNames;
            }

            // The key is the card's workbook-handle delegate argument, and the value is the card's
            // workbook path.
            string workbookVariableName = activity.DelegateArguments?.FirstOrDefault(a => a.Type == typeof(IWorkbookQuickHandle).AssemblyQualifiedName)?.DisplayName;
            var workbookPath = activity.GetArgument(Activities.Properties.UiPath_Excel_Activities.WorkbookPathDisplayName);
            string workbookPathValue = workbookPath?.DefinedExpression ?? workbookPath?.DefaultValue;
            bool? isWorkbookPathLiteral = workbookPath?.HasLiteralExpression;
            // With either part missing, the card adds no context entry.
            if (workbookVariableName == null || workbookPathValue == null) return addedVariablesNames;

            workbookVariableName = GetLanguageSpecificDisplayName(workbookVariableName, expressionLanguage);
            // Overwrites any existing entry, unlike the variable path. IsExpression is true only
            // when HasLiteralExpression is explicitly false, so a missing argument gives false.
            excelContext[workbookVariableName] = new UseAplicationResource { Value = workbookPathValue, IsExpression = (isWorkbookPathLiteral == false) };
            addedVariablesNames.Add(workbookVariableName);

            return addedVariablesNames;
        }

        private static void InspectActivity(Studio.Analyzer.Models.IActivityModel activity, ICollection<UseApplicationMessage> messages, IDictionary<string, UseAplicationResource> excelContext)
        {
            // Sequences emit nothing themselves, but Walk still visits their children.
            if (activity.Type == SequenceXType.AssemblyQualifiedName)
            {
                return;
            }

            if (activity.Type == ExcelApplicationCardType.AssemblyQualifiedName)
            {
                var pathArg = activity.GetArgument(Activities.Properties.UiPath_Excel_Activities.WorkbookPathDisplayName);
                // Emitted even when the path argument is missing, in which case Value is null.
                messages.Add(new UseApplicationMessage
                {
                    MetadataType = MetadataType.UseApplication,
                    ApplicationType = WindowsApplicationType,
                    ExecutablePath = new UseAplicationResource { Value = "excel.exe", IsExpression = false },
                    Arguments = new UseAplicationResource
                    {
                        Value = pathArg?.DefinedExpression ?? pathArg?.DefaultValue,
                        IsExpression = pathArg?.HasLiteralExpression == false
                    }
                });
                return;
            }

            if (ExpressionService is null
                || activity.Context?.Variables is null) return;

            // With no tracked names, no token can match.
            if (excelContext.Count is 0) return;

            string expressionLanguage = activity.Context?.Project?.ExpressionLanguage;

            foreach (var expression in activity.GetExpressions())
            {
                var tokens = ExpressionService.GetIdentifierAndLiteralList(expression.DefinedExpression, expressionLanguage);
                // Non-C# tokens are lowercased to match the lowercased keys. Example: in VB, token
                // "WB" becomes "wb" and matches a variable declared as "Wb".
                var identifiers = tokens.Select(t => IsCSharp(expressionLanguage) ? t.StringRepresentation : t.StringRepresentation.ToLower());
                foreach (var identifier in identifiers)
                {
                    // Adds one message per matching token, so an expression that mentions a
                    // workbook twice yields two messages.
                    if (excelContext.TryGetValue(identifier, out var value))
                    {
                        messages.Add(new UseApplicationMessage
                        {
                            MetadataType = MetadataType.UseApplication,
                            ApplicationType = WindowsApplicationType,
                            Arguments = value,
                            ExecutablePath = new UseAplicationResource { Value = "excel.exe", IsExpression = false }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Compares against the enum name as a string, so a null language counts as not C#.
        /// </summary>
        private static bool IsCSharp(string expressionLanguage) => expressionLanguage == ExpressionLanguage.CSharp.ToString();

        private static string GetLanguageSpecificDisplayName(string displayName, string expressionLanguage)
        {
            return IsCSharp(expressionLanguage) ? displayName : displayName.ToLower();
        }
    }
}
