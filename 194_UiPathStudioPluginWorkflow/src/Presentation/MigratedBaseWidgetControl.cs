using System.Activities.ViewModels.Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Presentation;

/// <summary>
/// The base of a widget control in the properties panel. Its data context is the property's
/// widget view model; a derived widget says whether it can show the current value, loads its
/// editor from the view model and saves the editor's value back to it.
/// </summary>
public abstract class MigratedBaseWidgetControl : Control, IDisposable
{
    protected bool _isDisposed;

    /// <summary>The view model of the property this widget edits, from the data context.</summary>
    public IWidgetViewModel ViewModel => DataContext as IWidgetViewModel;

    /// <summary>The widget description (type and metadata) that the property names.</summary>
    public IWidget WidgetInfo => ViewModel?.WidgetInfo;

    /// <summary>The header of the menu item that opens this widget's editor.</summary>
    public virtual string EditorMenuItemHeader => null;

    /// <summary>Whether this widget can show the property's current value; any value by default.</summary>
    public virtual ValueTask<bool> CanDisplayCurrentValue() => new ValueTask<bool>(true);

    public async ValueTask LoadFromViewModel()
    {
        if (_isDisposed || ViewModel == null)
        {
            return;
        }
        await LoadFromViewModelInternal();
    }

    public async ValueTask SaveToViewModel()
    {
        if (_isDisposed || ViewModel == null)
        {
            return;
        }
        await SaveToViewModelInternal();
    }

    protected abstract ValueTask LoadFromViewModelInternal();

    protected abstract ValueTask SaveToViewModelInternal();

    /// <summary>The property's current value; null without a view model.</summary>
    protected async ValueTask<object> GetViewModelValue()
    {
        var viewModel = ViewModel;
        return viewModel == null ? null : await viewModel.GetValue();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        _isDisposed = true;
    }
}
