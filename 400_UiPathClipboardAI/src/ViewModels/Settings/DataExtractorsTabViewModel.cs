using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Properties;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Settings;

/// <summary>
/// Settings tab for the user's own document understanding models. The list is edited locally;
/// SaveAsync writes it to the user settings.
/// </summary>
internal class DataExtractorsTabViewModel : BaseTabViewModel
{
    private readonly IUserSettingsProvider _userSettingsProvider;
    private readonly IWindowService _windowService;
    private readonly IDocumentUnderstandingDiscoveryService _duDiscoveryService;

    public DataExtractorsTabViewModel(
        IUserSettingsProvider userSettingsProvider,
        IWindowService windowService,
        IDocumentUnderstandingDiscoveryService duDiscoveryService)
    {
        _userSettingsProvider = userSettingsProvider;
        _windowService = windowService;
        _duDiscoveryService = duDiscoveryService;
        Models = new ObservableCollection<DUModelViewModel>();
        foreach (var model in userSettingsProvider.UserSettings.DUModels ?? Array.Empty<DUModel>())
            Add(new DUModelViewModel(duDiscoveryService, model));
        Models.CollectionChanged += (_, _) => NotifyChanged();
        AddModelCommand = new Command(() => Add(new DUModelViewModel(_duDiscoveryService)));
    }

    public override int Id => (int)SettingsTab.DataExtractors;
    public override string Header => UiPath_ClipboardAI.DataExtractors;
    public ObservableCollection<DUModelViewModel> Models { get; }
    public ICommand AddModelCommand { get; }

    public override bool HasChanges
    {
        get
        {
            var saved = _userSettingsProvider.UserSettings.DUModels ?? Array.Empty<DUModel>();
            return !saved.SequenceEqual(Models.Select(m => m.ToModel()));
        }
    }

    /// <summary>
    /// Each model needs an address, and no two models share a display name or an address.
    /// </summary>
    public override bool IsValid()
    {
        var models = Models.Select(m => m.ToModel()).ToList();
        string error = null;
        if (models.Any(m => string.IsNullOrWhiteSpace(m.Url)))
            error = UiPath_ClipboardAI.InvalidDUModel;
        else if (models.Where(m => !string.IsNullOrWhiteSpace(m.DisplayName)).GroupBy(m => m.DisplayName, StringComparer.OrdinalIgnoreCase).Any(g => g.Count() > 1))
            error = UiPath_ClipboardAI.UniqueDUModelName;
        else if (models.GroupBy(m => (m.Url, m.ProjectId, m.ExtractorId)).Any(g => g.Count() > 1))
            error = UiPath_ClipboardAI.UniqueDUModelUrl;

        if (error == null)
            return true;
        _windowService.ShowError(error);
        return false;
    }

    public override Task SaveAsync()
    {
        var models = Models.Select(m => m.ToModel()).ToArray();
        return _userSettingsProvider.UpdateAsync(s => s.DUModels = models);
    }

    private void Add(DUModelViewModel model)
    {
        model.Removed += (_, _) => Models.Remove(model);
        model.PropertyChanged += (_, _) => NotifyChanged();
        Models.Add(model);
    }
}
