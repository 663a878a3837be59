using System.Text;

namespace UiPath.Studio.ObjectBrowser
{
    /// <summary>
    /// The taxonomy types that an element is given (button, input box, ...): their icon keys and display names.
    /// </summary>
    public static class TaxonomyUtils
    {
        private const string TaxonomyIconPrefix = "ObjectBrowser_Taxonomy_";

        /// <summary>The icon key of the taxonomy type; a plain element's icon when the type is not set.</summary>
        public static string GetIconForType(string taxonomyType)
        {
            return string.IsNullOrWhiteSpace(taxonomyType)
                ? IconKeys.Element
                : TaxonomyIconPrefix + taxonomyType.Trim() + "Icon";
        }

        /// <summary>The taxonomy type's words apart, as shown and searched ("InputBox" gives "Input Box"); empty when not set.</summary>
        public static string GetObjectTypeDisplayName(string taxonomyType)
        {
            if (string.IsNullOrWhiteSpace(taxonomyType))
            {
                return string.Empty;
            }

            var text = taxonomyType.Trim();
            var result = new StringBuilder(text.Length + 4);
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (i > 0 && char.IsUpper(c) && !char.IsWhiteSpace(text[i - 1])
                    && (char.IsLower(text[i - 1]) || (i + 1 < text.Length && char.IsLower(text[i + 1]))))
                {
                    result.Append(' ');
                }

                result.Append(c == '_' ? ' ' : c);
            }

            return result.ToString();
        }
    }
}
