/*
 * Rewrites a SequenceX activity's model as a plain Sequence. When one of its variables holds a
 * workbook quick handle whose default value names a workbook path, an Excel application card with
 * that path is prepended to the sequence's activities. The path is read from the variable's
 * default value, serialized as a parameter model, by matching a workbookPath assignment written
 * with = or :=.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Visitors;

internal class SequenceXVisitor : ISequenceXVisitor
{
    private static readonly string WorkbookPathPropertyName = "WorkbookPath";
    private static readonly string WorkbookQuickHandleDefaultVarName = "Notes";
    private static readonly string WorkbookQuickHandleTypeName = "UiPath.Excel.IWorkbookQuickHandle";
    /// <summary>
    /// Case-insensitive; group 1 captures the quoted text, so workbookPath := "Book1.xlsx" yields
    /// Book1.xlsx.
    /// </summary>
    private static readonly Regex WorkbookPathRegex = new Regex(
        @"\bworkbookPath\s*(?:(?:\:=)|=)\s*""([^""]*)""",
        RegexOptions.Compiled | RegexOptions.IgnoreCase
    );

    public async Task VisitAsync(Activity activity, ActivityModel result, LMYamlSerializerContext context)
    {
        if (activity.GetType().FullName != SerializerUtils.SequenceXActivityTypeName) return;

        var workbookPath = await FindWorkbookPathAsync(activity, context);
        // The card is added only when a path was found and the model already has an Activities
        // parameter.
        if (!string.IsNullOrEmpty(workbookPath) && result.Params.TryGetValue(key: "Activities",
                out var activitiesParam))
        {
            var activitiesParamList = (ParameterListModel)activitiesParam;
            // Prepend keeps the existing activities in their order after the new card;
            // ToEnumerable turns the async sequence back into a lazy sequence that is evaluated
            // when it is read.
            activitiesParamList.Values = activitiesParamList.Values
                .ToAsyncEnumerable()
                .Prepend(new ActivityModel
                {
                    Type = SerializerUtils.ExcelApplicationCardTypeName,
                    Params = new Dictionary<string, ParameterModel>
                    {
                        { WorkbookPathPropertyName, new StringLiteralModel { Value = workbookPath } }
                    }
                })
                .ToEnumerable();
        }

        // The type is replaced even when no card was added, so every SequenceX model comes out as
        // a Sequence.
        result.Type =
            SerializerUtils.GetClosedGenericTypeName(typeof(Sequence), false);
    }

    private static async Task<string> FindWorkbookPathAsync(Activity activity, LMYamlSerializerContext context)
    {
        var workbookQuickHandleVars = ((Collection<Variable>)activity.GetType().GetProperty(name: "Variables")
                .GetValue(activity))
            .Where(@var => @var.Type.FullName == WorkbookQuickHandleTypeName);

        Variable wbQuickHandleVar = null;
        // With more than one workbook handle, only the one named Notes is used; none is used if
        // none has that name.
        if (workbookQuickHandleVars.Count() > 1)
        {
            wbQuickHandleVar =
                workbookQuickHandleVars.FirstOrDefault(@var => @var.Name == WorkbookQuickHandleDefaultVarName);
        }
        else if (workbookQuickHandleVars.Any())
        {
            wbQuickHandleVar = workbookQuickHandleVars.First();
        }

        if (wbQuickHandleVar != null)
        {
            var wbQuickHandleInit = (await SerializerUtils.ConvertToParamModelAsync(
                wbQuickHandleVar.Default, context)).Value;
            if (WorkbookPathRegex.IsMatch(wbQuickHandleInit))
                return WorkbookPathRegex.Match(wbQuickHandleInit).Groups[1].Value;
        }

        return "";
    }
}
