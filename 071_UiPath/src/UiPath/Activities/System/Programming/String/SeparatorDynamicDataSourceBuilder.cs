/*
 * Supplies the searchable list of separator choices as a dynamic data source. The constructor
 * collects every DefaultSeparators name except NONE and builds one DataSource whose ids, labels
 * and argument conversion go through SeparatorUtils and the label table. Each search then filters
 * and pages those names and writes the result into that same DataSource before returning it. The
 * older overload without paging forwards to the paged one.
 */
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;
using UiPath.Activities.System.Properties;
using UiPath.Core.Activities.TextToLeftRight;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Services;

namespace UiPath.Activities.System.Programming.String
{
    internal class SeparatorDynamicDataSourceBuilder : IDynamicDataSourceBuilder
    {
        protected IList<string> _separators;
        protected readonly IAccessProvider _tokenProvider;

        internal DataSource<string> SeparatorDataSource { get; set; }

        public SeparatorDynamicDataSourceBuilder(IAccessProvider tokenProvider)
        {
            _tokenProvider = tokenProvider;
            // Enum.GetValues lists members in ascending value order, so the choices follow the
            // enum's values; names, not characters, are stored.
            _separators = Enum.GetValues<DefaultSeparators>()
                .Where(s => s != DefaultSeparators.NONE)
                .Select(s => s.ToString()).ToList();

            ConfigureSeparatorDataSource();
        }

        public virtual async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, int skip, CancellationToken ct = default)
        {
            // Each call overwrites Data on the single shared SeparatorDataSource, so the returned
            // object holds only the latest search. With searchText "" every name matches because
            // Contains of an empty string is true; skip 2 and limit 3 then give the third to fifth
            // names.
            SeparatorDataSource.Data = this._separators.Where(s => MatchesPattern(s, searchText)).Skip(skip).Take(limit).ToArray();
            return SeparatorDataSource;
        }

        [Obsolete("Please use the override that supports pagination!")]
        public virtual async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, CancellationToken ct = default)
        {
            // Paging starts at the first match.
            return await GetDynamicDataSourceAsync(searchText, limit, 0, ct);
        }

        private bool MatchesPattern(string separator, string searchText)
        {
            // A name matches by case-insensitive substring, so "com" finds Comma.
            bool containsPattern = separator.Contains(searchText, StringComparison.InvariantCultureIgnoreCase);
            // A name also matches when its separator character equals the search text exactly,
            // which lets a user type the character itself.
            bool hasEqualTextChar = SeparatorUtils.ToSeparatorCharacter(separator)?.Equals(searchText) == true;
            return containsPattern || hasEqualTextChar;
        }

        private void ConfigureSeparatorDataSource()
        {
            // Items are identified by their separator character, falling back to the name when
            // SeparatorUtils gives none, and labels fall back to the raw name. Writing stores the
            // character as a literal argument; reading maps an input argument's string back to a
            // name, or yields null when no value can be read.
            SeparatorDataSource = DataSourceBuilder<string>.WithId(s => SeparatorUtils.ToSeparatorCharacter(s) ?? s)
                .WithLabel(s => DefaultSeparatorLabels.GetValueOrDefault(s) ?? s)
                .WithSingleItemConverter(
                    ToArgument: s => ArgumentFactoryHelper.CreateLiteralArgument(SeparatorUtils.ToSeparatorCharacter(s)),
                    FromArgument: s => s.TryGetInArgumentValue(out string text) ? SeparatorUtils.ToSeparatorString(text) : default
                )
                .Build();
        }

        /// <summary>
        /// Display labels keyed by enum name; the printable separators also show their character in
        /// parentheses, while the whitespace ones show only the text.
        /// </summary>
        private static readonly Dictionary<string, string> DefaultSeparatorLabels = new()
        {
            { DefaultSeparators.NewLine.ToString(), UiPath_System_Activities.TextToLeftRight_NewLineSeparator },
            { DefaultSeparators.Space.ToString(), UiPath_System_Activities.TextToLeftRight_SpaceSeparator },
            { DefaultSeparators.Tab.ToString(), UiPath_System_Activities.TextToLeftRight_TabSeparator },
            { DefaultSeparators.Comma.ToString(), $"{UiPath_System_Activities.TextToLeftRight_CommaSeparator} ( , )" },
            { DefaultSeparators.Colon.ToString(), $"{UiPath_System_Activities.TextToLeftRight_ColonSeparator} ( : )" },
            { DefaultSeparators.SemiColon.ToString(), $"{UiPath_System_Activities.TextToLeftRight_SemiColonSeparator} ( ; )" },
            { DefaultSeparators.EqualsSign.ToString(), $"{UiPath_System_Activities.TextToLeftRight_EqualsSignSeparator} ( = )" },
        };
    }
}
