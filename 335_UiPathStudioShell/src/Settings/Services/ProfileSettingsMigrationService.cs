/*
 * Moves user data between profiles. MigrateSettings copies the Development profile's shell
 * settings into StudioPro when StudioPro is the target and has no layout yet.
 * MigrateRecentDocuments merges the per-profile recent document lists of all given profiles into
 * the recents repository, but only while the global RecentProjects setting is empty. Failures are
 * traced and swallowed, so neither public method throws to its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Recents;
using UiPath.Studio.Contracts.Settings;

namespace UiPath.Studio.Shell.Settings.Services;

public class ProfileSettingsMigrationService : IProfileSettingsMigrationService
{
    private readonly IRecentDocumentRepository _recentDocumentRepository;
    private readonly ISettingsService _settingsService;

    public ProfileSettingsMigrationService(IRecentDocumentRepository recentDocumentRepository,
        ISettingsService settingsService)
    {
        _recentDocumentRepository = recentDocumentRepository;
        _settingsService = settingsService;
    }

    public void MigrateSettings(Contracts.Profile.IProfile targetProfile,
        IEnumerable<Contracts.Profile.IProfile> selectableProfiles)
    {
        // A null target, or any key other than StudioPro, returns without doing anything.
        if (targetProfile?.ProfileKey != "StudioPro")
        {
            return;
        }

        try
        {
            ImportSettingsFromDevelopToPro(targetProfile, selectableProfiles);
        }
        catch (Exception ex)
        {
            ex.Trace();
        }
    }

    private void ImportSettingsFromDevelopToPro(Contracts.Profile.IProfile proProfile,
        IEnumerable<Contracts.Profile.IProfile> selectableProfiles)
    {
        var proSettings = _settingsService.GetSettingObject<ShellProfileSettings>(proProfile);
        // A non-null layout means StudioPro already has its own settings, so they are not
        // overwritten.
        if (proSettings.Layout != null)
        {
            return;
        }

        var developmentProfile = selectableProfiles.FirstOrDefault(p => p.ProfileKey == "Development");
        if (developmentProfile != null)
        {
            var developmentSettings = _settingsService.GetSettingObject<ShellProfileSettings>(developmentProfile);
            // The whole settings object is replaced, not merged field by field.
            _settingsService.SetSettingObject(developmentSettings, proProfile);
        }
    }

    public void MigrateRecentDocuments(IEnumerable<Contracts.Profile.IProfile> selectableProfiles)
    {
        // A non-empty RecentProjects value counts as existing recents, so no merge is done.
        if (!string.IsNullOrEmpty(_settingsService.GetSettingObject<ShellSettings>().RecentProjects))
        {
            return;
        }

        try
        {
            var allRecentDocuments = GetRecentsFromAllProfiles(selectableProfiles);
            _recentDocumentRepository.Save(allRecentDocuments);
        }
        catch (Exception ex)
        {
            ex.Trace();
        }
    }

    private IList<IDocumentReferenceData> GetRecentsFromAllProfiles(IEnumerable<Contracts.Profile.IProfile> allProfiles)
    {
        var allRecentDocuments = new List<IDocumentReferenceData>();
        // A failure for one profile is traced and skipped so the others are still collected.
        // Documents found in several profiles are added once per profile.
        foreach (var profile in allProfiles)
        {
            try
            {
                var savedRecents = _recentDocumentRepository.GetPerProfileRecentDocuments(profile);
                if (savedRecents.Any())
                {
                    allRecentDocuments.AddRange(savedRecents);
                }
            }
            catch (Exception ex)
            {
                ex.Trace(nameof(GetRecentsFromAllProfiles));
            }
        }

        return allRecentDocuments;
    }
}
