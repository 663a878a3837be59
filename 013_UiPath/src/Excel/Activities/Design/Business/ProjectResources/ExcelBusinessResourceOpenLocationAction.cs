/*
 * Opens the folder that holds an expression-based workbook resource. It takes the "Path" entry
 * from the definition dictionary, expands it through the expression resource service resolved at
 * construction, and passes the result to FileSystemHelper.OpenContainingFolder. An absent key, or
 * a path that expands to null, raises the invalid-definition exception instead.
 */
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Excel.Activities.Design.Common;
using UiPath.Excel.Activities.Design.Services;

namespace UiPath.Excel.Activities.Design.Business.ProjectResources
{
    internal class ExcelBusinessResourceOpenLocationAction : ResourceActionHandler
    {
        private readonly ExpressionResourceDefinition _resource;
        private readonly ExpressionResourceServiceBase _expressionResourceService;

        public ExcelBusinessResourceOpenLocationAction(ExpressionResourceDefinition resource)
        {
            _resource = resource;
            _expressionResourceService = ResourceActionServices.Resolve<ExpressionResourceServiceBase>(
                ResourceActionServices.ExpressionResourceServiceName);
        }

        public override ResourceDefinition ExecuteAction()
        {
            if (_resource.Definition.TryGetValue("Path", out object pathValue))
            {
                // Expand the variable to the actual value
                string path = _expressionResourceService.ExpandString(pathValue?.ToString());
                // Only a null expansion is rejected, so an empty string still reaches the folder
                // helper.
                if (path != null)
                {
                    FileSystemHelper.OpenContainingFolder(path);
                    return null;
                }
            }

            throw new ExcelException(Properties.UiPath_Excel_Activities_Design.ExcelResource_Invalid_Definition);
        }

        public override string IconBrushUri { get; set; }

        public override object UiControl => null;
    }
}
