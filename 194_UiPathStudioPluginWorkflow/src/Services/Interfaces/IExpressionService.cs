using ReflectionMagic;
using System.Collections.Generic;
using System.Linq;
using System;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.CommonScenarios;
using UiPath.Activities.Contracts.Services;
using UiPath.Activities.Contracts;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CommonScenarios.Models;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements;
using UiPath.Studio.Plugin.Workflow.Resources.ProjectResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

public interface IExpressionService
{
    event EventHandler ProvidersLoaded;

    IEnumerable<ExpressionPreview> GetPreviewsFor(string expression, IReadOnlyDictionary<string, Type> context, string expressionType = null);

    void LoadProviders(IAssemblyContainer assemblyContainer);

    IEnumerable<T> GetProviders<T>();

    IEnumerable<ExpressionProvider> GetExpressionProvidersFor(ExpressionContext container);

    IEnumerable<ActivityCategory> GetActivityCategories();

    IEnumerable<ExpressionPreviewProvider> GetExpressionPreviewProviders();

    IEnumerable<AutoCompleteService> GetAutoCompleteProvidersFor(Type autoCompleteType);

    IEnumerable<ContextDefinition> GetContextDefinitions();

    IEnumerable<ScenarioDefinition> GetScenarioDefinitions();

    UiPathExpression GetTokenizedExpression(string expression, IReadOnlyDictionary<string, Type> context, string expressionType);

    void RegisterCustomProvider(Type providerType, object provider);

    bool Validate(string result, object editingContext, out IEnumerable<string> errors, bool ignoreType = true);
}
