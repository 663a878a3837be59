/*
 * Shows the global scope's read-only variables as a data manager section of item view models, and
 * adds new constants either through a dialog or from a supplied model. The global scope is found
 * lazily, on first use, through the designer service factory. Active-document and global-variable
 * change events refresh the section through UpdateIfSelectedAsync. After an add selects its new
 * item, a flag makes the next global-variables change skip its refresh once. Both add paths run
 * between BeginIgnoreDocumentChanges and EndIgnoreDocumentChanges, and Dispose removes the event
 * subscriptions.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Business.BusinessVariableDesigner;
using UiPath.Studio.Plugin.Workflow.Business.DataManager.Services;
using UiPath.Studio.Plugin.Workflow.Business.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.Models;
using UiPath.Studio.Plugin.Workflow.DataManager;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManagerV2.ViewModels;

public sealed class ConstantsSectionViewModel : BaseDataManagerSectionViewModel
{
    private readonly IBusinessVariableDesignerService _businessVariableDesignerService;
    private readonly IActiveWorkflowScopesCache _scopesCache;
    private readonly VariableItemViewModel.Factory _variableItemViewModelFactory;
    /// <summary>
    /// Lazy runs its factory once and caches the result, including null, so a missing service or
    /// scope keeps Value null for this instance's lifetime.
    /// </summary>
    private readonly Lazy<ModelItem> _globalScope;

    /// <summary>
    /// Cleared only after an add has selected its new item, and set back to true by the next
    /// global-variables change, so exactly one refresh is skipped.
    /// </summary>
    private bool _shouldUpdateSection = true;

    public ConstantsSectionViewModel(
        Func<IDataManagerViewModelV2> parent,
        IDataManagerService dataManagerService,
        IDispatcherService dispatcherService,
        Func<IGlobalVariablesDesignerService> globalVariablesDesignerServiceFactory,
        IDataManagerMenuProviderV2 dataManagerMenuProvider,
        ICommandFactory commandFactory,
        IBusinessVariableDesignerService businessVariableDesignerService,
        IActiveWorkflowScopesCache scopesCache,
        VariableItemViewModel.Factory variableItemViewModelFactory)
        : base(parent, dataManagerService, dispatcherService, commandFactory, dataManagerMenuProvider, strings.DataManager_Constant_Label, "ConstantIcon")
    {
        _businessVariableDesignerService = businessVariableDesignerService;
        _scopesCache = scopesCache;
        _variableItemViewModelFactory = variableItemViewModelFactory;

        // Both subscriptions are removed in Dispose, which must run to release this instance from
        // the service.
        dataManagerService.ActiveDocumentChanged += DataManagerServiceOnActiveDocumentChanged;
        dataManagerService.GlobalVariablesChanged += GlobalVariablesDesignerServiceOnDocumentChanged;

        EmptySectionPlaceholderAlwaysVisible = true;

        _globalScope = new(() =>
        {
            var globalVariablesService = globalVariablesDesignerServiceFactory();
            return globalVariablesService?.GlobalScope;
        });
    }

    /// <summary>
    /// Async void event handler, so every exception is caught and traced here rather than escaping
    /// to the caller's context.
    /// </summary>
    private async void GlobalVariablesDesignerServiceOnDocumentChanged(object sender, string e)
    {
        try
        {
            if (_shouldUpdateSection)
            {
                await UpdateIfSelectedAsync();
            }
            // Reset whether or not the update ran, so a cleared flag suppresses only this one
            // event.
            _shouldUpdateSection = true;
        }
        catch (Exception ex)
        {
            ExceptionMethods.Trace(ex, "DataManager error handling active document changed");
        }
    }

    /// <summary>
    /// Unlike the global-variables handler, this ignores and does not consume the suppression flag.
    /// </summary>
    private async void DataManagerServiceOnActiveDocumentChanged(object sender, string e)
    {
        try
        {
            // if the cached selected section is being updated we don't want to switch to the default: variables
            await UpdateIfSelectedAsync();
        }
        catch (Exception ex)
        {
            ExceptionMethods.Trace(ex, "DataManager error handling active document changed");
        }
    }
    
    protected override IEnumerable<IContextMenuItemViewModel> GetMenuItems()
    {
        // Reading Value here may be the first access that runs the lazy scope lookup, and it can
        // pass null.
        return _dataManagerMenuProvider.GetConstantsSectionMenuItems(this, _globalScope.Value);
    }

    /// <summary>
    /// Anything but a true result from the dialog counts as no constant created; finally ensures
    /// EndIgnoreDocumentChanges runs even when the dialog or Update throws.
    /// </summary>
    internal async Task AddNewConstant()
    {
        try
        {
            _dataManagerService.BeginIgnoreDocumentChanges();
            var createdVariable = _businessVariableDesignerService.OpenDialogToCreateGlobalVariable(true) is true;

            if (createdVariable)
            {
                await Update();
                // Takes the last variable item, relying on the new constant appearing at the end
                // of the refreshed list.
                var newVariableItem = Items.OfType<VariableItemViewModel>().LastOrDefault();

                if (newVariableItem is not null)
                {
                    SelectedItem = newVariableItem;
                    _shouldUpdateSection = false;
                }
            }
        }
        finally
        {
            _dataManagerService.EndIgnoreDocumentChanges();
        }
    }

    /// <summary>
    /// Returns an empty list when the global scope or its Root is null, or when it holds no
    /// read-only variables; otherwise one view model per constant, in collection order.
    /// </summary>
    [SuppressMessage("ReSharper", "CoVariantArrayConversion")]
    [SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
    protected override async Task<List<BaseDataManagerItemViewModel>> UpdateInternal(CancellationToken ct)
    {
        var newItems = new List<BaseDataManagerItemViewModel>();
        if (_globalScope.Value?.Root == null)
            return newItems;

        var constants = GetGlobalConstants()?.ToList();
        var scopeWrapper = _scopesCache.FindScope(_globalScope.Value);

        if (constants is null || !constants.Any())
            return newItems;
        
        // The same single-element list instance is handed to every constant's view model.
        var scopes = new List<VariableScopeWrapper> { scopeWrapper };
        
        // Select is lazy, but AddRange enumerates it at once, so each factory call happens before
        // returning.
        var constantsViewModels = constants.Select(modelItem => _variableItemViewModelFactory(modelItem, this, scopes));
        newItems.AddRange(constantsViewModels);
        return newItems;
    }

    protected override EmptyItemWithButtonViewModel GetEmptySectionPlaceholder()
    {
        // The can-execute lambda reads Parent's permission each time it is evaluated, so the
        // button follows the current edit state.
        var addNewCommand = _commandFactory.CreateTaskCommand(AddNewConstant, () => Parent.CanEditGlobalVariablesAndConstants);

        return new(this, strings.DataManager_CreateConstantLabel, addNewCommand, true);
    }

    /// <summary>
    /// Creates the variable straight in the global scope with the ReadOnly modifier, with no
    /// dialog, then selects it like AddNewConstant does.
    /// </summary>
    public async Task AddConstant(VariableModelWithAgnosticType constant)
    {
        try
        {
            _dataManagerService.BeginIgnoreDocumentChanges();
            var createdVariable = VariablesHelper.CreateVariable(constant, _globalScope.Value, VariableModifiers.ReadOnly);
            if (createdVariable is not null)
            {
                await Update();
                var newVariableItem = Items.OfType<VariableItemViewModel>().LastOrDefault();
                if (newVariableItem is not null)
                {
                    SelectedItem = newVariableItem;
                    _shouldUpdateSection = false;
                }
            }
        }
        finally
        {
            _dataManagerService.EndIgnoreDocumentChanges();
        }
    }
    
    /// <summary>
    /// Keeps only model items whose current value is a Variable with the ReadOnly flag, so writable
    /// globals never appear; a null scope gives an empty sequence.
    /// </summary>
    private IEnumerable<ModelItem> GetGlobalConstants() => 
        _globalScope.Value?.GetVariableCollection().Where(x => x.GetCurrentValue() is Variable variable && variable.Modifiers.HasFlag(VariableModifiers.ReadOnly)) 
        ?? Enumerable.Empty<ModelItem>();

    /// <summary>
    /// The _disposed guard makes repeated calls no-ops, and the handlers are detached only on the
    /// disposing path.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (_disposed)
            return;

        _disposed = true;

        if (disposing)
        {
            _dataManagerService.ActiveDocumentChanged -= DataManagerServiceOnActiveDocumentChanged;
            _dataManagerService.GlobalVariablesChanged -= GlobalVariablesDesignerServiceOnDocumentChanged;
        }

        base.Dispose(disposing);
    }

    public delegate ConstantsSectionViewModel Factory(Func<IDataManagerViewModelV2> parent);
}
