/*
 * Opens the workbook behind an application card. ExecuteAction reads the card from its model item
 * and takes the literal workbook path, or else expands the path expression through the expression
 * resource service. It rejects a null or invalid path, then passes the path and the card's edit
 * and open passwords to the workbook service. A definition that does not hold a card raises the
 * invalid-definition exception. The one-argument constructor supplies a new ExcelWorkbookService
 * to the two-argument one.
 */
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Activities.Contracts.Services;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Services;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Design.Business.ProjectResources
{
    internal class ExcelCardResourceOpenAction : ResourceActionHandler
    {
        private readonly ActivityResourceDefinition _resource;
        private readonly WorkbookService _workbookService;
        private readonly ExpressionResourceServiceBase _expressionResourceService;

        public ExcelCardResourceOpenAction(ActivityResourceDefinition resource)
            : this(resource, new ExcelWorkbookService()) { }

        public ExcelCardResourceOpenAction(ActivityResourceDefinition resource, ExcelWorkbookService workbookService)
        {
            _resource = resource;
            _workbookService = workbookService;
            _expressionResourceService = ResourceActionServices.Resolve<ExpressionResourceServiceBase>(
                ResourceActionServices.ExpressionResourceServiceName);
        }

        public override ResourceDefinition ExecuteAction()
        {
            if (_resource.Definition?.GetCurrentValue()is ExcelApplicationCard excelCard)
            {
                // Expand the variable to the actual value
                string path = excelCard.WorkbookPath.GetInArgumentValue() ??
                    _expressionResourceService.ExpandString(excelCard.WorkbookPath.GetExpressionText<string>()?.ToString());
                // Null here means the literal value and the expanded expression were both null, so
                // the dynamic-path message is raised.
                if (path == null)
                {
                   throw new ExcelException(Properties.UiPath_Excel_Activities_Design.ExcelResource_CanNotOpenDynamicFilePath);
                }

                // expression is not valid so the value did not expand
                if (!path.IsPathValid())
                {
                    throw new ExcelException(Properties.UiPath_Excel_Activities_Design.ExcelResource_CanNotOpenDynamicFilePath);
                }

                // Unlike the path, the passwords are not passed through ExpandString; only the
                // argument's own value is read.
                string editPassword = excelCard.EditPassword.GetInArgumentValue();
                string password = excelCard.Password.GetInArgumentValue();

                _workbookService.OpenWorkbook(path, editPassword, password);
            }
            else
            {
                throw new ExcelException(Properties.UiPath_Excel_Activities_Design.ExcelResource_Invalid_Definition);
            }

            return null;
        }

        public override string IconBrushUri { get; set; }

        public override object UiControl => null;
    }
}
