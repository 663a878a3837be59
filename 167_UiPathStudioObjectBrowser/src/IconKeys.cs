using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser
{
    /// <summary>
    /// The resource keys of the object kinds' icons.
    /// </summary>
    public static class IconKeys
    {
        public const string LibraryCollection = "UIDescriptorsIcon";
        public const string Library = "ObjectBrowser_LibraryIcon";
        public const string App = "ObjectBrowser_ApplicationIcon";
        public const string AppVersion = "ObjectBrowser_ApplicationVersionIcon";
        public const string Screen = "ObjectBrowser_ScreenIcon";
        public const string Element = "ObjectBrowser_ElementIcon";

        /// <summary>The icon key of an object: an element's comes from its taxonomy type, the others' from their kind.</summary>
        public static string GetIconKey(ObjectModel model)
        {
            if (model == null)
            {
                return null;
            }

            return model.Type == ObjectType.Element
                ? TaxonomyUtils.GetIconForType(model.TaxonomyType)
                : Utils.GetIconKey(model.Type);
        }
    }
}
