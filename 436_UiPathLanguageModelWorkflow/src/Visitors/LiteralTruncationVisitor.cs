/*
 * Shortens long string literals in a serialized activity model when truncation is enabled. The
 * activity currently being worked on and activities whose ids are listed as ignored are left as
 * they are. The walk descends through nested activity models, object models and parameter lists,
 * and replaces each over-long literal's value in place.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Visitors;

internal class LiteralTruncationVisitor : ILiteralTruncationVisitor
{
    private readonly SerializationOptions _options;

    public LiteralTruncationVisitor(SerializationOptions options)
    {
        _options = options;
    }

    public async Task VisitAsync(Activity activity, ActivityModel result, LMYamlSerializerContext context)
    {
        if (result.CurrentActivity == true || _options.TruncateIgnoredIds.Contains(activity.Id))
        {
            return;
        }

        TruncateLiterals(result.Params);
    }

    private void TruncateLiterals(IDictionary<string, ParameterModel> paramBag)
    {
        foreach (var parameter in paramBag.Values)
        {
            switch (parameter)
            {
                case ActivityModel model:
                    // The activity being worked on keeps its full literals, also when nested.
                    if (model.CurrentActivity != true)
                    {
                        TruncateLiterals(model.Params);
                    }
                    break;
                case ObjectModel model:
                    TruncateLiterals(model.Properties);
                    break;
                case ParameterListModel model:
                    // Only string literals held directly in the list are shortened; activity or
                    // object models inside a list are not walked.
                    foreach (var literal in model.Values.OfType<StringLiteralModel>())
                    {
                        TruncateStringLiteralModel(literal);
                    }
                    break;
                case StringLiteralModel model:
                    TruncateStringLiteralModel(model);
                    break;
            }
        }
    }

    private void TruncateStringLiteralModel(StringLiteralModel literalModel)
    {
        var val = literalModel.Value;
        if (!_options.Truncate || val.Length <= _options.TruncateLength)
            return;
        // Example: with a length of 5, "abcdefgh" becomes "abcde...", three characters longer than
        // the limit; a value exactly at the limit is kept unchanged.
        val = val.Substring(0, _options.TruncateLength) + "...";
        literalModel.Value = val;
    }
}
