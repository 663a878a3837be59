/*
 * Supplies every assembly loaded in the current application domain; virtual so subclasses can
 * supply another set.
 */
using System.Collections.Generic;
using System.Reflection;
using UiPath.LanguageModel.Workflow.Interfaces;

namespace UiPath.LanguageModel.Workflow;

public class DefaultAssemblyContainer : IAssemblyContainer
{
    public virtual IReadOnlyCollection<Assembly> GetAssemblies() =>
        System.AppDomain.CurrentDomain.GetAssemblies();
}
