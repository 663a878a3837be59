/*
 * Offers autocomplete for sheet-reference types, meaning any type assignable to ISheetRef.
 * GetOptions returns either a sheet-name string option or a loop-index int option, depending on
 * the target type and the context, and GetQuickOptions returns the user-input tool built by the
 * hosted tool factory. A Studio feature check controls whether the expression tool shows, and it
 * is switched off when the edited property is itself a sheet reference. Most dependencies are
 * wrapped in Lazy, so the parameterless constructor does no Studio API lookups until a method
 * needs them; the second constructor takes them directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.Services;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.ApiRegistration;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.Business.HostedTools;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services.Helpers;
using UiPath.Shared.Activities.Design.Extensions;
using UiPath.Shared.Activities.Design.Utils;
using UiPath.Shared.Activities.Services;

namespace UiPath.Excel.Activities.Design.Services;

internal class ExcelSheetAutoCompleteService : AutoCompleteService
{
    /// <summary>
    /// The lazies resolve on first use in a chain. In the parameterless constructor the hosted tool
    /// factory needs the translator, which needs the expression language, so the first
    /// GetQuickOptions call can trigger three resolutions in a row.
    /// </summary>
    private readonly Lazy<IExcelExpressionTranslator> _translatorLazy;
    private readonly Lazy<Language> _expressionLanguageLazy;
    private readonly Lazy<IHostedToolOptionFactory> _hostedToolOptionFactoryLazy;
    private readonly Lazy<IExcelAddInInstallerService> _excelAddInInstallerServiceLazy;
    private readonly Lazy<IDesignTimePropertySettingsGetter> _designTimePropertySettingsGetter;

    private readonly IDesignTimeExcelProcessInitializer _designTimeExcelAppFactory;
    private readonly IUserInteractionService _userInteractionService;
    private readonly IJsonSerializer _jsonSerializer;
    private readonly IStudioFeaturesChecker _studioFeaturesChecker;

    public ExcelSheetAutoCompleteService()
    {
        // StudioApiRegistry is only queried when the value is first read, so constructing the
        // service does not touch the registry.
        _expressionLanguageLazy = new Lazy<Language>(() => StudioApiRegistry
            .GetApi<ProjectPropertiesApiRegistration>()
            .ExpressionLanguage);

        _excelAddInInstallerServiceLazy = new Lazy<IExcelAddInInstallerService>(() =>
            StudioApiRegistry.GetApi<ExcelAddInInstallerApiRegistration>());
        _designTimePropertySettingsGetter = new Lazy<IDesignTimePropertySettingsGetter>(() =>
            StudioApiRegistry.GetApi<DesignTimeGetProjectSettingsApiRegistration>());
        _translatorLazy = new Lazy<IExcelExpressionTranslator>(() => new ExcelExpressionTranslator(
            _expressionLanguageLazy.Value));
        _hostedToolOptionFactoryLazy = new Lazy<IHostedToolOptionFactory>(() =>
            new HostedToolOptionFactory(_translatorLazy.Value));
        // This is the shared singleton instance, not a new object for each service.
        _designTimeExcelAppFactory = DesignTimeExcelProcessInitializer.Instance;
        _jsonSerializer = new JsonWrapper();
        _userInteractionService = new UserInteractionService();
        _studioFeaturesChecker = new StudioFeaturesChecker();
    }

    public ExcelSheetAutoCompleteService(
        IHostedToolOptionFactory hostedToolOptionFactory,
        IDesignTimeExcelProcessInitializer designTimeExcelAppFactory,
        IUserInteractionService userInteractionService,
        IExcelAddInInstallerService excelAddInInstallerService,
        IStudioFeaturesChecker studioFeaturesChecker,
        Language expressionLanguage,
        IDesignTimePropertySettingsGetter designTimePropertySettingsGetter)
    {
        // Injected values are wrapped in Lazy instances that simply return them, so the rest of
        // the class reads them the same way whichever constructor ran.
        _expressionLanguageLazy = new Lazy<Language>(() => expressionLanguage);
        _hostedToolOptionFactoryLazy = new Lazy<IHostedToolOptionFactory>(() => hostedToolOptionFactory);
        _excelAddInInstallerServiceLazy = new Lazy<IExcelAddInInstallerService>(() => excelAddInInstallerService);
        // The translator is still built here from the injected language rather than being injected
        // itself.
        _translatorLazy = new Lazy<IExcelExpressionTranslator>(() => new ExcelExpressionTranslator(
            _expressionLanguageLazy.Value));
        _designTimePropertySettingsGetter =
            new Lazy<IDesignTimePropertySettingsGetter>(() => designTimePropertySettingsGetter);
        _designTimeExcelAppFactory = designTimeExcelAppFactory;
        _userInteractionService = userInteractionService;
        _jsonSerializer = new JsonWrapper();
        _studioFeaturesChecker = studioFeaturesChecker;
    }

    public override IEnumerable<AutoCompleteOption> GetOptions(Type autocompleteType,
            Dictionary<string, object> context, Type targetType, string memberName, params object[] memberNameArguments)
    {
        // A null or unsupported autocomplete type, or a null target type, gives an empty sequence
        // instead of throwing, unlike GetQuickOptions, which throws for the same autocomplete-type
        // inputs.
        if (autocompleteType == null
            || targetType == null
            || !IsTypeSupported(autocompleteType))
        {
            return Enumerable.Empty<AutoCompleteOption>();
        }

        // The matcher picks the branch whose type matches targetType: string targets get the
        // sheet-name option and int targets get the current-index option.
        var matcher = new TypeMatcher<AutoCompleteOption>();
        return matcher
            .When<string>(() => GetStringOptions(context))
            .When<int>(() => GetIntOptions(context))
            .Select(targetType);
    }

    public override IEnumerable<AutoCompleteOption> GetQuickOptions(
            Type autocompleteType, Dictionary<string, object> context, Type targetType)
    {
        if (autocompleteType == null)
        {
            throw new ArgumentNullException(nameof(autocompleteType));
        }

        if (!IsTypeSupported(autocompleteType))
        {
            throw new NotSupportedException($"Autocomplete type {autocompleteType} is not supported");
        }

        var options = new List<AutoCompleteOption>();

        // CreateUserInputToolFor may return null, in which case the result is an empty list.
        var aciTool = _hostedToolOptionFactoryLazy.Value.CreateUserInputToolFor(targetType, autocompleteType, context);
        if (aciTool != null)
        {
            options.Add(aciTool);
        }

        return options;
    }

    public override bool HasExpressionToolForType(Type autocompleteType, Dictionary<string, object> context)
    {
        // If the context says the edited property's type is itself a sheet reference, the tool is
        // hidden even when the feature flag is on. For example, a PropertyType that implements
        // ISheetRef returns false before the feature check runs.
        if (IsTypeSupported(autocompleteType) && context.TryGetValue("PropertyType", out var propertyType))
        {
            if (propertyType is Type type && typeof(ISheetRef).IsAssignableFrom(type))
            {
                return false;
            }
        }

        return HasExpressionToolForType(autocompleteType);
    }

    public override bool HasExpressionToolForType(Type autocompleteType)
    {
        // The feature gate runs first; while it is off, no type is offered the expression tool.
        if (!_studioFeaturesChecker.IndicateInExcelWithDynamicSheet())
        {
            return false;
        }

        return IsTypeSupported(autocompleteType);
    }

    public override bool IsTypeSupported(Type autocompleteType) =>
        typeof(ISheetRef).IsAssignableFrom(autocompleteType);

    public override bool HasStudioSupport() => true;

    private static IEnumerable<ExcelAutoCompleteOption> GetStringOptions(Dictionary<string, object> context)
    {
        // The option is produced only when the target property is in argument position; otherwise
        // the sequence is empty. The expression is just the member name "Name", with no receiver
        // in front of it.
        if (context.TargetPropertyIsInArgument())
        {
            yield return new ExcelAutoCompleteOption
            {
                Expression = nameof(ISheetRef.Name),
                ExpressionType = typeof(string),
                Label = UiPath_Excel_Activities_Design.ExcelCurrentSheet_NameOption,
                IconBrushUri = ExcelIconsMapper.GetUriForIcon("ToolsIcon")
            };
        }
    }

    private static IEnumerable<ExcelAutoCompleteOption> GetIntOptions(Dictionary<string, object> context)
    {
        // Both a loop context and an argument target are required. The expression is
        // ForEachSheetX's index variable name, and the option is flagged IsAbsolute, like the
        // sheet options in SheetNameOptionsProvider.
        if (context.IsLoop() && context.TargetPropertyIsInArgument())
        {
            yield return new ExcelAutoCompleteOption
            {
                Label = UiPath_Excel_Activities_Design.ExcelCurrentSheet_CurrentIndexOption,
                ExpressionType = typeof(int),
                Expression = ForEachSheetX.IndexVariableName,
                IconBrushUri = ExcelIconsMapper.GetUriForIcon("CurrentIndexIcon"),
                IsAbsolute = true
            };
        }
    }
}
