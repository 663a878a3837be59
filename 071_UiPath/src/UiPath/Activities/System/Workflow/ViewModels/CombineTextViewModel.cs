/*
 * Design-time view model that previews joining a list of strings with a separator. A separator
 * list, built once and shared by all instances, offers named SeparatorOptions through an
 * autocomplete widget while still allowing free text. A registered dependency fires
 * SeparatorChangedRule whenever Separator's value changes. The rule maps the literal to a
 * SeparatorOptions member or to UserSpecified. ValidatePreviewParameters must pass before
 * ProcessPreview joins the source using both the literal separator and that key.
 */
using System.Collections.Generic;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Diagnostics.CodeAnalysis;
using UiPath.Core.Activities;
using UiPath.Core.Activities.Storage;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Services;
using UiPath.Shared.Contracts;
using UiPath.Shared.Contracts.Private;
using UiPath.Activities.System.Text;
using System.Linq;
using UiPath.Activities.System.Extensions;
using System;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class CombineTextViewModel : PreviewActivityViewModel
    {
        // Singleton pattern used here to minimize memory usages. 
        private static DataSource<SeparatorOptions> _separatorDataSource;

        public DesignInArgument<IEnumerable<string>> Source { get; set; }

        public DesignInArgument<string> Separator { get; set; }

        public DesignOutArgument<string> Result { get; set; }
        
        public DesignProperty<SeparatorOptions> SeparatorKey { get; set; }

        /// <summary>
        /// Ties the dependency registered in ManualRegisterDependencies to the rule registered in
        /// InitializeRulesAsync, so both must use this same name.
        /// </summary>
        private const string SeparatorChangedRuleName = "SeparatorChanged";

        public CombineTextViewModel(IDesignServices services) : base(services)
        {
            InitializeSeparatorDataSource();
        }
    
        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);
            Source.Widget = new DefaultWidget
            {
                Type = "Collection",
                Metadata = new Dictionary<string, string>()
            };
            Separator.Widget = new DefaultWidget
            {
                Type = "AutoCompleteForExpression",
                Metadata = new Dictionary<string, string>()
            };
            // Suggestions come from the shared list, letting the user pick a named separator or
            // type any other text.
            Separator.DataSource = _separatorDataSource;
        }

        protected override void ManualRegisterDependencies()
        {
            base.ManualRegisterDependencies();
            // nameof yields just "Value", so the generic argument written here does not affect
            // which property is watched.
            RegisterDependency(Separator, nameof(DesignInArgument<ArgumentDto>.Value), SeparatorChangedRuleName);
        }

        protected override async ValueTask InitializeRulesAsync()
        {
            await base.InitializeRulesAsync();
            Rule(SeparatorChangedRuleName, SeparatorChangedRule);
        }
    
        protected override PreviewParametersValidationResult ValidatePreviewParameters()
        {
            var baseResult = base.ValidatePreviewParameters();
            if (baseResult != PreviewParametersValidationResult.AllParametersValid)
                return baseResult;
            
            // Source isn't valid
            Source.Value.TryGetInArgumentValue(out var source);
            // An empty collection is handled the same way as a missing one.
            if (source == null || !source.Any())
            {
                return string.IsNullOrEmpty(Source.Value.GetExpressionText<IEnumerable<string>>())
                    ? PreviewParametersValidationResult.MissingRequiredParameters
                    : PreviewParametersValidationResult.FoundParametersWithExpression;
            }

            // An empty literal separator counts as missing, so a separator of "" never reaches the
            // preview; in both branches Preview is given an explanatory message.
            if (string.IsNullOrEmpty(Separator.Value.GetInArgumentValue()))
            {
                if (string.IsNullOrEmpty(Separator.Value.GetExpressionText<string>()))
                {
                    Preview.Value = UiPath_System_Activities.TextHandlingActivities_PreviewNotAvailableNoResults;
                    return PreviewParametersValidationResult.MissingRequiredParameters;
                }
                Preview.Value = UiPath_System_Activities.TextHandlingActivities_PreviewNotAvailableForExpressions;
                return PreviewParametersValidationResult.FoundParametersWithExpression;
            }

            return PreviewParametersValidationResult.AllParametersValid;
        }

        /// <summary>
        /// Keeps SeparatorKey in sync with the literal value of Separator.
        /// </summary>
        private void SeparatorChangedRule()
        {
            // Example: a literal "\r\n" converts to "NewLine" and parses to
            // SeparatorOptions.NewLine, while text that matches neither a dictionary entry nor an
            // enum name falls back to UserSpecified.
            Separator.TryGetLiteralValue(out var literalSeparator);
            var separatorAsString = ConvertToSeparatorString((string)literalSeparator);

            SeparatorKey.Value = EnumTryParseNoIntegers(separatorAsString, out SeparatorOptions result)
                            ? result
                            : SeparatorOptions.UserSpecified;
        }

        protected override List<string> ProcessPreview()
        {
            Source.Value.TryGetInArgumentValue(out IEnumerable<string> source);
            Separator.TryGetLiteralValue(out var literalSeparator);
            // Both the raw literal separator and the key set by SeparatorChangedRule are passed,
            // so CombineTextWithSeparator has the custom text available when the key is
            // UserSpecified.
            return new List<string>() { CombineText.CombineTextWithSeparator(source, (string)literalSeparator, SeparatorKey.Value) };
        }
        
        private static void InitializeSeparatorDataSource()
        {
            if (_separatorDataSource != null) return;

            // Ids are enum names. Choosing an item stores a literal argument holding that name,
            // and reading back parses the literal, giving the default member for non-literal or
            // unparsable values. UserSpecified is left out because the rule uses it for free text
            // rather than a fixed separator.
            _separatorDataSource = DataSourceBuilder<SeparatorOptions>
                .WithId(s => Enum.GetName(s))
                .WithLabel(s => s.GetLocalizedDisplayName())
                .WithSingleItemConverter(s => ArgumentFactoryHelper.CreateLiteralArgument(Enum.GetName(s)),
                    s => s.TryGetInArgumentValue(out string oldLiteralString)
                        ? (EnumTryParseNoIntegers(oldLiteralString, out SeparatorOptions oldSeparatorEnum) ? oldSeparatorEnum : default)
                        : default)
                .WithData(Enum.GetValues<SeparatorOptions>().Where(s => s != SeparatorOptions.UserSpecified).ToList())
                .Build();
        }

        /// <summary>
        /// Does the same thing as <see cref="Enum.TryParse{TEnum}(string?, out TEnum)"/>
        /// but also returns false if the value is an interpreted integer. 
        /// </summary>
        private static bool EnumTryParseNoIntegers(string value, out SeparatorOptions result)
        {
            // Enum.TryParse accepts numeric strings, so "1" would succeed with whatever value has
            // that number, even an undefined one; rejecting integers keeps a literal digit
            // separator as UserSpecified.
            if (int.TryParse(value, out _))
            {
                result = default;
                return false;
            }

            return Enum.TryParse(value, out result);
        }

        private static string ConvertToSeparatorString(string s)
        { 
            // Any newline form maps to "NewLine". Otherwise, an entry in
            // SplitText.SeparatorOptionsDictionary whose value equals s yields its key's name. A
            // miss gives the default pair, whose null Value leaves s unchanged.
            return new[] { "\r\n", "\r", "\n" }.Contains(s)
                ? SeparatorOptions.NewLine.ToString()
                : SplitText.SeparatorOptionsDictionary.FirstOrDefault(x => x.Value == s).Value != null
                    ? SplitText.SeparatorOptionsDictionary.FirstOrDefault(x => x.Value == s).Key.ToString() 
                    : s;
        }
    }
}
