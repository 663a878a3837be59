/*
 * Registers Word support for coded workflows. The robot reads the assembly attribute, imports the
 * listed namespaces, exposes IWordService under the name "word", and Register maps that interface
 * to WordService.
 */
#pragma warning disable
using System.Activities;
using System.Diagnostics;
using System.Collections.Generic;
using UiPath.CodedWorkflows;
using UiPath.Word.Activities.API;
using System;

// The robot finds the package's registry through this attribute.
[assembly: CodedWorkflowsServiceRegistry(typeof(UiPath.Word.Activities.API.WordRegistry))]

namespace UiPath.Word.Activities.API
{
	internal class WordRegistry: ICodedWorkflowsServiceRegistry
	{        
        /// <summary>
        /// Each read builds a new dictionary, so no caller shares or mutates another's instance.
        /// </summary>
        public IDictionary<string, Type> AutoImportedTypes => new Dictionary<string, Type>(){
            { "word", typeof(IWordService) },
        };

        public IEnumerable<string> AutoImportedNamespaces => new string[]
        {
            "System",
            "System.Collections.Generic",
            "System.Data",
            "UiPath.Word",
            "UiPath.Word.Activities",
            "UiPath.Word.Activities.API",
            "UiPath.Word.Activities.API.Models"
        };

        public void Register(ICodedWorkflowsServiceLocator serviceLocator, ActivityContext initialActivityContext)
        {
            // Transient means every resolve creates a fresh WordService, whose constructor needs
            // an IExecutorRuntime from the locator.
            serviceLocator.RegisterType<IWordService, WordService>(CodeServiceRegistrationType.Transient);
        }
	}
}
