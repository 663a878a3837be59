/*
 * Opens the folder containing a workbook-file resource's file and returns no resource. It reads
 * the "WorkbookPath" entry from the definition and expands it through the expression resource
 * service. If no path results, it throws.
 */
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Excel.Activities.Design.Common;
using UiPath.Excel.Activities.Design.Properties;


namespace UiPath.Excel.Activities.Design.Business.ProjectResources
{
    #region Public Classes
    class WorkbookFileResourceOpenLocationAction : ResourceActionHandler
    {
        #region Fields
        private readonly ExpressionResourceDefinition _resource;
        private readonly ExpressionResourceServiceBase _expressionResourceService;
        #endregion

        #region Constructors

        public WorkbookFileResourceOpenLocationAction(ExpressionResourceDefinition resource)
        {
            _resource = resource;
            _expressionResourceService = ResourceActionServices.Resolve<ExpressionResourceServiceBase>(nameof(ExpressionResourceServiceBase));
        }

        #endregion

        #region Public Methods
        public override ResourceDefinition ExecuteAction()
        {
            // A missing key leaves path null; a present key is converted to a string and expanded.
            var path = _resource.Definition.TryGetValue("WorkbookPath", out var pathExpression) ? _expressionResourceService.ExpandString(pathExpression?.ToString()) : null;
            if (path != null)
            {
                FileSystemHelper.OpenContainingFolder(path);
                // Returns null once the folder has been opened.
                return null;
            }

            // Reached when the definition yields no path.
            throw new ExcelException(UiPath_Excel_Activities_Design.ExcelResource_Invalid_Definition);
                
        }
        #endregion

        #region Properties
        public override string IconBrushUri { get; set; }
        /// <summary>
        /// Null because this action has no UI of its own.
        /// </summary>
        public override object UiControl => null;
        #endregion
    }
    #endregion
}
