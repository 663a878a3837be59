/*
 * Builds an analyzer rule that walks every workflow's activity tree and records one
 * runtime-application message for each activity of the PowerPoint scope type. Get registers
 * Inspect as the rule's callback. Inspect joins the per-workflow results from InspectWorkflow,
 * which fills a single list through recursive Walk calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UiPath.Presentations.Activities.Design.Properties;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Presentations.Activities.Design.Rules;

/// <summary>
/// Analyzer rule that reports the application started by the <see cref="PowerPointApplicationScope"/> activity.
/// </summary>
public static class PowerPointTrackingRule
{
    private const string MetadataId = "PP-MTD-001";
    private const string WindowsApplicationType = "WindowsApplication";

    /// <summary>
    /// Compared to activity.Type by exact string equality, so a match needs the full
    /// assembly-qualified name, version included.
    /// </summary>
    private static readonly string PowerPointCardType = typeof(PowerPointApplicationScope).AssemblyQualifiedName;

    public static Metadata<IProjectModel> Get()
    {
        return new Metadata<IProjectModel>(
            UiPath_Presentations_Activities_Design.PP_MTD_001_Name,
            MetadataId,
            Inspect)
        {
            ApplicableScopes = new List<string> { "DevelopmentRule", "BusinessRule" },
        };
    }

    private static MetadataResult Inspect(IProjectModel project, Metadata _)
    {
        return new MetadataResult
        {
            MetadataMessages = project.Workflows.SelectMany(InspectWorkflow).ToList(),
        };
    }

    private static IEnumerable<MetadataMessage> InspectWorkflow(IWorkflowModel workflow)
    {
        var messages = new List<UseApplicationMessage>();

        Walk(workflow.Root, messages);

        return messages;
    }

    /// <summary>
    /// Checks the parent before its children, so messages follow tree order. A null root produces
    /// no messages.
    /// </summary>
    private static void Walk(IActivityModel? activity, List<UseApplicationMessage> messages)
    {
        if (activity == null)
        {
            return;
        }

        InspectActivity(activity, messages);

        foreach (var child in activity.Children)
        {
            Walk(child, messages);
        }
    }

    private static void InspectActivity(IActivityModel activity, List<UseApplicationMessage> messages)
    {
        if (activity.Type != PowerPointCardType)
        {
            return;
        }

        // The path argument is found by its display name from the resources. If none matches, the
        // argument is null: Value becomes null and IsExpression is false, because null == false is
        // false.
        var presentationPathArgument = activity.Arguments.FirstOrDefault(a =>
            a.DisplayName == global::UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.PowerPointApplicationScope_PresentationPathDisplayName);

        // Value takes the defined expression and falls back to the default value. IsExpression is
        // true only when the argument exists and its expression is not literal.
        messages.Add(new UseApplicationMessage
        {
            MetadataType = MetadataType.RuntimeApplication,
            ApplicationType = WindowsApplicationType,
            ExecutablePath = new UseAplicationResource
            {
                Value = "powerpoint.exe",
                IsExpression = false,
            },
            Arguments = new UseAplicationResource
            {
                Value = presentationPathArgument?.DefinedExpression ?? presentationPathArgument?.DefaultValue,
                IsExpression = presentationPathArgument?.HasLiteralExpression == false,
            },
        });
    }
}
