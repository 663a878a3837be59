/*
 * Drives the design-time panel for splitting text at a separator and keeps SeparatorKey consistent
 * with the Separator text. InitializeAsync attaches the separator autocomplete builder to
 * Separator as a dynamic data source service. ManualRegisterDependencies ties changes of
 * Separator.Value to a rule name, and InitializeRulesAsync binds that name to
 * SeparatorChangedRule. The rule maps the literal separator back to an enum name and falls back to
 * Custom.
 */
using System;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;
using UiPath.Activities.System.Programming.String;

namespace UiPath.Core.Activities
{
    internal class TextToLeftRightViewModel : DesignPropertiesViewModel
    {
        /// <summary>
        /// Both the dependency registration and the rule definition use this name, so the two must
        /// stay identical for a Separator change to run the rule.
        /// </summary>
        private const string SeparatorChangedRuleName = "SeparatorChanged";
        private readonly IAccessProvider _tokenProvider;

        private SeparatorDynamicDataSourceBuilder _separatorDynamicDataSourceBuilder;

        public DesignInArgument<string> FullText { get; set; }
        public DesignProperty<TextToLeftRight.DefaultSeparators> SeparatorKey { get; set; }
        public DesignInArgument<string> Separator { get; set; }
        public DesignProperty<bool> CaseSensitiveSeparator { get; set; }
        public DesignOutArgument<string> TextToLeft { get; set; }
        public DesignOutArgument<string> TextToRight { get; set; }
        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);
            // A new builder is created on each initialization and receives the token provider
            // field.
            _separatorDynamicDataSourceBuilder = new SeparatorDynamicDataSourceBuilder(_tokenProvider);
            // Dynamic queries must be enabled for the registered builder to supply suggestions to
            // the autocomplete widget.
            Separator.SupportsDynamicDataSourceQuery = true;
            Separator.RegisterService<IDynamicDataSourceBuilder>(_separatorDynamicDataSourceBuilder);
            Separator.Widget = new DefaultWidget()
            {
                Type = "AutoCompleteForExpression",
                Metadata = new Dictionary<string, string>()
            };
        }
        protected override void ManualRegisterDependencies()
        {
            base.ManualRegisterDependencies();
            RegisterDependency(Separator, nameof(Separator.Value), SeparatorChangedRuleName);
        }
        protected override ValueTask InitializeRulesAsync()
        {
            // Binds the rule name to its handler before the base rules are initialized.
            Rule(SeparatorChangedRuleName, SeparatorChangedRule);
            return base.InitializeRulesAsync();
        }
        private void SeparatorChangedRule()
        {
            // If the argument holds no literal, value stays null.
            Separator.TryGetLiteralValue(out object value);
            var newSeparatorValue = SeparatorUtils.ToSeparatorString((string)value);
            // A separator whose mapped name parses as a member, such as one mapped to "Comma",
            // selects that member; text that maps to no enum name selects Custom.
            SeparatorKey.Value = Enum.TryParse(newSeparatorValue, out TextToLeftRight.DefaultSeparators result) ? result : TextToLeftRight.DefaultSeparators.Custom;
        }
    }
}
