using System.Collections.Generic;
using System.Windows.Input;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// Describes a menu entry: its label, tooltip, the command it runs with its parameter, and, for a
    /// menu, its children. The key (one of <see cref="KnownUIElements"/> for the entries the studio
    /// knows) tells entries apart; a stub entry stands for children that are still loading.
    /// </summary>
    public class NestedMenuItem : ActionControlDescription
    {
        public NestedMenuItem()
        {
        }

        public NestedMenuItem(string key)
        {
            Key = key;
        }

        public string Key { get; }

        /// <summary>Runs when the item's submenu opens (such as to fill it); null: nothing.</summary>
        public System.Windows.Input.ICommand SubmenuOpenedCommand { get; set; }

        public string Tooltip { get; set; }

        public new ICommand Command { get; set; }

        public NestedMenuItemType Type { get; set; }

        public NestedMenuItemPosition Position { get; set; }

        public bool IsSeparator { get; set; }

        /// <summary>Where the entry sorts among its siblings (lower first).</summary>
        public int Order { get; set; }

        public object Tag { get; set; }

        public IEnumerable<NestedMenuItem> Children { get; set; }
    }

    public enum NestedMenuItemType
    {
        MenuItem,
        Menu,
        Submenu,
        Stub
    }

    public enum NestedMenuItemPosition
    {
        Default,
        Top
    }

    /// <summary>The keys of the ribbon groups, tabs and menu entries that the studio and its plug-ins share.</summary>
    public static class KnownUIElements
    {
        public const string DesignTab = nameof(DesignTab);
        public const string DebugGroup = nameof(DebugGroup);
        public const string DeployGroup = nameof(DeployGroup);
        public const string ValidateGroup = nameof(ValidateGroup);
        public const string ToolsGrid = nameof(ToolsGrid);
        public const string LoadingMenuItem = nameof(LoadingMenuItem);
        public const string NoOptionsMenuItem = nameof(NoOptionsMenuItem);
        public const string NumericEditorMenuItem = nameof(NumericEditorMenuItem);
        public const string TimeSpanEditorMenuItem = nameof(TimeSpanEditorMenuItem);
        public const string DateTimeEditorMenuItem = nameof(DateTimeEditorMenuItem);
        public const string DateOptionsEditorMenuItem = nameof(DateOptionsEditorMenuItem);
        public const string OffSetEditorMenuItem = nameof(OffSetEditorMenuItem);
        public const string TextComposerMenuItem = nameof(TextComposerMenuItem);
        public const string ConditionBuilderMenuItem = nameof(ConditionBuilderMenuItem);
    }
}
