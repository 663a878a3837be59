/*
 * Adds a KeywordControl classification to the .NET classification types. It is created and
 * registered with a highlighting style the first time it is read. The colour comes from the theme
 * colour cache when that holds a KeywordControl entry; otherwise the default keyword colour is
 * used. Because the style is registered only once per instance, the cache has to be initialised
 * before that first read.
 */
using System.Collections.Immutable;
using System.Windows.Media;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Implementation;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Classifiers.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Classifiers;

internal class ExtendedDotNetClassificationTypeProvider : DotNetClassificationTypeProvider, IExtendedDotNetClassificationTypeProvider
{
    private IClassificationType _keywordValue;
    private ThemeAwareColorCache _colorCache;

    public ExtendedDotNetClassificationTypeProvider(ThemeAwareColorCache themeAwareColorCache)
    {
        _colorCache = themeAwareColorCache;
    }

    public IClassificationType KeywordControl
    {
        get
        {
            if (_keywordValue == null)
            {
                _keywordValue = new ClassificationType("KeywordControl", "KeywordControl");
                // A cache that was never initialised, or was initialised with an unknown theme
                // number, has no entry, so the default applies.
                if(!_colorCache.TryGetColor("KeywordControl", out Color color))
                {
                    color = ThemeAwareColorCache.DefaultKeywordColor;
                }
                Registry.Register(_keywordValue, new HighlightingStyle(color), true);
            }

            return _keywordValue;
        }
    }
}
