/*
 * Edits the six global shortcuts in the Shortcuts settings tab. It loads the current values from
 * the shortcuts provider, and HasChanges compares the edited values against the provider on every
 * read. Saving writes all six values back in one call. IsValid rejects duplicate non-empty
 * shortcuts and shows an error. The tab also mirrors two options from the General tab so the view
 * can react when they change there.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Settings;

internal class ShortcutsTabViewModel : BaseTabViewModel
{
    private readonly IShortcutsProvider _shortcutsProvider;
    private readonly IWindowService _windowService;
    private readonly IConfigService _configService;
    private readonly bool _isIntegratedApp;
    private readonly GeneralTabViewModel _general;
    private string _copyShortcut;
    private string _pasteShortcut;
    private string _extractTableShortcut;
    private string _regionSelectionShortcut;
    private string _pasteWithMapperShortcut;
    private string _fixInMapperShortcut;

    public ShortcutsTabViewModel(
        bool isIntegratedApp,
        IShortcutsProvider shortcutsProvider,
        IWindowService windowService,
        IConfigService configService,
        GeneralTabViewModel general)
    {
        _isIntegratedApp = isIntegratedApp;
        _general = general;
        _shortcutsProvider = shortcutsProvider;
        _windowService = windowService;
        _configService = configService;
        ResetCommand = new Command(ResetShortcuts);
        CopyShortcut = _shortcutsProvider.GetShortcut(GlobalShortcutType.Copy);
        PasteShortcut = _shortcutsProvider.GetShortcut(GlobalShortcutType.Paste);
        ExtractTableShortcut = _shortcutsProvider.GetShortcut(GlobalShortcutType.ExtractTable);
        RegionSelectionShortcut = _shortcutsProvider.GetShortcut(GlobalShortcutType.RegionSelection);
        PasteWithMapperShortcut = _shortcutsProvider.GetShortcut(GlobalShortcutType.PasteWithMapper);
        FixInMapperShortcut = _shortcutsProvider.GetShortcut(GlobalShortcutType.FixInMapper);
        // Any property change on this tab calls NotifyChanged, which is how edits reach the
        // settings window's HasChanges.
        PropertyChanged += (_, _) => NotifyChanged();
        // These General tab options are exposed as properties on this tab, so their change
        // notifications are forwarded under this tab's property names.
        general.PropertyChanged += (s, e) =>
        {
            if (e.PropertyName == nameof(GeneralTabViewModel.AlwaysShowDataMapper))
                OnPropertyChanged(nameof(ShowPasteWithMapper));
            if (e.PropertyName == nameof(GeneralTabViewModel.EnableExtractTable))
                OnPropertyChanged(nameof(EnableExtractTable));
        };
    }

    public override int Id => 3;
    public override string Header => Localization.UiPath_ClipboardAI.Shortcuts;
    public bool EnableExtractTable => _general.EnableExtractTable;
    /// <summary>
    /// False when the config or its settings are null, or when the flag is off.
    /// </summary>
    public bool ShowPasteDropdown => _configService.Get()?.Settings is { EnablePasteDropdown: true };
    public bool ShowPasteWithMapper => _configService.Get()?.Settings is { EnablePasteWithMapper: true };
    public bool ShowFixInMapper => !_isIntegratedApp;
    public ICommand ResetCommand { get; }

    /// <summary>
    /// The stored values are read again on each call, so editing a shortcut back to its saved value
    /// clears the change. For example, if Copy is stored as A, changing it to B and then back to A
    /// leaves HasChanges false.
    /// </summary>
    public override bool HasChanges =>
        CopyShortcut != _shortcutsProvider.GetShortcut(GlobalShortcutType.Copy) ||
        PasteShortcut != _shortcutsProvider.GetShortcut(GlobalShortcutType.Paste) ||
        ExtractTableShortcut != _shortcutsProvider.GetShortcut(GlobalShortcutType.ExtractTable) ||
        RegionSelectionShortcut != _shortcutsProvider.GetShortcut(GlobalShortcutType.RegionSelection) ||
        PasteWithMapperShortcut != _shortcutsProvider.GetShortcut(GlobalShortcutType.PasteWithMapper) ||
        FixInMapperShortcut != _shortcutsProvider.GetShortcut(GlobalShortcutType.FixInMapper);

    public string CopyShortcut
    {
        get => _copyShortcut;
        set => SetIfChanged(value, ref _copyShortcut);
    }

    public string PasteShortcut
    {
        get => _pasteShortcut;
        set => SetIfChanged(value, ref _pasteShortcut);
    }

    public string ExtractTableShortcut
    {
        get => _extractTableShortcut;
        set => SetIfChanged(value, ref _extractTableShortcut);
    }

    public string RegionSelectionShortcut
    {
        get => _regionSelectionShortcut;
        set => SetIfChanged(value, ref _regionSelectionShortcut);
    }

    public string PasteWithMapperShortcut
    {
        get => _pasteWithMapperShortcut;
        set => SetIfChanged(value, ref _pasteWithMapperShortcut);
    }

    public string FixInMapperShortcut
    {
        get => _fixInMapperShortcut;
        set => SetIfChanged(value, ref _fixInMapperShortcut);
    }

    public override Task SaveAsync()
    {
        // All six values are passed together, so unchanged shortcuts are rewritten with their
        // current values.
        _shortcutsProvider.UpdateShortcuts(CopyShortcut, PasteShortcut, ExtractTableShortcut, RegionSelectionShortcut, PasteWithMapperShortcut, FixInMapperShortcut);
        return Task.CompletedTask;
    }

    public override bool IsValid()
    {
        if (AreShortcutsDistinct())
        {
            return true;
        }

        _windowService.ShowError(Localization.UiPath_ClipboardAI.ShortcutsMustBeUnique);
        return false;
    }

    /// <summary>
    /// The defaults stay unsaved until SaveAsync runs; HasChanges turns true only where a default
    /// differs from the stored value.
    /// </summary>
    private void ResetShortcuts()
    {
        CopyShortcut = _shortcutsProvider.GetDefaultShortcut(GlobalShortcutType.Copy);
        PasteShortcut = _shortcutsProvider.GetDefaultShortcut(GlobalShortcutType.Paste);
        ExtractTableShortcut = _shortcutsProvider.GetDefaultShortcut(GlobalShortcutType.ExtractTable);
        RegionSelectionShortcut = _shortcutsProvider.GetDefaultShortcut(GlobalShortcutType.RegionSelection);
        PasteWithMapperShortcut = _shortcutsProvider.GetDefaultShortcut(GlobalShortcutType.PasteWithMapper);
        FixInMapperShortcut = _shortcutsProvider.GetDefaultShortcut(GlobalShortcutType.FixInMapper);
    }

    private bool AreShortcutsDistinct()
    {
        // The default string comparer is ordinal and case-sensitive, so two shortcuts that differ
        // only in letter case count as distinct.
        HashSet<string> shortcuts = [];

        // The && chain stops at the first duplicate. If Copy and Paste are both X, the Paste check
        // fails and the later shortcuts are never added.
        return
            AddShortcutIfNotExists(shortcuts, CopyShortcut) &&
            AddShortcutIfNotExists(shortcuts, PasteShortcut) &&
            AddShortcutIfNotExists(shortcuts, ExtractTableShortcut) &&
            AddShortcutIfNotExists(shortcuts, RegionSelectionShortcut) &&
            AddShortcutIfNotExists(shortcuts, PasteWithMapperShortcut) &&
            AddShortcutIfNotExists(shortcuts, FixInMapperShortcut);
    }

    private static bool AddShortcutIfNotExists(ISet<string> shortcuts, string shortcut)
    {
        // Null or empty shortcuts pass without being added, so several unassigned shortcuts don't
        // count as duplicates of each other.
        return string.IsNullOrEmpty(shortcut) || shortcuts.Add(shortcut);
    }
}
