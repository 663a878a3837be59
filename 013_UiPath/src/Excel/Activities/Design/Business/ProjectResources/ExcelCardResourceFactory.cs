/*
 * Registers the application-card resource type with the resource system. It lists the three
 * actions the card supports, gives each a localized display name, and creates the matching handler
 * for a request. Open and OpenLocation get handlers that read the card's workbook path, while Edit
 * gets a handler that also receives the workflow id for renaming. Any other action type, or a
 * definition that is not an ActivityResourceDefinition, yields null.
 */
using System;
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Business.ProjectResources;
using UiPath.Excel.Activities.Design.Services;

namespace UiPath.Excel.Activities.Design.Business.ProjectResources
{
    internal class ExcelCardResourceFactory : ResourceActionFactory
    {
        /// <summary>
        /// No named services are listed as required here, while the workbook-file factory lists the
        /// expression resource service.
        /// </summary>
        public override string[] RequiredServices { get; } = null;
        public override Type Type => typeof(ExcelApplicationCard);


        public override bool? IsAvailable()
        {
            return true;
        }

        public override string GetActionDisplayName(string actionType)
        {
            switch (actionType)
            {
                case ResourceActionTypes.Open:
                    return Properties.UiPath_Excel_Activities_Design.ExcelResource_Action_Open;

                case ResourceActionTypes.OpenLocation:
                    return Properties.UiPath_Excel_Activities_Design.ExcelResource_Action_OpenLocation;

                case ResourceActionTypes.Edit:
                    return Properties.UiPath_Excel_Activities_Design.ExcelResource_Action_Edit;

                default:
                    return null;
            }
        }

        public override ResourceActionHandler CreateActionHandler(string actionType, string workflowId, ResourceDefinition resourceDefinition)
        {
            // The pattern match also turns away expression-based definitions, since none of the
            // handlers below accept them.
            if (resourceDefinition is ActivityResourceDefinition resource)
            {
                switch (actionType)
                {
                    case ResourceActionTypes.Open:
                        return new ExcelCardResourceOpenAction(resource);
                    case ResourceActionTypes.OpenLocation:
                        return new ExcelCardResourceOpenLocationAction(resource);
                    case ResourceActionTypes.Edit:
                        return new ExcelCardResourceEditAction(resource, workflowId);
                }
            }

            return null;
        }

        public override string IconBrushUri { get; } = ExcelIconsMapper.GetDefaultIcon();
        public override string[] Actions { get; } = new[]
        {
            ResourceActionTypes.Open,
            ResourceActionTypes.OpenLocation,
            ResourceActionTypes.Edit,
        };
    }
}
