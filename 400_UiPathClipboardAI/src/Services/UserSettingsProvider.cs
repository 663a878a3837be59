/*
 * Keeps the user settings in memory after loading them once from the persistence service in
 * InitializeAsync, and writes the whole object back on each change. It also serves window
 * positions from those settings. Before initialization UserSettings is null and loading a position
 * returns null.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// User settings provider
/// </summary>
class UserSettingsProvider : IUserSettingsProvider, IWindowPositionHandler, IServiceInitializerAsync
{
    private readonly IPersistenceService _persistenceService;

    private UserSettings _userSettings;

    /// <summary>
    /// Initializes a new instance of the <see cref="UserSettingsProvider"/> class.
    /// </summary>
    public UserSettingsProvider(IPersistenceService persistenceService)
    {
        this._persistenceService = persistenceService;
    }

    /// <summary>
    /// Gets the user settings.
    /// </summary>
    public UserSettings UserSettings => this._userSettings;

    public async Task InitializeAsync(ServiceInitializerContext context)
    {
        this._userSettings = await this._persistenceService.GetUserSettingsAsync();
    }

    public Point? LoadLastWindowPosition(string windowType) =>
        this.UserSettings?.GetWindowPosition(windowType);

    public Task SaveAsync() => this._persistenceService.SaveUserSettingsAsync(this._userSettings);

    /// <summary>
    /// The action changes the shared settings object in place, then the whole object is saved; the
    /// returned task completes when the save does.
    /// </summary>
    public Task UpdateAsync(Action<UserSettings> updateAction)
    {
        updateAction(this.UserSettings);
        return this.SaveAsync();
    }

    public void SaveLastWindowPosition(string windowType, Point position)
    {
        this.UserSettings.SetWindowPosition(windowType, position);
        // The save is started but not awaited, so this method returns before the save finishes.
        _ = this.SaveAsync();
    }
}
