/*
 * Classification type provider contract that adds a separate KeywordControl type for control-flow
 * keywords.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Classifiers.Interfaces;

internal interface IExtendedDotNetClassificationTypeProvider : IDotNetClassificationTypeProvider
{
    IClassificationType KeywordControl { get; }
}
