/*
 * Design-time view model for a text-splitting activity: it sets up the Separator field, keeps
 * SeparatorKey in step with it, and builds a preview by splitting Source. Separator gets an
 * autocomplete widget backed by one static data source. That source lists every SeparatorOptions
 * name except Other and is built by the first instance's constructor. When Separator.Value
 * changes, the registered SeparatorChanged rule maps the literal text to a SeparatorOptions key,
 * or to Other when nothing matches. ProcessPreview passes both the raw literal and that key to
 * SplitTextBySeparator.
 */
using System.Activities;


using UiPath.Activities.System.Extensions;
using UiPath.Activities.System.Properties;
using UiPath.Core.Activities;

using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Services;

using System.Activities.DesignViewModels;

namespace UiPath.Activities.System.Workflow.ViewModels
{


    internal sealed class SplitTextViewModel : TextHandlingActivitiesBaseViewModel<string>
    {
        /// <summary>
        /// Shared key that links the dependency registered in ManualRegisterDependencies to the
        /// rule added in InitializeRulesAsync; both must use the same string or the rule never
        /// fires.
        /// </summary>
        private const string SeparatorChangedRuleName = "SeparatorChanged";

        /// <summary>
        /// Static, so every instance reuses the same source once it has been built.
        /// </summary>
        private static DataSource<Text.SeparatorOptions>? _separatorDataSource;

        public DesignInArgument<string> Separator { get; set; }

        /// <summary>
        /// Set by SeparatorChangedRule from the Separator text, and passed to the split when the
        /// preview is built.
        /// </summary>
        public DesignProperty<Text.SeparatorOptions> SeparatorKey { get; set; }

        public DesignOutArgument<IEnumerable<string>> Results { get; set; }

        public SplitTextViewModel(IDesignServices services) : base(services)
        {
            InitializeSeparatorDataSource();
        }

        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue>? activityProperties = null)
        {
            // Base initialization runs first, so the widget and data source set below replace
            // anything the base set on Separator.
            await base.InitializeAsync(activityProperties);

            Separator.Widget = new DefaultWidget
            {
                Type = "AutoCompleteForExpression",
                Metadata = new Dictionary<string, string>()
            };

            // The static data source, built by the first view model's constructor.
            Separator.DataSource = _separatorDataSource;
        }

        protected override  void ManualRegisterDependencies()
        {
            base.ManualRegisterDependencies();
            // Makes a change to Separator.Value trigger SeparatorChangedRule, which updates
            // SeparatorKey.
            RegisterDependency(Separator, nameof(Separator.Value), SeparatorChangedRuleName);
        }

        protected override async ValueTask InitializeRulesAsync()
        {
            await base.InitializeRulesAsync();
            Rule(SeparatorChangedRuleName, SeparatorChangedRule);
        }

        protected override PreviewActivityViewModel.PreviewParametersValidationResult ValidatePreviewParameters()
        {
            var validationResult = base.ValidatePreviewParameters();

            // The separator checks run only when the base checks pass, so a base failure such as a
            // missing Source is returned unchanged.
            if (validationResult == PreviewActivityViewModel.PreviewParametersValidationResult.AllParametersValid)
            {
                // No literal separator: an empty expression counts as missing, while a non-empty
                // one is an expression that cannot be previewed.
                if (string.IsNullOrEmpty(Separator.Value.GetInArgumentValue()))
                {
                    if (string.IsNullOrEmpty(Separator.Value.GetExpressionText()))
                    {
                        Preview.Value = UiPath_System_Activities.TextHandlingActivities_PreviewNotAvailableNoResults;
                        return PreviewActivityViewModel.PreviewParametersValidationResult.MissingRequiredParameters;
                    }

                    Preview.Value = UiPath_System_Activities.TextHandlingActivities_PreviewNotAvailableForExpressions;
                    return PreviewActivityViewModel.PreviewParametersValidationResult.FoundParametersWithExpression;
                }
            }

            return validationResult;
        }

        private void SeparatorChangedRule()
        {
            // The success flag is ignored; a non-literal separator leaves separatorValue null, and
            // in this path that ends as Other.
            Separator.TryGetLiteralValue(out string? separatorValue);

            var separatorKeyAsStr = ConvertToSeparatorString(separatorValue);

            // For example, a literal "3" fails the integer guard and yields Other. A text that
            // matches a SeparatorOptionsDictionary value yields that key instead.
            SeparatorKey.Value = EnumTryParseNoIntegers(separatorKeyAsStr, out Text.SeparatorOptions result)
                ? result
                : Text.SeparatorOptions.Other;
        }

        protected override List<string> ProcessPreview()
        {
            var input = Source.Value.GetInArgumentValue();

            // Uses the same literal read as SeparatorChangedRule, so the preview splits with the
            // text the key was derived from.
            Separator.TryGetLiteralValue(out string? separatorValue);

            return Text.SplitText.SplitTextBySeparator(input, separatorValue, SeparatorKey.Value);
        }

        private static void InitializeSeparatorDataSource()
        {
            // Later constructions return here and reuse the first source.
            if (_separatorDataSource != null)
            {
                return;
            }

            // Other is the fallback for unmatched text, so it is not offered as a selectable item.
            var allowedSeparators = Enum.GetValues<Text.SeparatorOptions>().Where(s => s != Text.SeparatorOptions.Other).ToList();

            _separatorDataSource = DataSourceBuilder<Text.SeparatorOptions>
                .WithId(s => Enum.GetName(s)!)
                .WithLabel(s => s.GetLocalizedDisplayName())
                .WithSingleItemConverter(
                    s => ArgumentFactoryHelper.CreateLiteralArgument(Enum.GetName(s)),
                    s =>
                    {
                        if (s.TryGetInArgumentValue(out var value))
                        {
                            EnumTryParseNoIntegers(value!, out var result);
                            return result;
                        }

                        return Text.SeparatorOptions.Other;
                    })
                .WithData(allowedSeparators)
                .Build();
        }

        private static bool EnumTryParseNoIntegers(string value, out Text.SeparatorOptions result)
        {
            // Checked first because Enum.TryParse accepts numeric strings such as "3" and would
            // map them to the member with that value.
            if (int.TryParse(value, out _))
            {
                result = Text.SeparatorOptions.Other;
                return false;
            }

            return Enum.TryParse(value, out result);
        }

        /// <summary>
        /// Returns the name of the SeparatorOption value that matches the separator string
        /// because is paired with the value given in the "Separator" parameter
        /// </summary>
        private static string ConvertToSeparatorString(string? s)
        {
            if (Text.SplitText.NewLineSeparatorArray.Contains(s))
            {
                // there is an overlap between \n and \r\n so we have to return \n instead of CrLf
                return Text.SeparatorOptions.NewLine.ToString();
            }

            // Reverse lookup of the first key whose separator string equals s. A default pair has
            // a null Value, so with no match the text itself is returned and can still parse as an
            // enum name.
            var result = Text.SplitText.SeparatorOptionsDictionary.FirstOrDefault(x => x.Value == s);
            return result.Value == null ? s! : result.Key.ToString();
        }
    }




}
