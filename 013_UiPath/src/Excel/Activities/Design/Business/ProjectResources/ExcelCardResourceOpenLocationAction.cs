/*
 * Opens the folder that holds an application card's workbook. The path is resolved the same way as
 * in the card's open action, from the literal value or else the expanded expression. A null or
 * invalid result raises the dynamic-path-location exception. Only a path that IsLocalExcelFile
 * accepts goes to FileSystemHelper.OpenContainingFolder; any other valid path raises the
 * URL-specific exception, and a definition without a card raises the invalid-definition exception.
 */
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Common;
using UiPath.Excel.Activities.Design.Services;
using UiPath.Excel.Helpers;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Design.Business.ProjectResources
{
    internal class ExcelCardResourceOpenLocationAction : ResourceActionHandler
    {
        private readonly ActivityResourceDefinition _resource;
        private readonly ExpressionResourceServiceBase _expressionResourceService;

        public ExcelCardResourceOpenLocationAction(ActivityResourceDefinition resource)
        {
            _resource = resource;
            _expressionResourceService = ResourceActionServices.Resolve<ExpressionResourceServiceBase>(
                ResourceActionServices.ExpressionResourceServiceName);
        }

        public override string IconBrushUri { get; set; }

        public override object UiControl => null;

        public override ResourceDefinition ExecuteAction()
        {
            if (_resource.Definition?.GetCurrentValue() is ExcelApplicationCard excelCard)
            {
                // Expand the variable to the actual value
                string path = excelCard.WorkbookPath.GetInArgumentValue() ??
                    _expressionResourceService.ExpandString(excelCard.WorkbookPath.GetExpressionText<string>()?.ToString());
                if (path == null)
                {
                    throw new ExcelException(Properties.UiPath_Excel_Activities_Design.ExcelResource_CanNotOpenDynamicFilePathLocation);
                }

                // expression is not valid so the value did not expand
                if (!path.IsPathValid())
                {
                    throw new ExcelException(Properties.UiPath_Excel_Activities_Design.ExcelResource_CanNotOpenDynamicFilePathLocation);
                }

                // A path can pass IsPathValid and still fail this check, in which case it lands in
                // the else branch with its URL-specific message.
                if (path.IsLocalExcelFile())
                {
                    FileSystemHelper.OpenContainingFolder(path);
                }
                else
                {
                    throw new ExcelException(Properties.UiPath_Excel_Activities_Design.ExcelResource_OpenLocationNotSupportedWithUrls);
                }
            }
            else
            {
                throw new ExcelException(Properties.UiPath_Excel_Activities_Design.ExcelResource_Invalid_Definition);
            }

            // On success this handler returns the resource, whereas the card's open action returns
            // null.
            return _resource;
        }
    }
}
