using System.Linq;
using UiPath.Activities.Api.Workflow.Controls.Wrappers;
using UiPath.Activities.Api.Workflow.Settings;
using UiPath.Activities.Api.Workflow.Settings.Wrappers;
using UiPath.Studio.Activities.Api.Settings;
using UiPath.Studio.Api.Controls;
using UiPath.Studio.Api.Controls.Base;
using Xunit;

namespace Enterprise.Tests.P431
{
    public class SettingsControlFactoryTests
    {
        [Fact]
        public void BoolSettingGetsAToggleEditorCarryingTheSettingsFlags()
        {
            var setting = new SingleValueEditorDescription<bool>
            {
                Key = "Excel.Visible", Label = "Visible", Description = "Show the window", DefaultValue = true,
                IsReadOnly = true, IsDesignTime = true, RequiresPackageReload = true
            };

            Assert.True(new SettingsControlFactory().TryCreateSettingControl(setting, out var editor));

            Assert.Equal(("Excel.Visible", "Visible", "Show the window"), (editor.Key, editor.Label, editor.Description));
            Assert.True(editor.IsDesignTime && editor.RequiresPackageReload);
            var toggle = Assert.IsType<ToggleDescription>(editor.Control);
            Assert.True(toggle.DefaultValue && toggle.IsReadOnly);
        }

        [Fact]
        public void MultipleSelectorDefaultsAreJoinedAndTheWrappedEditorSplitsThemBack()
        {
            var setting = new MultipleValuesSelectorDescription
            {
                Key = "Mail.Folders", Label = "Folders", Values = new[] { "a", "b", "c" }, DefaultValues = new[] { "a", "b" }, IsDesignTime = true
            };
            Assert.True(new SettingsControlFactory().TryCreateSettingControl(setting, out var editor));
            var combo = Assert.IsType<ComboBoxDescription>(editor.Control);
            Assert.Equal("a|b", combo.DefaultValue);
            Assert.True(combo.AllowMultipleSelection);

            var wrapper = new SettingsEditorControlWrapper();
            wrapper.InitFrom(editor);

            Assert.Equal(("Mail.Folders", "Folders", true), (wrapper.Key, wrapper.Label, wrapper.IsDesignTime));
            var comboWrapper = Assert.IsType<ComboBoxDescriptionWrapper>(wrapper.Control);
            Assert.Equal(new[] { "a", "b" }, comboWrapper.SelectedValues);
            Assert.Equal(new[] { "a", "b", "c" }, comboWrapper.Items);
            Assert.True(comboWrapper.AllowMultipleSelection);
        }

        [Fact]
        public void NumericSettingsGetANumericBoxThatIsWrappedByItsGenericWrapper()
        {
            var factory = new SettingsControlFactory();
            Assert.True(factory.TryCreateSettingControl(new SingleValueEditorDescription<int> { Key = "Timeout", DefaultValue = 30, Validate = v => v < 0 ? "negative" : null }, out var intEditor));
            Assert.True(factory.TryCreateSettingControl(new SingleValueEditorDescription<double> { Key = "Ratio", DefaultValue = 0.5 }, out var doubleEditor));

            var numericBox = Assert.IsType<NumericBoxDescription<int>>(intEditor.Control);
            Assert.Equal("negative", numericBox.Validate(-1));
            var wrapper = new SettingsEditorControlWrapper();
            wrapper.InitFrom(intEditor);
            Assert.Equal(30, Assert.IsType<NumericBoxDescriptionWrapper<int>>(wrapper.Control).DefaultValue);
            Assert.IsType<NumericBoxDescription<double>>(doubleEditor.Control);
        }

        [Fact]
        public void SettingsThatNoFactoryHandlesGetNoEditor()
        {
            var factory = new SettingsControlFactory();

            Assert.False(factory.TryCreateSettingControl(new SingleValueSelectorDescription { Key = "Empty", Values = new string[0] }, out var editor));
            Assert.Null(editor);
            Assert.False(factory.TryCreateSettingControl(new MultipleValuesSelectorDescription { Key = "NoValues" }, out _));
            Assert.False(factory.TryCreateSettingControl(new SingleValueEditorDescription<long> { Key = "Long" }, out _));
        }

        [Fact]
        public void SelectorKeepsAReadOnlyFlagAndOffersItsValues()
        {
            Assert.True(new SettingsControlFactory().TryCreateSettingControl(
                new SingleValueSelectorDescription { Key = "Mode", Values = new[] { "Fast", "Safe" }, DefaultValue = "Safe", IsReadOnly = true }, out var editor));

            var combo = Assert.IsType<ComboBoxDescription>(editor.Control);
            Assert.Equal(new[] { "Fast", "Safe" }, combo.Items);
            Assert.Equal("Safe", combo.DefaultValue);
            Assert.True(combo.IsReadOnly);
            Assert.False(combo.AllowMultipleSelection);
        }

        [Fact]
        public void EachControlKindGetsItsWrapperAndAnUnknownKindNone()
        {
            var selector = new ControlWrapperSelector();

            Assert.True(Assert.IsType<CheckBoxDescriptionWrapper>(selector.Wrap(new CheckBoxDescription { DefaultValue = true })).DefaultValue);
            Assert.Equal("x", Assert.IsType<TextBoxDescriptionWrapper>(selector.Wrap(new TextBoxDescription { DefaultValue = "x" })).DefaultValue);
            Assert.Equal(new[] { "1", "2" }, Assert.IsType<RadioButtonGroupDescriptionWrapper>(selector.Wrap(new RadioButtonGroupDescription { Items = new[] { "1", "2" } })).Items);
            Assert.Null(selector.Wrap(new OtherControl()));
        }

        [Fact]
        public void CategoryListsSectionSettingsFirstThenTopLevelOnesOnce()
        {
            var category = new SettingsCategoryWrapper();
            category.InitFrom(new SettingsCategory { Key = "Mail", Header = "Mail", Description = "Mail settings", IsHidden = true, IsDesignTime = true });
            var shared = new SettingsEditorControlWrapper { Key = "shared" };
            var section = new SettingsSectionWrapper();
            section.InitFrom(new SettingsSection { Key = "Smtp", Title = "SMTP", IsExpanded = true });
            section.AddSetting(new SettingsEditorControlWrapper { Key = "port" });
            section.AddSetting(shared);
            category.AddSection(section);
            category.AddEditorControl(new SettingsEditorControlWrapper { Key = "top" });
            category.AddEditorControl(shared);

            Assert.Equal(new[] { "port", "shared", "top" }, category.EnumerateSettingsControls().Select(s => s.Key));
            Assert.Equal(("Mail", "Mail settings", true, true), (category.Header, category.Description, category.IsHidden, category.IsDesignTime));
            Assert.Equal(("Smtp", "SMTP", true), (section.Key, section.Title, section.IsExpanded));
        }

        private sealed class OtherControl : ControlDescriptionBase
        {
        }
    }
}
