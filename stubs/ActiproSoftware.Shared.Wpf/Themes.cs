// Stand-in for the theme catalogs of the commercial controls: a catalog lists references to the
// resource dictionaries of its themes; the theme manager keeps the registered catalogs; a tinted
// reference copies another one and recolours the brushes of its tint groups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Themes
{
    public static class ThemeManager
    {
        /// <summary>The catalogs whose themes can be applied, in the order they were added.</summary>
        public static IList<ThemeCatalogBase> RegisteredCatalogs { get; } = new List<ThemeCatalogBase>();

        /// <summary>Whether the native WPF controls take the current theme too.</summary>
        public static bool AreNativeThemesEnabled { get; set; }

        /// <summary>The name of the theme that the controls show (one of ThemeNames).</summary>
        public static string CurrentTheme { get; set; } = ThemeNames.Office2010Blue;
    }

    /// <summary>The names of the themes that come with the controls.</summary>
    public static class ThemeNames
    {
        public const string MetroDark = "MetroDark";
        public const string MetroLight = "MetroLight";
        public const string Office2010Blue = "Office2010Blue";
    }

    public abstract class ThemeCatalogBase
    {
        public abstract IEnumerable<ThemedResourceDictionaryReference> DictionaryReferences { get; }

        /// <summary>The references that belong to the theme.</summary>
        public IEnumerable<ThemedResourceDictionaryReference> GetDictionaryReferencesForTheme(string theme)
            => DictionaryReferences.Where(r => r.Themes?.Contains(theme) == true);
    }

    /// <summary>The catalogs of the themes that come with the controls.</summary>
    public abstract class SystemThemeCatalogBase : ThemeCatalogBase
    {
    }

    /// <summary>
    /// A resource dictionary that belongs to some themes, loaded from its source when it is asked for.
    /// </summary>
    public class ThemedResourceDictionaryReference
    {
        public ThemedResourceDictionaryReference()
        {
        }

        public ThemedResourceDictionaryReference(Uri source, params string[] themes)
        {
            Source = source;
            Themes = themes;
        }

        public Uri Source { get; protected set; }

        public string[] Themes { get; set; }

        /// <summary>The dictionary as the themes apply it.</summary>
        public ResourceDictionary ResourceDictionary => GetResourceDictionary();

        protected virtual ResourceDictionary GetResourceDictionary() => new ResourceDictionary { Source = Source };
    }

    /// <summary>A group of brush keys recoloured together.</summary>
    public sealed class TintGroupSet
    {
        public TintGroupSet(params object[] resourceKeys)
        {
            ResourceKeys = resourceKeys;
        }

        public IReadOnlyList<object> ResourceKeys { get; }
    }

    public static class TintGroupSets
    {
        /// <summary>The brushes of list items' hover, focus and selection states.</summary>
        public static TintGroupSet State { get; } = new TintGroupSet(
            AssetResourceKeys.ListItemBackgroundHoverBrushKey,
            AssetResourceKeys.ListItemBackgroundFocusedBrushKey,
            AssetResourceKeys.ListItemBackgroundSelectedBrushKey);
    }

    public sealed class TintGroupCollection : List<KeyValuePair<TintGroupSet, Color>>
    {
        public void AddRange(TintGroupSet set, Color color) => Add(new KeyValuePair<TintGroupSet, Color>(set, color));
    }

    /// <summary>
    /// A copy of another reference whose tint group brushes take the group's colour.
    /// </summary>
    public class TintedResourceDictionaryReference : ThemedResourceDictionaryReference
    {
        private readonly ThemedResourceDictionaryReference _source;

        public TintedResourceDictionaryReference(ThemedResourceDictionaryReference source)
        {
            _source = source;
            Source = source.Source;
            Themes = source.Themes;
        }

        public TintGroupCollection TintGroups { get; } = new TintGroupCollection();

        protected override ResourceDictionary GetResourceDictionary()
        {
            var dictionary = new ResourceDictionary();
            dictionary.MergedDictionaries.Add(_source.ResourceDictionary);
            foreach (var group in TintGroups)
            {
                foreach (var key in group.Key.ResourceKeys)
                {
                    var brush = new SolidColorBrush(group.Value);
                    brush.Freeze();
                    dictionary[key] = brush;
                }
            }

            return dictionary;
        }
    }

    /// <summary>The keys of the controls' brushes.</summary>
    public static class AssetResourceKeys
    {
        public static ComponentResourceKey ButtonBackgroundNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ButtonBackgroundNormalBrushKey));
        public static ComponentResourceKey ButtonBackgroundHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ButtonBackgroundHoverBrushKey));
        public static ComponentResourceKey ButtonBackgroundPressedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ButtonBackgroundPressedBrushKey));
        public static ComponentResourceKey ToolBarButtonBackgroundHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ToolBarButtonBackgroundHoverBrushKey));
        public static ComponentResourceKey ToolBarButtonForegroundHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ToolBarButtonForegroundHoverBrushKey));
        public static ComponentResourceKey WindowBackgroundNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowBackgroundNormalBrushKey));
        public static ComponentResourceKey WindowForegroundNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowForegroundNormalBrushKey));
        public static ComponentResourceKey ApplicationButtonBackgroundFocusedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ApplicationButtonBackgroundFocusedBrushKey));
        public static ComponentResourceKey ApplicationButtonBackgroundHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ApplicationButtonBackgroundHoverBrushKey));
        public static ComponentResourceKey ApplicationButtonBackgroundNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ApplicationButtonBackgroundNormalBrushKey));
        public static ComponentResourceKey ApplicationButtonBackgroundPressedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ApplicationButtonBackgroundPressedBrushKey));
        public static ComponentResourceKey ApplicationButtonBorderFocusedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ApplicationButtonBorderFocusedBrushKey));
        public static ComponentResourceKey ApplicationButtonBorderHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ApplicationButtonBorderHoverBrushKey));
        public static ComponentResourceKey ApplicationButtonBorderNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ApplicationButtonBorderNormalBrushKey));
        public static ComponentResourceKey ApplicationButtonBorderPressedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ApplicationButtonBorderPressedBrushKey));
        public static ComponentResourceKey ApplicationButtonInnerBorderFocusedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ApplicationButtonInnerBorderFocusedBrushKey));
        public static ComponentResourceKey ApplicationButtonMarginNormalThicknessKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ApplicationButtonMarginNormalThicknessKey));
        public static ComponentResourceKey AutoHideTabItemBorderHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(AutoHideTabItemBorderHoverBrushKey));
        public static ComponentResourceKey AutoHideTabItemForegroundHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(AutoHideTabItemForegroundHoverBrushKey));
        public static ComponentResourceKey BackstageHeaderSeparatorBorderNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(BackstageHeaderSeparatorBorderNormalBrushKey));
        public static ComponentResourceKey BackstageTabControlBorderNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(BackstageTabControlBorderNormalBrushKey));
        public static ComponentResourceKey BackstageTabControlHeaderBackgroundNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(BackstageTabControlHeaderBackgroundNormalBrushKey));
        public static ComponentResourceKey BackstageTabControlHeaderBorderNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(BackstageTabControlHeaderBorderNormalBrushKey));
        public static ComponentResourceKey BackstageTabItemBackgroundHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(BackstageTabItemBackgroundHoverBrushKey));
        public static ComponentResourceKey BackstageTabItemBackgroundSelectedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(BackstageTabItemBackgroundSelectedBrushKey));
        public static ComponentResourceKey BackstageTabItemBorderHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(BackstageTabItemBorderHoverBrushKey));
        public static ComponentResourceKey BackstageTabItemBorderSelectedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(BackstageTabItemBorderSelectedBrushKey));
        public static ComponentResourceKey BackstageWindowTitleBarUseAlternateStyleBooleanKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(BackstageWindowTitleBarUseAlternateStyleBooleanKey));
        public static ComponentResourceKey ContextualTabGroupUseColorsBooleanKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ContextualTabGroupUseColorsBooleanKey));
        public static ComponentResourceKey DockingWindowContainerTitleBarBackgroundActiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(DockingWindowContainerTitleBarBackgroundActiveBrushKey));
        public static ComponentResourceKey DockingWindowPreviewBackgroundNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(DockingWindowPreviewBackgroundNormalBrushKey));
        public static ComponentResourceKey ListItemBackgroundFocusedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ListItemBackgroundFocusedBrushKey));
        public static ComponentResourceKey ListItemBackgroundHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ListItemBackgroundHoverBrushKey));
        public static ComponentResourceKey ListItemBackgroundSelectedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ListItemBackgroundSelectedBrushKey));
        public static ComponentResourceKey ListToggleButtonExpansionBackgroundHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ListToggleButtonExpansionBackgroundHoverBrushKey));
        public static ComponentResourceKey ListToggleButtonExpansionBorderHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ListToggleButtonExpansionBorderHoverBrushKey));
        public static ComponentResourceKey RaftingWindowBorderActiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(RaftingWindowBorderActiveBrushKey));
        public static ComponentResourceKey RibbonBackgroundNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(RibbonBackgroundNormalBrushKey));
        public static ComponentResourceKey RibbonTabControlBorderNormalThicknessKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(RibbonTabControlBorderNormalThicknessKey));
        public static ComponentResourceKey RibbonTabItemBackgroundHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(RibbonTabItemBackgroundHoverBrushKey));
        public static ComponentResourceKey RibbonTabItemBorderFocusedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(RibbonTabItemBorderFocusedBrushKey));
        public static ComponentResourceKey RibbonTabItemBorderHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(RibbonTabItemBorderHoverBrushKey));
        public static ComponentResourceKey RibbonTabItemBorderSelectedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(RibbonTabItemBorderSelectedBrushKey));
        public static ComponentResourceKey RibbonTabItemForegroundHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(RibbonTabItemForegroundHoverBrushKey));
        public static ComponentResourceKey RibbonTabItemForegroundNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(RibbonTabItemForegroundNormalBrushKey));
        public static ComponentResourceKey RibbonTabItemForegroundSelectedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(RibbonTabItemForegroundSelectedBrushKey));
        public static ComponentResourceKey ScrollBarButtonGlyphBackgroundHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ScrollBarButtonGlyphBackgroundHoverBrushKey));
        public static ComponentResourceKey ScrollBarButtonGlyphBackgroundPressedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ScrollBarButtonGlyphBackgroundPressedBrushKey));
        public static ComponentResourceKey SliderSelectionBackgroundNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(SliderSelectionBackgroundNormalBrushKey));
        public static ComponentResourceKey StatusBarBackgroundNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(StatusBarBackgroundNormalBrushKey));
        public static ComponentResourceKey StatusBarBorderNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(StatusBarBorderNormalBrushKey));
        public static ComponentResourceKey StatusBarBorderNormalThicknessKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(StatusBarBorderNormalThicknessKey));
        public static ComponentResourceKey StatusBarForegroundNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(StatusBarForegroundNormalBrushKey));
        public static ComponentResourceKey StatusBarGripperForegroundNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(StatusBarGripperForegroundNormalBrushKey));
        public static ComponentResourceKey StatusBarSliderThumbForegroundNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(StatusBarSliderThumbForegroundNormalBrushKey));
        public static ComponentResourceKey StatusBarSliderThumbHorizontalBackgroundNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(StatusBarSliderThumbHorizontalBackgroundNormalBrushKey));
        public static ComponentResourceKey StatusBarSliderThumbHorizontalHighlightNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(StatusBarSliderThumbHorizontalHighlightNormalBrushKey));
        public static ComponentResourceKey StatusBarSliderTrackHorizontalBackgroundNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(StatusBarSliderTrackHorizontalBackgroundNormalBrushKey));
        public static ComponentResourceKey StatusBarUseMonochromeImagesBooleanKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(StatusBarUseMonochromeImagesBooleanKey));
        public static ComponentResourceKey TabbedMdiContainerTabControlBackgroundActiveFocusedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(TabbedMdiContainerTabControlBackgroundActiveFocusedBrushKey));
        public static ComponentResourceKey TabbedMdiContainerTabItemBackgroundActiveFocusedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(TabbedMdiContainerTabItemBackgroundActiveFocusedBrushKey));
        public static ComponentResourceKey TabbedMdiContainerTabItemBackgroundHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(TabbedMdiContainerTabItemBackgroundHoverBrushKey));
        public static ComponentResourceKey TabbedMdiContainerTabItemBorderActiveFocusedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(TabbedMdiContainerTabItemBorderActiveFocusedBrushKey));
        public static ComponentResourceKey TabbedMdiContainerTabItemBorderHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(TabbedMdiContainerTabItemBorderHoverBrushKey));
        public static ComponentResourceKey ToolWindowContainerTabItemForegroundSelectedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ToolWindowContainerTabItemForegroundSelectedBrushKey));
        public static ComponentResourceKey WindowBorderActiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowBorderActiveBrushKey));
        public static ComponentResourceKey WindowBorderInactiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowBorderInactiveBrushKey));
        public static ComponentResourceKey WindowGlassExtensionBackgroundActiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowGlassExtensionBackgroundActiveBrushKey));
        public static ComponentResourceKey WindowInnerBorderBottomActiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowInnerBorderBottomActiveBrushKey));
        public static ComponentResourceKey WindowInnerBorderBottomInactiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowInnerBorderBottomInactiveBrushKey));
        public static ComponentResourceKey WindowInnerBorderLeftActiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowInnerBorderLeftActiveBrushKey));
        public static ComponentResourceKey WindowInnerBorderLeftInactiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowInnerBorderLeftInactiveBrushKey));
        public static ComponentResourceKey WindowInnerBorderRightActiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowInnerBorderRightActiveBrushKey));
        public static ComponentResourceKey WindowInnerBorderRightInactiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowInnerBorderRightInactiveBrushKey));
        public static ComponentResourceKey WindowInnerBorderTopActiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowInnerBorderTopActiveBrushKey));
        public static ComponentResourceKey WindowInnerBorderTopInactiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowInnerBorderTopInactiveBrushKey));
        public static ComponentResourceKey WindowNonGlassExtensionBackgroundActiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowNonGlassExtensionBackgroundActiveBrushKey));
        public static ComponentResourceKey WindowNonGlassExtensionBackgroundInactiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowNonGlassExtensionBackgroundInactiveBrushKey));
        public static ComponentResourceKey WindowTitleBarBackgroundActiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarBackgroundActiveBrushKey));
        public static ComponentResourceKey WindowTitleBarBackgroundInactiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarBackgroundInactiveBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonAlternateBackgroundActiveHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonAlternateBackgroundActiveHoverBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonAlternateBackgroundActivePressedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonAlternateBackgroundActivePressedBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonAlternateBorderActiveHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonAlternateBorderActiveHoverBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonAlternateBorderActivePressedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonAlternateBorderActivePressedBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonAlternateForegroundActiveDisabledBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonAlternateForegroundActiveDisabledBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonAlternateForegroundActiveHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonAlternateForegroundActiveHoverBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonAlternateForegroundActiveNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonAlternateForegroundActiveNormalBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonAlternateForegroundActivePressedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonAlternateForegroundActivePressedBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonAlternateForegroundInactiveDisabledBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonAlternateForegroundInactiveDisabledBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonAlternateForegroundInactiveNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonAlternateForegroundInactiveNormalBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonBackgroundActiveHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonBackgroundActiveHoverBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonBackgroundActivePressedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonBackgroundActivePressedBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonBorderActiveHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonBorderActiveHoverBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonBorderActivePressedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonBorderActivePressedBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonForegroundActiveDisabledBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonForegroundActiveDisabledBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonForegroundActiveHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonForegroundActiveHoverBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonForegroundActiveNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonForegroundActiveNormalBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonForegroundActivePressedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonForegroundActivePressedBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonForegroundInactiveDisabledBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonForegroundInactiveDisabledBrushKey));
        public static ComponentResourceKey WindowTitleBarButtonForegroundInactiveNormalBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarButtonForegroundInactiveNormalBrushKey));
        public static ComponentResourceKey WindowTitleBarForegroundActiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarForegroundActiveBrushKey));
        public static ComponentResourceKey WindowTitleBarForegroundInactiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarForegroundInactiveBrushKey));
        public static ComponentResourceKey WindowTitleBarInnerBorderActiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarInnerBorderActiveBrushKey));
        public static ComponentResourceKey WindowTitleBarInnerBorderInactiveBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarInnerBorderInactiveBrushKey));
        public static ComponentResourceKey WindowTitleBarUseAccentBooleanKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WindowTitleBarUseAccentBooleanKey));
        public static ComponentResourceKey WorkspaceScrollBarButtonGlyphBackgroundHoverBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WorkspaceScrollBarButtonGlyphBackgroundHoverBrushKey));
        public static ComponentResourceKey WorkspaceScrollBarButtonGlyphBackgroundPressedBrushKey { get; } = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(WorkspaceScrollBarButtonGlyphBackgroundPressedBrushKey));
    }
}
