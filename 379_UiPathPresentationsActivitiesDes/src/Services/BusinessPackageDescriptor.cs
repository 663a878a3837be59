/*
 * Registers the PowerPoint design-time services with the host. These are package info,
 * autocomplete, injected actions and the application scope context definition. The host reads them
 * through the overridden properties.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using UiPath.Presentations.PresentationFile.Models;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.Services;
using UiPath.Presentations.Activities.Design.CommonScenarios;

namespace UiPath.Presentations.Activities.Design.Services
{
    internal class BusinessPackageDescriptor : BusinessPackageDescriptorBase
    {
        /// <summary>
        /// Each property is expression-bodied, so every read creates new service instances instead
        /// of returning a cached one.
        /// </summary>
        public override PackageInfoService PackageInfoService => new PowerPointPackageInfoService();

        public override IEnumerable<AutoCompleteService> AutoCompleteServices => new AutoCompleteService[]
        {
            new PowerPointAutoCompleteService()
        };

        public override IEnumerable<InjectedActionsService> InjectedActionsServices => new InjectedActionsService[]
        {
            new PowerPointInjectedActionService()
        };

        public override IEnumerable<UiPath.Activities.Contracts.CommonScenarios.ContextDefinition> ContextDefinitions => new UiPath.Activities.Contracts.CommonScenarios.ContextDefinition[]
        {
            new PowerPointApplicationScopeContext()
        };
    }
}
