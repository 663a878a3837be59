/*
 * Makes an Excel service available to coded workflows. The assembly attribute names ExcelRegistry
 * as the registry. Its properties list the namespaces to import automatically and map the name
 * "excel" to IExcelService. Register binds that interface to ExcelService with the Singleton
 * registration type.
 */
#pragma warning disable
using System;
using System.Activities;
using System.Collections.Generic;
using UiPath.CodedWorkflows;

[assembly: CodedWorkflowsServiceRegistry(typeof(UiPath.Excel.Activities.API.ExcelRegistry))]

namespace UiPath.Excel.Activities.API
{
    internal class ExcelRegistry : ICodedWorkflowsServiceRegistry
    {
        public IEnumerable<string> AutoImportedNamespaces
        {
            get
            {
                // Each read builds a new array, so callers never share one list instance.
                return new string[]
                {
                    "System",
                    "System.Collections.Generic",
                    "System.Data",
                    "UiPath.Excel",
                    "UiPath.Excel.Activities",
                    "UiPath.Excel.Activities.API",
                    "UiPath.Excel.Activities.API.Models"
                };
            }
        }

        public IDictionary<string, Type> AutoImportedTypes
        {
            get
            {
                // The key "excel" is the name that stands for IExcelService.
                return new Dictionary<string, Type>
                {
                    {
                        "excel",
                        typeof(IExcelService)
                    }
                };
            }
        }

        public void Register(ICodedWorkflowsServiceLocator serviceLocator, ActivityContext initialActivityContext)
        {
            // Resolving IExcelService yields the ExcelService implementation registered here.
            serviceLocator.RegisterType<IExcelService, ExcelService>(CodeServiceRegistrationType.Singleton);
        }
    }
}
