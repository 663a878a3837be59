/*
 * Exposes the Excel package's design-time services to the host by overriding the base descriptor's
 * properties, and adds a string-keyed repository through IObjectExtensibility. Each service
 * property builds new instances on every read, so two reads return distinct objects. The
 * repository is built only once, on its first read, and holds a single entry listing the resource
 * factories.
 */
using System;
using System.Collections.Generic;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Services;
using UiPath.Excel.Activities.Design.ApiRegistration;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.Services.Helpers;
using Contracts = UiPath.Activities.Contracts;

namespace UiPath.Excel.Activities.Design.Services;

internal class BusinessPackageDescriptor : BusinessPackageDescriptorBase, IObjectExtensibility
{
    /// <summary>
    /// Lazy with the default thread-safe mode, so the dictionary is created once even if Repository
    /// is first read from several threads at the same time; every later read returns that same
    /// dictionary instance.
    /// </summary>
    private readonly Lazy<Dictionary<string, object>> _lazyRepository = new(() =>
    {
        var repository = new Dictionary<string, object>();
        var businessResourceFactories = new object[]
        {
            new Business.ProjectResources.ExcelBusinessResourceFactory(),
            new Business.ProjectResources.ExcelCardResourceFactory(),
            new Business.ProjectResources.WorkbookFileResourceFactory()
        };
        // The entry is stored under one fixed key, and its runtime type is object[], so a reader
        // of this entry must cast the value to object[] rather than to a typed list.
        repository.Add("BusinessResourceFactories", businessResourceFactories);

        return repository;
    });

    public override IEnumerable<ExpressionPreviewProvider> ExpressionPreviewProviders => new ExpressionPreviewProvider[]
    {
        new ExcelExpressionPreviewProvider(),
        new ExcelClipboardPreviewProvider()
    };

    public override IEnumerable<Contracts.Services.AutoCompleteService> AutoCompleteServices => new Contracts.Services.AutoCompleteService[]
    {
        new ExcelAutoCompleteService(),
        new ExcelClipboardAutoCompleteService(),
        new ExcelSheetAutoCompleteService()
    };

    public override Contracts.Services.PackageInfoService PackageInfoService => new ExcelPackageInfoService();
    public override Contracts.Services.WorkbookService WorkbookService => new ExcelWorkbookService();
    public override IEnumerable<Contracts.CommonScenarios.ContextDefinition> ContextDefinitions => new Contracts.CommonScenarios.ContextDefinition[]
    {
        new CommonScenarios.ExcelApplicationCardContext()
    };

    public override IEnumerable<Contracts.CommonScenarios.ScenarioDefinition> ScenarioDefinitions => new Contracts.CommonScenarios.ScenarioDefinition[]
    {
        new CommonScenarios.ProcessRangeScenario(),
        new CommonScenarios.ExcelFileCardScenario()
    };

    public override IEnumerable<Contracts.Services.InjectedActionsService> InjectedActionsServices => new Contracts.Services.InjectedActionsService[]
    {
        new ExcelInjectedActionsService()
    };

    public Dictionary<string, object> Repository
    {
        get => _lazyRepository.Value;
        // Assigning always throws, but the contents can still be changed by mutating the
        // dictionary that the getter returns.
        set => throw new NotSupportedException();
    }
}
