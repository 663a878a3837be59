/*
 * Registers workbook resources of type IWorkbookQuickHandle and hands out action handlers for
 * them. The four names in Actions are the ones GetActionDisplayName labels and CreateActionHandler
 * accepts. New and Edit share the edit handler, while Open and OpenLocation need an existing
 * definition. ConstructorDefinition describes how a resource becomes a WorkbookQuickHandle
 * constructor call.
 */
using System;
using System.Collections.Generic;
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services;

namespace UiPath.Excel.Activities.Design.Business.ProjectResources;

internal class ExcelBusinessResourceFactory : ExpressionResourceActionFactory
{
    public override Type Type => typeof(IWorkbookQuickHandle);

    /// <summary>
    /// Names the service that the edit handler resolves when renaming a resource.
    /// </summary>
    public override string[] RequiredServices { get; } = new string[1] { "ExpressionResourceServiceBase" };


    public override bool? IsAvailable()
    {
        return true;
    }

    /// <summary>
    /// Action types not listed get a null display name.
    /// </summary>
    public override string GetActionDisplayName(string actionType)
    {
        return actionType switch
        {
            "New" => UiPath_Excel_Activities_Design.ExcelResource_Action_New,
            "Open" => UiPath_Excel_Activities_Design.ExcelResource_Action_Open,
            "OpenLocation" => UiPath_Excel_Activities_Design.ExcelResource_Action_OpenLocation,
            "Edit" => UiPath_Excel_Activities_Design.ExcelResource_Action_Edit,
            _ => null,
        };
    }

    public override ResourceActionHandler CreateActionHandler(string actionType, string workflowId, ResourceDefinition resourceDefinition)
    {
        switch (actionType)
        {
            case "Open":
                // Open and OpenLocation with no definition break out to the final null. A
                // definition of another type reaches the handler as null through the as cast.
                if (resourceDefinition == null)
                {
                    break;
                }
                return new ExcelBusinessResourceOpenAction(resourceDefinition as ExpressionResourceDefinition);
            case "OpenLocation":
                if (resourceDefinition == null)
                {
                    break;
                }
                return new ExcelBusinessResourceOpenLocationAction(resourceDefinition as ExpressionResourceDefinition);
            default:
                return null;
            // A null definition, as with New, makes the edit handler build a fresh resource.
            case "New":
            case "Edit":
                return new ExcelBusinessResourceEditAction(resourceDefinition as ExpressionResourceDefinition, workflowId);
        }
        return null;
    }

    /// <summary>
    /// Nine pairs, each linking an option name to a WorkbookQuickHandle constructor argument. Most
    /// differ only in casing, but Path maps to workbookPath and ReadFormatting maps to formatting.
    /// </summary>
    public override TypeConstructorDefinition ConstructorDefinition { get; } = new TypeConstructorDefinition
    {
        ConstructorName = "WorkbookQuickHandle",
        ConstructorArgumentsMap = new KeyValuePair<string, string>[9]
        {
            new KeyValuePair<string, string>("Path", "workbookPath"),
            new KeyValuePair<string, string>("Password", "password"),
            new KeyValuePair<string, string>("Visible", "visible"),
            new KeyValuePair<string, string>("AutoSave", "autoSave"),
            new KeyValuePair<string, string>("CreateNew", "createNew"),
            new KeyValuePair<string, string>("EditPassword", "editPassword"),
            new KeyValuePair<string, string>("ReadOnly", "readOnly"),
            new KeyValuePair<string, string>("IsWorkspace", "isWorkspace"),
            new KeyValuePair<string, string>("ReadFormatting", "formatting")
        }
    };

    public override string IconBrushUri { get; } = ExcelIconsMapper.GetUriForIcon("ExcelApplicationCardIcon");


    public override string[] Actions { get; } = new string[4] { "New", "Open", "OpenLocation", "Edit" };

}
