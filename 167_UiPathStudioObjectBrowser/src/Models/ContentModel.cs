/*
 * Serializable description of a content entry: name, display text, color, editor and highlight
 * flags, and an optional expression language. Its icon bytes are produced lazily by a function
 * supplied through SetIconRetrieval.
 */
using System;
using UiPath.Project;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.ObjectBrowser.Models
{
    [Serializable]
    public class ContentModel : IObjectBase
    {
        public bool SameAsProjectLanguage { get; set; } = true;

        public ContentModel()
        {
        }

        public ContentModel(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public string Color { get; set; }

        public bool HasEditor { get; set; }

        public bool HasHighlight { get; set; }

        public ExpressionLanguage? Language { get; set; }

        /// <summary>
        /// Excluded from serialization, so a deserialized instance returns a null Icon until
        /// SetIconRetrieval is called again. The supplied function runs once, on the first read of
        /// Icon.
        /// </summary>
        [NonSerialized]
        private Lazy<byte[]> _icon;

        public byte[] Icon => _icon?.Value;

        public void SetIconRetrieval(Func<byte[]> func)
        {
            _icon = new Lazy<byte[]>(func);
        }
    }
}
