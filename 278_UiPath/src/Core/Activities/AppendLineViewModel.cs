/*
 * Design-time view model for appending a line of text to a file. It extends the text-with-encoding
 * view model with a rule that derives UseDefaultEncoding from the Encoding property and runs again
 * whenever Encoding's value changes.
 */
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using UiPath.Activities.System.Properties;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    [ExcludeFromCodeCoverage]
    internal class AppendLineViewModel : TextActivityWithEncodingAndLocalResourceViewModel
    {
        /// <summary>
        /// The rule and its dependency registration share this name, which is what links changes to
        /// Encoding to the rule.
        /// </summary>
        private const string DefaultEncodingRuleName = "DefaultEncodingRule";
        public DesignInArgument<string> Text { get; set; }
        public DesignInArgument<bool> UseDefaultEncoding { get; set; }
        protected override void InitializeRules()
        {
            base.InitializeRules();
            // If the encoding expression's text is exactly "0", UseDefaultEncoding becomes true
            // and any other text gives false; with no Encoding value, the current setting is kept.
            Rule(DefaultEncodingRuleName, () => UseDefaultEncoding.Value = Encoding.HasValue ? new InArgument<bool>(Encoding.Value.Expression.ToString().Equals(0.ToString())) : UseDefaultEncoding.Value);
        }

        protected override void ManualRegisterDependencies()
        {
            base.ManualRegisterDependencies();
            RegisterDependency(Encoding, nameof(Encoding.Value), DefaultEncodingRuleName);
        }

        public override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            File.Placeholder = UiPath_System_Activities.FilePlaceholder;
            return base.InitializeAsync(activityProperties);
        }
    }
}
