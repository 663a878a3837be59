/*
 * Builds a custom theme by copying the resource dictionaries that each registered catalog derived
 * from SystemThemeCatalogBase supplies for a base theme, and relabelling those copies under a
 * custom theme name, with an optional tint on their state colors. After all copies, one more
 * dictionary reference is appended whose brushes are computed in code from an accent color given
 * as a hex web color string. That nested reference picks one of two brush tables: a smaller one
 * that colors tab strips, buttons, scroll glyphs and the status bar, or a larger one that also
 * paints the window title bar, window borders and caption buttons. Both tables map groups of
 * resource keys to one frozen brush per group, so many keys share a single brush instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ActiproSoftware.Windows.Media;
using ActiproSoftware.Windows.Themes;
using Colors = System.Windows.Media.Colors;

namespace UiPath.Studio.App.Desktop.Themes
{
    /// <summary>
    /// A theme catalog whose dictionary list is fixed at construction from the options passed in;
    /// none of the options can change later, so a different accent or base theme needs a new
    /// instance.
    /// </summary>
    public sealed class CustomThemeCatalog : ThemeCatalogBase
    {
        /// <summary>
        /// Theme name that every reference yielded here is registered under, both the relabelled
        /// copies and the accent reference.
        /// </summary>
        private readonly string _customTheme;
        /// <summary>
        /// Theme name passed to each system catalog to choose which dictionaries get copied; a
        /// catalog that returns no references for it contributes nothing, leaving only the accent
        /// reference.
        /// </summary>
        private readonly string _baseTheme;
        /// <summary>
        /// Hex color string, parsed by FromWebColor only when the nested reference builds its
        /// dictionary, not in this constructor.
        /// </summary>
        private readonly string _accentColor;
        /// <summary>
        /// Optional hex color for the State tint groups; null or empty skips tinting entirely.
        /// </summary>
        private readonly string _listStateBase;
        /// <summary>
        /// Passed on to the nested reference, where true selects the colored title bar table and
        /// false the simple one.
        /// </summary>
        private readonly bool _accentTitleBar;
        /// <summary>
        /// Passed on to the nested reference; only the simple table reads it, to lighten selected
        /// and hover foregrounds.
        /// </summary>
        private readonly bool _isDarkTheme;

        /// <summary>
        /// Stores the options, then assigns the dictionary list; the fields must hold their values
        /// before that list is enumerated, since the iterator reads them.
        /// </summary>
        public CustomThemeCatalog(string customTheme, string baseTheme, string accentColor, string listStateBase = null, bool accentTitleBar = true, bool isDarkTheme = false)
        {
            _customTheme = customTheme;
            _baseTheme = baseTheme;
            _accentColor = accentColor;
            _listStateBase = listStateBase;
            _accentTitleBar = accentTitleBar;
            _isDarkTheme = isDarkTheme;

            // GetDictionaryReferences is an iterator, so this stores a deferred sequence: no
            // catalog is queried here, and each enumeration of DictionaryReferences re-reads the
            // current RegisteredCatalogs and creates new reference objects.
            DictionaryReferences = GetDictionaryReferences();
        }

        /// <summary>
        /// Get-only override, assigned once in the constructor.
        /// </summary>
        public override IEnumerable<ThemedResourceDictionaryReference> DictionaryReferences { get; }

        /// <summary>
        /// Yields references in a fixed order: for each system catalog, in registration order,
        /// every reference it returns for the base theme, then the accent reference last. For
        /// example, two catalogs returning three references each give seven references, the seventh
        /// being the accent one.
        /// </summary>
        private IEnumerable<ThemedResourceDictionaryReference> GetDictionaryReferences()
        {
            // Where is lazy as well, so the type filter runs during enumeration rather than when
            // the catalog is constructed.
            var catalogs = ThemeManager.RegisteredCatalogs.Where(c => c is SystemThemeCatalogBase);
            if (catalogs != null)
            {
                foreach (var catalog in catalogs)
                {
                    // Asks this catalog for the dictionaries it defines for the base theme name.
                    var dictionaryReferences = catalog.GetDictionaryReferencesForTheme(_baseTheme);
                    foreach (var r in dictionaryReferences)
                    {
                        // Wraps the base reference and sets Themes to only the custom name, so the
                        // copy answers to the custom theme; r itself is not modified here.
                        var tintedReference = new TintedResourceDictionaryReference(r)
                        {
                            Themes = new[] { _customTheme }
                        };

                        if (!string.IsNullOrEmpty(_listStateBase))
                        {
                            // The hex string is parsed again for every wrapped reference, so five
                            // base references mean five parses of the same value, each adding the
                            // State tint groups with that color.
                            tintedReference.TintGroups.AddRange(TintGroupSets.State, FromWebColor(_listStateBase));
                        }

                        // Each reference is handed out as soon as it is built, before the next
                        // catalog is read.
                        yield return tintedReference;
                    }
                }
            }

            // inject customized brushes for accented titlebar
            yield return new CustomThemedResourceDictionaryReference(_customTheme, _accentColor, _accentTitleBar, _isDarkTheme);
        }

        /// <summary>
        /// Converts a hex web color string to a WPF Color through UIColor; being static and private
        /// in the outer class, the nested reference can call it directly.
        /// </summary>
        static Color FromWebColor(string hex)
        {
            return UIColor.FromWebColor(hex).ToColor();
        }

        /// <summary>
        /// A single reference whose dictionary is built in code rather than loaded, registered only
        /// under the theme name given to its constructor.
        /// </summary>
        internal sealed class CustomThemedResourceDictionaryReference : ThemedResourceDictionaryReference
        {
            /// <summary>
            /// Hex accent color, parsed each time a dictionary is built.
            /// </summary>
            private readonly string _accentColor;
            /// <summary>
            /// Chooses between the colored and simple title bar tables in GetResourceDictionary.
            /// </summary>
            private readonly bool _accentTitleBar;
            /// <summary>
            /// Only consulted by the simple table.
            /// </summary>
            private readonly bool _isDarkTheme;

            /// <summary>
            /// Themes holds just the one name, so this dictionary applies only to that theme.
            /// </summary>
            public CustomThemedResourceDictionaryReference(string themeName, string accentColor, bool accentTitleBar = true, bool isDarkTheme = false)
            {
                Themes = new[] { themeName };
                _accentColor = accentColor;
                _accentTitleBar = accentTitleBar;
                _isDarkTheme = isDarkTheme;
            }

            /// <summary>
            /// Each call builds a new ResourceDictionary with new brushes; nothing is cached here.
            /// </summary>
            protected override ResourceDictionary GetResourceDictionary()
            {
                if (!_accentTitleBar) return GetSimpleTitleBarResourceDictionary();
                return GetColoredTitleBarResourceDictionary();
            }

            /// <summary>
            /// Simple table: parses the accent, derives a darker press color, and assigns each
            /// group of keys one brush. It sets no boolean or thickness keys, so title bar layout
            /// and styling stay as the base theme defines them.
            /// </summary>
            private ResourceDictionary GetSimpleTitleBarResourceDictionary()
            {
                var resourceDictionary = new ResourceDictionary();

                var accentColor = FromWebColor(_accentColor);
                // Same value as the accent; the separate name only keeps the group roles apart
                // below.
                var accentFocusColor = accentColor;
                // Press color, the accent darkened by 0.1 through UIColor.
                var accentHoverColor = Darken(accentColor, 0.1);

                // Each item pairs one color with the keys that receive it; the first group uses
                // Colors.Transparent, so that key draws nothing.
                var accentData = new List<AccentDataItem>
                {
                    // Application button
                    new(Colors.Transparent,
                    [
                        AssetResourceKeys.ApplicationButtonInnerBorderFocusedBrushKey
                    ]),

                    // Ribbon Tab Header strip
                    new(accentColor,
                    [
                        AssetResourceKeys.ApplicationButtonBackgroundNormalBrushKey,
                        AssetResourceKeys.ApplicationButtonBorderNormalBrushKey,
                        AssetResourceKeys.BackstageTabControlBorderNormalBrushKey,
                        AssetResourceKeys.BackstageTabControlHeaderBackgroundNormalBrushKey,
                        AssetResourceKeys.BackstageTabControlHeaderBorderNormalBrushKey,
                        AssetResourceKeys.DockingWindowContainerTitleBarBackgroundActiveBrushKey,
                        AssetResourceKeys.DockingWindowPreviewBackgroundNormalBrushKey,
                        AssetResourceKeys.ListToggleButtonExpansionBackgroundHoverBrushKey,
                        AssetResourceKeys.ListToggleButtonExpansionBorderHoverBrushKey,
                        AssetResourceKeys.RaftingWindowBorderActiveBrushKey,
                        AssetResourceKeys.StatusBarBackgroundNormalBrushKey,
                        AssetResourceKeys.TabbedMdiContainerTabControlBackgroundActiveFocusedBrushKey,
                        AssetResourceKeys.TabbedMdiContainerTabItemBackgroundActiveFocusedBrushKey,
                        AssetResourceKeys.TabbedMdiContainerTabItemBorderActiveFocusedBrushKey,
                        AssetResourceKeys.WindowBorderActiveBrushKey
                    ]),

                    // Shapes
                    new(accentFocusColor,
                    [
                        AssetResourceKeys.ApplicationButtonBackgroundFocusedBrushKey,
                        AssetResourceKeys.ApplicationButtonBorderFocusedBrushKey,
                        AssetResourceKeys.ApplicationButtonBackgroundHoverBrushKey,
                        AssetResourceKeys.ApplicationButtonBorderHoverBrushKey,
                        AssetResourceKeys.BackstageHeaderSeparatorBorderNormalBrushKey,
                        AssetResourceKeys.BackstageTabItemBackgroundHoverBrushKey,
                        AssetResourceKeys.BackstageTabItemBorderHoverBrushKey,
                        AssetResourceKeys.ScrollBarButtonGlyphBackgroundHoverBrushKey,
                        AssetResourceKeys.SliderSelectionBackgroundNormalBrushKey,
                        AssetResourceKeys.TabbedMdiContainerTabItemBackgroundHoverBrushKey,
                        AssetResourceKeys.TabbedMdiContainerTabItemBorderHoverBrushKey,
                        AssetResourceKeys.WorkspaceScrollBarButtonGlyphBackgroundHoverBrushKey
                    ]),

                    new(_isDarkTheme ? Lighten(accentFocusColor, 0.15) : accentFocusColor,
                    [
                        AssetResourceKeys.RibbonTabItemForegroundSelectedBrushKey,
                        AssetResourceKeys.ToolWindowContainerTabItemForegroundSelectedBrushKey,
                        AssetResourceKeys.StatusBarSliderThumbForegroundNormalBrushKey,
                        AssetResourceKeys.AutoHideTabItemForegroundHoverBrushKey,
                        AssetResourceKeys.AutoHideTabItemBorderHoverBrushKey,
                        AssetResourceKeys.RibbonTabItemForegroundHoverBrushKey
                    ]),

                    // Shape presses
                    new(accentHoverColor,
                    [
                        AssetResourceKeys.ApplicationButtonBackgroundPressedBrushKey,
                        AssetResourceKeys.ApplicationButtonBorderPressedBrushKey,
                        AssetResourceKeys.BackstageTabItemBackgroundSelectedBrushKey,
                        AssetResourceKeys.BackstageTabItemBorderSelectedBrushKey,
                        AssetResourceKeys.ScrollBarButtonGlyphBackgroundPressedBrushKey,
                        AssetResourceKeys.WorkspaceScrollBarButtonGlyphBackgroundPressedBrushKey
                    ]),
                };

                // One brush is created per group, not per key, so all keys in a group share one
                // instance.
                foreach (var item in accentData)
                {
                    var color = item.Color;
                    var solidColorBrush = new SolidColorBrush(color);
                    // A brush made from a plain color has no bindings or animations, so it can be
                    // frozen; a frozen brush is read-only and usable from any thread.
                    if (solidColorBrush.CanFreeze)
                        solidColorBrush.Freeze();
                    foreach (var resourceKey in item.ResourceKeys)
                    {
                        var opacity = 1.0;
                        var brush = solidColorBrush;
                        if (opacity < 1.0)
                        {
                            brush = brush.Clone();
                            brush.Opacity = opacity;
                            brush.Freeze();
                        }
                        // The indexer overwrites any earlier value, so a key that appears in two
                        // groups ends with the later group's brush.
                        resourceDictionary[resourceKey] = brush;
                    }
                }
                // The dictionary holds only the keys listed in the table; any other key is left to
                // the base theme's dictionaries.
                return resourceDictionary;
            }


            /// <summary>
            /// Colored table: besides accent brushes it sets layout and style switches, fixed
            /// colors for borders, caption buttons and foregrounds, and per-key opacity for some
            /// foregrounds.
            /// </summary>
            private ResourceDictionary GetColoredTitleBarResourceDictionary()
            {
                // Create resource dictionary to be populated
                var resourceDictionary = new ResourceDictionary();

                // Only accentColor comes from the input; the colors parsed from literal strings
                // below are the same whatever accent is passed.
                var accentColor = FromWebColor(_accentColor);
                // Also equal to the accent, used for the status bar border, gripper and slider
                // track group.
                var floatingWindowColor = accentColor;
                // Pressed state color, the accent darkened by 0.1.
                var accentHoverColor = Darken(accentColor, 0.1);
                var accentFocusColor = accentColor;
                // borderColor and foregroundColor are parsed from the same literal but kept apart
                // so each can change independently.
                var borderColor = FromWebColor("#ffffff");
                var inactiveTitleBarBorder = FromWebColor("#838383");
                // The two close-button colors feed the Alternate caption button keys, for hover
                // and pressed.
                var closeButtonHoverColor = FromWebColor("#e81123");
                var closeButtonPressedColor = FromWebColor("#f1707a");
                var foregroundColor = FromWebColor("#ffffff");

                // Setup OS-style title bar
                resourceDictionary[AssetResourceKeys.ApplicationButtonMarginNormalThicknessKey] = new Thickness(0, 0, 0, 0);
                // Non-brush settings switch styles on and off in the themed controls; unlike
                // brushes they are stored as plain booleans and thicknesses.
                resourceDictionary[AssetResourceKeys.BackstageWindowTitleBarUseAlternateStyleBooleanKey] = true;
                resourceDictionary[AssetResourceKeys.ContextualTabGroupUseColorsBooleanKey] = false;
                // Thickness order is left, top, right, bottom, so the ribbon tab control gets only
                // a 1-unit bottom border and the status bar only a 1-unit top border.
                resourceDictionary[AssetResourceKeys.RibbonTabControlBorderNormalThicknessKey] = new Thickness(0, 0, 0, 1);
                resourceDictionary[AssetResourceKeys.StatusBarBorderNormalThicknessKey] = new Thickness(0, 1, 0, 0);
                resourceDictionary[AssetResourceKeys.StatusBarUseMonochromeImagesBooleanKey] = true;
                resourceDictionary[AssetResourceKeys.WindowTitleBarUseAccentBooleanKey] = true;

                // Most title bar and inner border keys are listed with both Active and Inactive
                // variants in the accent group, so the title bar keeps the accent when the window
                // is inactive; only WindowBorderInactiveBrushKey gets inactiveTitleBarBorder.
                // ApplicationButtonBorderFocusedBrushKey appears in both Shapes and Borders, and
                // the later write wins, though both use accentFocusColor.
                var accentData = new List<AccentDataItem>
                {
                    // Application button
                    new(Colors.Transparent, 
                    [ 
                        AssetResourceKeys.ApplicationButtonInnerBorderFocusedBrushKey,
                        AssetResourceKeys.ApplicationButtonBackgroundNormalBrushKey,
                        AssetResourceKeys.ApplicationButtonBorderNormalBrushKey
                    ]),

                    // Header strip
                    new(accentColor,
                    [
                        AssetResourceKeys.AutoHideTabItemBorderHoverBrushKey,
                        AssetResourceKeys.AutoHideTabItemForegroundHoverBrushKey,
                        AssetResourceKeys.BackstageTabControlBorderNormalBrushKey,
                        AssetResourceKeys.BackstageTabControlHeaderBackgroundNormalBrushKey,
                        AssetResourceKeys.BackstageTabControlHeaderBorderNormalBrushKey,
                        AssetResourceKeys.DockingWindowContainerTitleBarBackgroundActiveBrushKey,
                        AssetResourceKeys.DockingWindowPreviewBackgroundNormalBrushKey,
                        AssetResourceKeys.ListToggleButtonExpansionBackgroundHoverBrushKey,
                        AssetResourceKeys.ListToggleButtonExpansionBorderHoverBrushKey,
                        AssetResourceKeys.RaftingWindowBorderActiveBrushKey,
                        AssetResourceKeys.RibbonBackgroundNormalBrushKey,
                        AssetResourceKeys.RibbonTabItemForegroundSelectedBrushKey,
                        AssetResourceKeys.TabbedMdiContainerTabControlBackgroundActiveFocusedBrushKey,
                        AssetResourceKeys.TabbedMdiContainerTabItemBackgroundActiveFocusedBrushKey,
                        AssetResourceKeys.TabbedMdiContainerTabItemBorderActiveFocusedBrushKey,
                        AssetResourceKeys.ToolWindowContainerTabItemForegroundSelectedBrushKey,
                        AssetResourceKeys.WindowBorderActiveBrushKey,
                        AssetResourceKeys.WindowGlassExtensionBackgroundActiveBrushKey,
                        AssetResourceKeys.WindowInnerBorderBottomActiveBrushKey,
                        AssetResourceKeys.WindowInnerBorderBottomInactiveBrushKey,
                        AssetResourceKeys.WindowInnerBorderLeftActiveBrushKey,
                        AssetResourceKeys.WindowInnerBorderLeftInactiveBrushKey,
                        AssetResourceKeys.WindowInnerBorderRightActiveBrushKey,
                        AssetResourceKeys.WindowInnerBorderRightInactiveBrushKey,
                        AssetResourceKeys.WindowInnerBorderTopActiveBrushKey,
                        AssetResourceKeys.WindowInnerBorderTopInactiveBrushKey,
                        AssetResourceKeys.WindowNonGlassExtensionBackgroundActiveBrushKey,
                        AssetResourceKeys.WindowNonGlassExtensionBackgroundInactiveBrushKey,
                        AssetResourceKeys.WindowTitleBarBackgroundActiveBrushKey,
                        AssetResourceKeys.WindowTitleBarBackgroundInactiveBrushKey,
                        AssetResourceKeys.WindowTitleBarInnerBorderActiveBrushKey,
                        AssetResourceKeys.WindowTitleBarInnerBorderInactiveBrushKey
                    ]),

                    // Shapes
                    new(accentFocusColor,
                    [
                        AssetResourceKeys.ApplicationButtonBackgroundFocusedBrushKey,
                        AssetResourceKeys.ApplicationButtonBorderFocusedBrushKey,
                        AssetResourceKeys.ApplicationButtonBackgroundHoverBrushKey,
                        AssetResourceKeys.ApplicationButtonBorderHoverBrushKey,
                        AssetResourceKeys.BackstageHeaderSeparatorBorderNormalBrushKey,
                        AssetResourceKeys.BackstageTabItemBackgroundHoverBrushKey,
                        AssetResourceKeys.BackstageTabItemBorderHoverBrushKey,
                        AssetResourceKeys.RibbonTabItemBackgroundHoverBrushKey,
                        AssetResourceKeys.RibbonTabItemBorderHoverBrushKey,
                        AssetResourceKeys.ScrollBarButtonGlyphBackgroundHoverBrushKey,
                        AssetResourceKeys.SliderSelectionBackgroundNormalBrushKey,
                        AssetResourceKeys.StatusBarSliderThumbForegroundNormalBrushKey,
                        AssetResourceKeys.TabbedMdiContainerTabItemBackgroundHoverBrushKey,
                        AssetResourceKeys.TabbedMdiContainerTabItemBorderHoverBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonBackgroundActiveHoverBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonBorderActiveHoverBrushKey,
                        AssetResourceKeys.WorkspaceScrollBarButtonGlyphBackgroundHoverBrushKey
                    ]),

                    // Shape presses
                    new(accentHoverColor,
                    [
                        AssetResourceKeys.ApplicationButtonBackgroundPressedBrushKey,
                        AssetResourceKeys.ApplicationButtonBorderPressedBrushKey,
                        AssetResourceKeys.BackstageTabItemBackgroundSelectedBrushKey,
                        AssetResourceKeys.BackstageTabItemBorderSelectedBrushKey,
                        AssetResourceKeys.ScrollBarButtonGlyphBackgroundPressedBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonBackgroundActivePressedBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonBorderActivePressedBrushKey,
                        AssetResourceKeys.WorkspaceScrollBarButtonGlyphBackgroundPressedBrushKey
                    ]),

                    // Borders
                    new(accentFocusColor,
                    [
                        AssetResourceKeys.ApplicationButtonBorderFocusedBrushKey,
                        AssetResourceKeys.RibbonTabItemBorderFocusedBrushKey,
                        AssetResourceKeys.RibbonTabItemBorderSelectedBrushKey,
                        AssetResourceKeys.StatusBarBackgroundNormalBrushKey
                    ]),
                    new(floatingWindowColor,
                    [
                        AssetResourceKeys.StatusBarBorderNormalBrushKey,
                        AssetResourceKeys.StatusBarGripperForegroundNormalBrushKey,
                        AssetResourceKeys.StatusBarSliderThumbHorizontalHighlightNormalBrushKey,
                        AssetResourceKeys.StatusBarSliderTrackHorizontalBackgroundNormalBrushKey
                    ]),


                    // StatusBar
                    new(borderColor,
                    [
                        AssetResourceKeys.StatusBarForegroundNormalBrushKey,
                        AssetResourceKeys.StatusBarSliderThumbHorizontalBackgroundNormalBrushKey
                    ]),

                    // TitleBar
                    new(inactiveTitleBarBorder,
                    [
                        AssetResourceKeys.WindowBorderInactiveBrushKey
                    ]),

                    new(closeButtonHoverColor,
                    [
                        AssetResourceKeys.WindowTitleBarButtonAlternateBackgroundActiveHoverBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonAlternateBorderActiveHoverBrushKey
                    ]),

                    new(closeButtonPressedColor,
                    [
                        AssetResourceKeys.WindowTitleBarButtonAlternateBackgroundActivePressedBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonAlternateBorderActivePressedBrushKey
                    ]),

                    new(foregroundColor,
                    [
                        AssetResourceKeys.RibbonTabItemForegroundHoverBrushKey,
                        AssetResourceKeys.RibbonTabItemForegroundNormalBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonAlternateForegroundActiveDisabledBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonAlternateForegroundActiveHoverBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonAlternateForegroundActiveNormalBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonAlternateForegroundActivePressedBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonAlternateForegroundInactiveDisabledBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonAlternateForegroundInactiveNormalBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonForegroundActiveDisabledBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonForegroundActiveHoverBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonForegroundActiveNormalBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonForegroundActivePressedBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonForegroundInactiveDisabledBrushKey,
                        AssetResourceKeys.WindowTitleBarButtonForegroundInactiveNormalBrushKey,
                        AssetResourceKeys.WindowTitleBarForegroundActiveBrushKey,
                        AssetResourceKeys.WindowTitleBarForegroundInactiveBrushKey
                    ])
                };

                // Same grouping loop as the simple table, with a per-key opacity added.
                foreach (var item in accentData)
                {
                    var color = item.Color;
                    var solidColorBrush = new SolidColorBrush(color);
                    if (solidColorBrush.CanFreeze)
                        solidColorBrush.Freeze();
                    foreach (var resourceKey in item.ResourceKeys)
                    {
                        // Opacity defaults to fully opaque; only the listed foreground keys get
                        // less. For example, WindowTitleBarForegroundActiveBrushKey gets 0.975,
                        // WindowTitleBarForegroundInactiveBrushKey 0.4, each Disabled caption
                        // foreground 0.2, and the Inactive Normal caption foregrounds 0.4.
                        var opacity = 1.0;
                        if (resourceKey == AssetResourceKeys.RibbonTabItemForegroundHoverBrushKey ||
                            resourceKey == AssetResourceKeys.RibbonTabItemForegroundNormalBrushKey ||
                            resourceKey == AssetResourceKeys.WindowTitleBarForegroundActiveBrushKey)
                            opacity = 0.975;
                        else if (resourceKey == AssetResourceKeys.WindowTitleBarForegroundInactiveBrushKey)
                            opacity = 0.4;
                        else if (resourceKey == AssetResourceKeys.WindowTitleBarButtonAlternateForegroundActiveDisabledBrushKey ||
                            resourceKey == AssetResourceKeys.WindowTitleBarButtonAlternateForegroundInactiveDisabledBrushKey ||
                            resourceKey == AssetResourceKeys.WindowTitleBarButtonForegroundActiveDisabledBrushKey ||
                            resourceKey == AssetResourceKeys.WindowTitleBarButtonForegroundInactiveDisabledBrushKey)
                            opacity = 0.2;
                        else if (resourceKey == AssetResourceKeys.WindowTitleBarButtonAlternateForegroundInactiveNormalBrushKey ||
                            resourceKey == AssetResourceKeys.WindowTitleBarButtonForegroundInactiveNormalBrushKey)
                            opacity = 0.4;
                        // Keys without a lowered opacity share the group's frozen brush.
                        var brush = solidColorBrush;
                        // A frozen brush cannot have Opacity set, so the shared brush is cloned
                        // into an unfrozen copy, its opacity set, and the copy frozen again; each
                        // such key gets its own copy.
                        if (opacity < 1.0)
                        {
                            brush = brush.Clone();
                            brush.Opacity = opacity;
                            brush.Freeze();
                        }
                        // Overwrites any value already stored under the key.
                        resourceDictionary[resourceKey] = brush;
                    }
                }

                // The dictionary also contains the style settings written above, not only brushes.
                return resourceDictionary;
            }

            /// <summary>
            /// Converts to UIColor, lightens it in place by the given amount, and converts back;
            /// Color is a struct, so the caller's value is unchanged.
            /// </summary>
            public static Color Lighten(Color color, double percentage)
            {
                var c = UIColor.FromColor(color);
                c.Lighten(percentage);
                return c.ToColor();
            }

            /// <summary>
            /// Same round trip as Lighten but darkening; both table builders use it with 0.1 for
            /// pressed states.
            /// </summary>
            public static Color Darken(Color color, double percentage)
            {
                var c = UIColor.FromColor(color);
                c.Darken(percentage);
                return c.ToColor();
            }
        }
    }
}
