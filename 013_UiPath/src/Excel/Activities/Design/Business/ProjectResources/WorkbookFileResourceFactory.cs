/*
 * Registers the workbook-file resource type, which describes a Workbook built through the
 * WorkbookFile constructor and requires the expression resource service. It offers New,
 * OpenLocation and Edit actions with localized names and maps each request to a handler. New and
 * Edit share the edit handler, and an OpenLocation handler is created only when a definition is
 * given. Unrecognized action types get null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Excel.Activities.Design.Business.ProjectResources;
using UiPath.Excel.Activities.Design.Services;

namespace UiPath.Excel.Activities.Design.Business.ProjectResources
{
    [ToolboxItemFilter("Development")]
    internal class WorkbookFileResourceFactory : ExpressionResourceActionFactory
    {
        public override string[] RequiredServices { get; } = new[] { ResourceActionServices.ExpressionResourceServiceName };

        public override Type Type => typeof(Workbook);

        /// <summary>
        /// Pairs each definition key with a WorkbookFile constructor parameter name: WorkbookPath
        /// with workbookPath, and Password with password.
        /// </summary>
        public override TypeConstructorDefinition ConstructorDefinition { get; } = new TypeConstructorDefinition
        {
            ConstructorName = nameof(WorkbookFile),
            ConstructorArgumentsMap = new[]
            {
                new KeyValuePair<string, string>("WorkbookPath", "workbookPath"),
                new KeyValuePair<string, string>("Password", "password")
            }
        };

        public override bool? IsAvailable()
        {
            return true;
        }

        public override string GetActionDisplayName(string actionType)
        {
            switch (actionType)
            {
                case ResourceActionTypes.New:
                    return Properties.UiPath_Excel_Activities_Design.WorkbookFileResource_Action_New;
                case ResourceActionTypes.OpenLocation:
                    return Properties.UiPath_Excel_Activities_Design.ExcelResource_Action_OpenLocation;
                case ResourceActionTypes.Edit:
                    return Properties.UiPath_Excel_Activities_Design.ExcelResource_Action_Edit;
            }

            return null;
        }

        public override ResourceActionHandler CreateActionHandler(string actionType, string workflowId, ResourceDefinition resourceDefinition)
        {
            switch (actionType)
            {
                // The when clause sends an OpenLocation request without a definition to the
                // default branch, which returns null.
                case ResourceActionTypes.OpenLocation when resourceDefinition != null:
                    // The as cast gives null instead of throwing when the definition is of another
                    // type.
                    return new WorkbookFileResourceOpenLocationAction(resourceDefinition as ExpressionResourceDefinition);
                case ResourceActionTypes.New:
                case ResourceActionTypes.Edit:
                    // A null definition, which a New request can carry, makes the edit handler
                    // start from a fresh resource.
                    return new WorkbookFileResourceEditAction(resourceDefinition as ExpressionResourceDefinition, workflowId);
                default:
                    return null;
            }
        }

        public override string IconBrushUri { get; } = ExcelIconsMapper.GetUriForIcon("ReadRangeIcon");
        public override string[] Actions { get; } = {
            ResourceActionTypes.New,
            ResourceActionTypes.OpenLocation,
            ResourceActionTypes.Edit
        };
    }
}
