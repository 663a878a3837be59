/*
 * Answers XAML namespace queries in both directions from one dictionary whose keys are prefixes
 * and whose values are namespace URIs; a null dictionary is replaced by an empty one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xaml;

namespace UiPath.ActivityCompiler.Preprocessing
{
    public class XamlNamespacesResolver : IXamlNamespaceResolver, INamespacePrefixLookup
    {
        public IDictionary<string, string> DocumentNamespaces { get; private set; }

        public XamlNamespacesResolver(IDictionary<string, string> documentNamespaces)
        {
            DocumentNamespaces = documentNamespaces ?? new Dictionary<string, string>();
        }

        #region IXamlNamespaceResolver Members

        string IXamlNamespaceResolver.GetNamespace(string prefix)
        {
            string result;

            if (DocumentNamespaces.TryGetValue(prefix, out result))
                return result;

            return null;
        }

        IEnumerable<NamespaceDeclaration> IXamlNamespaceResolver.GetNamespacePrefixes()
        {
            // NamespaceDeclaration takes the namespace first and the prefix second, so the value
            // comes before the key.
            return DocumentNamespaces.Select(kvp => new NamespaceDeclaration(kvp.Value, kvp.Key));
        }

        #endregion

        #region INamespacePrefixLookup Members

        string INamespacePrefixLookup.LookupPrefix(string ns)
        {
            // Does a linear scan over the dictionary and returns the first prefix mapped to ns;
            // when nothing matches, the default pair's Key is null.
            return DocumentNamespaces.FirstOrDefault(kvp => kvp.Value == ns).Key;
        }

        #endregion
    }
}
