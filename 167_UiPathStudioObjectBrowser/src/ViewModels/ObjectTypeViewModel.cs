using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    /// <summary>
    /// An element type as the type picker lists it, under its group.
    /// </summary>
    public class ObjectTypeViewModel
    {
        public ObjectTypeViewModel(TaxonomyObjectType type)
        {
            Type = type.Type;
            DisplayName = type.DisplayName ?? type.Type;
            Group = type.Group;
        }

        public string Type { get; }

        public string DisplayName { get; }

        public string Group { get; }

        public override string ToString() => DisplayName;
    }
}
