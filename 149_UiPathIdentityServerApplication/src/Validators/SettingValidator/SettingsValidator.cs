/*
 * Checks a batch of settings for incomplete groups. When a trigger key from
 * SettingsCollections.SubSettingsSets is present, every key in its group must be present too,
 * compared without regard to case. Only keys are examined, never values. Missing keys from all
 * groups are collected and reported together in one ArgumentException.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Resources.Server;

namespace UiPath.IdentityServer.Application.Validators.SettingValidator
{
    public class SettingsValidator : ISettingValidator<Setting[]>
    {
        public Task ValidateAsync(Setting[] setting)
        {
            // if there are no settings which are part of a set, we can just skip any checks
            if (setting.All(x => !SettingsCollections.SubSettingsSets.Contains(x.Key)))
                return Task.CompletedTask;
            // Keys that differ only in case collapse into one entry here.
            ImmutableHashSet<string> allKeys = ImmutableHashSet.CreateRange(StringComparer.InvariantCultureIgnoreCase, setting.Select(x => x.Key));
            // For example, a batch with only Email.Smtp.Host and Email.Smtp.Port reports the user
            // name, password and sender address keys as missing.
            List<string> list = allKeys.SelectMany(settingName => GetMissingSettings(settingName, allKeys)).SelectMany(@set => @set).ToList();
            return !list.Any() ? Task.CompletedTask : throw new ArgumentException("The settings cannot be saved because the following keys are missing: " + string.Join(",", list) + ".");
        }

        private static IEnumerable<ISet<string>> GetMissingSettings(
          string settingName,
          ImmutableHashSet<string> allKeys)
        {
            // A key that is not a trigger yields nothing.
            if (SettingsCollections.SubSettingsSets.Contains(settingName))
            {
                ImmutableHashSet<string>[] groups = SettingsCollections.SubSettingsSets[settingName].ToArray();
                bool any = false;
                foreach (ImmutableHashSet<string> mustAllBeDefined in groups)
                {
                    ImmutableHashSet<string> definedKeysFromGroup = mustAllBeDefined.Intersect(allKeys);
                    if (!definedKeysFromGroup.IsEmpty)
                    {
                        any = true;
                        if (definedKeysFromGroup.Count != mustAllBeDefined.Count)
                            yield return mustAllBeDefined.Except(definedKeysFromGroup);
                    }
                }
                // If no group had any key present, every group is reported whole. For example, the
                // SMTP host on its own reports all four companion keys.
                if (any)
                    yield break;
                foreach (ImmutableHashSet<string> immutableHashSet in groups)
                    yield return immutableHashSet;
            }
        }
    }
}
