/*
 * Supplies the assemblies currently loaded into the application domain. Because the method is
 * virtual, a subclass can supply a different set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UiPath.LanguageModel.Workflow.Interfaces;

namespace UiPath.LanguageModel.Workflow
{
    internal class AssemblyContainer : IAssemblyContainer
    {
        public virtual IReadOnlyCollection<Assembly> GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }
    }
}
