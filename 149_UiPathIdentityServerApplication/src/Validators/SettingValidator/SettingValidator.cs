/*
 * Validates one setting before it is stored. ValidateAsync rejects an empty key and blocks
 * application-only keys outside the host partition. It then picks a check by the exact key:
 * password complexity JSON, an integer range, or a parse to bool or int. Parsing uses
 * TypeDescriptor converters with the invariant culture, and the range checks reuse that parse, so
 * a value must have the right type before its range is checked. Keys not listed in the switch pass
 * without any value check.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Resources.Server;

namespace UiPath.IdentityServer.Application.Validators.SettingValidator
{
    public class SettingValidator : ISettingValidator<Setting>
    {
        private readonly IPartitionService _partitionService;
        /// <summary>
        /// 30 days in seconds: 30 × 86,400 = 2,592,000.
        /// </summary>
        private static readonly int MaxLockoutSeconds = (int)TimeSpan.FromDays(30).TotalSeconds;
        private const int MaxExpirationDays = 120;
        private const int MaxPreviousUseLimit = 10;
        private const int MaxFailedAccessAttemptsBeforeLockoutLowerLimit = 2;
        private const int MaxFailedAccessAttemptsBeforeLockoutUpperLimit = 10;

        public SettingValidator(IPartitionService partitionService)
        {
            _partitionService = partitionService;
        }

        public async Task ValidateAsync(Setting setting)
        {
            // Also catches a null setting, so the reads of setting below cannot dereference null.
            if (string.IsNullOrWhiteSpace(setting?.Key))
            {
                throw new ArgumentException(Resource.SettingKeyCannotBeEmpty);
            }

            // The host partition may hold any key; other partitions are refused keys that are
            // application-only.
            var hostPartition = await _partitionService.GetHostPartitionAsync();
            if (setting.PartitionId != hostPartition.Id)
            {
                var isGeneric = SettingsCollections.ExclusiveApplicationSettings.Contains(setting.Key);
                if (isGeneric)
                {
                    throw new ArgumentException(
                        string.Format(Resource.SettingKeyCannotBeEmpty, setting.Key));
                }
            }

            // The switch matches keys case-sensitively, unlike the case-insensitive sets above. A
            // key spelled with different casing therefore skips its value check.
            switch (setting.Key)
            {
                case "Auth.Password.PasswordComplexity":
                    ValidatePasswordComplexity(setting);
                    break;
                case "Auth.Password.DefaultExpirationDays":
                    // Required: a null value goes to the parser and fails there. The range is 0 to
                    // 120 days, inclusive.
                    ValidateSettingWithinRange(setting, 0, MaxExpirationDays, required: true);
                    break;
                case "Auth.Password.PreviousUseLimit":
                    ValidateSettingWithinRange(setting, 0, MaxPreviousUseLimit, required: true);
                    break;
                case "Auth.UserLockOut.DefaultAccountLockoutSeconds":
                    // Optional: a null value passes. Otherwise the value must be an int from 0 to
                    // 2,592,000.
                    ValidateSettingWithinRange(setting, 0, MaxLockoutSeconds, required: false);
                    break;
                case "Auth.UserLockOut.MaxFailedAccessAttemptsBeforeLockout":
                    // Optional, with an allowed range of 2 to 10 attempts, inclusive.
                    ValidateSettingWithinRange(setting, MaxFailedAccessAttemptsBeforeLockoutLowerLimit
                        , MaxFailedAccessAttemptsBeforeLockoutUpperLimit, required: false);
                    break;
                case "Auth.UserLockOut.IsEnabled":
                case "Auth.Password.ShouldChangePasswordAfterFirstLogin":
                case "Auth.AllowChangePassword":
                case "Auth.RememberMe.Enabled":
                    // Only the parse is checked; the parsed value is thrown away.
                    ValidateSettingType<bool>(setting, required: true, out _);
                    break;
                case "Auth.CookieExpireMinutes":
                    ValidateSettingType<int>(setting, required: true, out _);
                    break;
            }
        }

        private static void ValidatePasswordComplexity(Setting setting)
        {
            PasswordComplexitySetting complexitySetting;
            // Any deserialization failure is turned into an ArgumentException that names the key
            // and value, including malformed JSON and a null value.
            try
            {
                complexitySetting =
                    JsonConvert.DeserializeObject<PasswordComplexitySetting>(setting.Value);
            }
            catch
            {
                throw new ArgumentException(string.Format(Resource.SettingValueIsInvalid, setting.Key,
                    setting.Value));
            }

            // Only Length is range-checked, from 6 to 14 inclusive, and a missing Length is
            // accepted. The error names the key with ".Length" appended.
            if (complexitySetting.Length.HasValue)
                ValidateWithinRange($"{setting.Key}.Length", complexitySetting.Length.Value, min: 6, max: 14);
        }

        private static void ValidateSettingWithinRange<T>(
            Setting setting,
            T min,
            T max,
            bool required) where T : IComparable
        {
            // For an optional setting, a null value skips both the parse and the range check.
            if (!required && setting.Value == null)
            {
                return;
            }
            ValidateSettingType<T>(setting, required, out var value);
            // T is inferred from min and max, so the bounds and the parsed value share one type;
            // every call above uses int.
            ValidateWithinRange(setting.Key, value, min, max);
        }

        private static void ValidateWithinRange<T>(string name, T value, T min, T max)
            where T : IComparable
        {
            // Both bounds are inclusive: with min 0 and max 10, the values 0 and 10 pass and 11
            // fails.
            if (value.CompareTo(min) == -1 || value.CompareTo(max) == 1)
                throw new ArgumentException(string.Format(Resource.SettingValueShouldBeInRange,
                        name, value, min, max));
        }

        private static void ValidateSettingType<T>(Setting setting, bool required, out T value)
        {
            if (!required && setting.Value == null)
            {
                value = default;
                return;
            }
            // For bool, "true" or "False" parse; for int, "12" parses but "12.5" fails and throws
            // here.
            if (!TryParse<T>(setting.Value, out value))
            {
                throw new ArgumentException(string.Format(Resource.InvalidSettingWithExpectedType,
                    setting.Key, setting.Value, typeof(T).Name));
            }
        }

        /// <summary>
        /// Any converter exception, such as a format error, becomes false with a default result, so
        /// callers have a single failure path.
        /// </summary>
        private static bool TryParse<T>(string test, out T result)
        {
            try
            {
                var typeConverter = TypeDescriptor.GetConverter(typeof(T));
                // The invariant culture keeps number parsing the same whatever the server's
                // locale.
                result = (T)typeConverter.ConvertFromString(null, CultureInfo.InvariantCulture, test);
                return true;
            }
            catch
            {
                result = default(T);
                return false;
            }
        }
    }
}
