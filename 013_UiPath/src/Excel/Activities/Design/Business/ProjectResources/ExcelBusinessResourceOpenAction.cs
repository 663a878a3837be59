/*
 * Opens the workbook behind an expression-based resource. It reads the "Path" entry from the
 * definition dictionary and expands it through the expression resource service. It then passes the
 * path to ExcelValidation.ThrowIfWorkbookDoesNotExist and hands it to the workbook service with
 * the optional edit and open passwords. A null definition, an absent "Path" key or a path that
 * expands to null all end in the same invalid-definition exception. The two-argument constructor
 * takes a workbook service, and the one-argument constructor creates a new ExcelWorkbookService.
 */
using System;
using System.Collections.Generic;
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Activities.Contracts.Services;
using UiPath.Excel.Activities.Design.Services;

namespace UiPath.Excel.Activities.Design.Business.ProjectResources
{
    internal class ExcelBusinessResourceOpenAction : ResourceActionHandler
    {
        private readonly ExpressionResourceDefinition _resource;
        private readonly WorkbookService _workbookService;
        private readonly ExpressionResourceServiceBase _expressionResourceService;

        public ExcelBusinessResourceOpenAction(ExpressionResourceDefinition resource)
            : this(resource, new ExcelWorkbookService()) { }

        public ExcelBusinessResourceOpenAction(ExpressionResourceDefinition resource, ExcelWorkbookService workbookService)
        {
            _resource = resource;
            _workbookService = workbookService;
            // The service is looked up by name once here and reused by every ExecuteAction call.
            _expressionResourceService = ResourceActionServices.Resolve<ExpressionResourceServiceBase>(
                ResourceActionServices.ExpressionResourceServiceName);
        }

        public override ResourceDefinition ExecuteAction()
        {
            if (_resource.Definition != null && _resource.Definition.TryGetValue("Path", out object pathValue))
            {
                // Expand the variable to the actual value
                string path = _expressionResourceService.ExpandString(pathValue?.ToString());
                if (path != null)
                {
                    ExcelValidation.ThrowIfWorkbookDoesNotExist(path);
                    _workbookService.OpenWorkbook(path, 
                        GetStringValue(_resource.Definition, "EditPassword"),
                        GetStringValue(_resource.Definition, "Password"));
                    return null;
                }
            }

            throw new ExcelException(Properties.UiPath_Excel_Activities_Design.ExcelResource_Invalid_Definition);
        }

        /// <summary>
        /// Reads an optional string option. A present key with a null value gives null. A present
        /// value is converted with ToString and has leading and trailing double-quote characters
        /// trimmed, so a stored "\"Book1\"" comes back as Book1. An absent key gives defaultValue.
        /// </summary>
        private string GetStringValue(Dictionary<string, object> options, string property, string defaultValue = null)
        {
            if (options.TryGetValue(property, out object value))
            {
                if (value == null)
                    return null;

                return value.ToString().Trim('"');
            }

            return defaultValue;
        }

        public override string IconBrushUri { get; set; }

        public override object UiControl => null;
    }
}
