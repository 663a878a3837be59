using System.Reflection;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Desktop.Resources
{
    public class ResourceUriDefinition
    {
        private const string UiPathUriPrefix = "uipath://";

        private ResourceUriDefinition()
        {
        }

        public string RawUri { get; private set; }

        public string DictionaryRelativePath { get; private set; }

        public string DictionaryFullPath
        {
            get
            {
                // Without an assembly name, the pack URI points into the application's own
                // assembly.
                if (AssemblyName != null)
                {
                    return $"pack://application:,,,/{AssemblyName};component/{DictionaryRelativePath}.xaml";
                }

                return $"pack://application:,,,/{DictionaryRelativePath}.xaml";
            }
        }

        public string DictionaryKey { get; private set; }

        public string AssemblyName { get; private set; }

        public static bool IsUiPathUri(string uri)
        {
            return uri?.StartsWith(UiPathUriPrefix) ?? false;
        }

        public static ResourceUriDefinition FromUiPathUriString(string uri)
        {
            if (!IsUiPathUri(uri))
            {
                return null;
            }

            ResourceUriDefinition uriDefinition = new ResourceUriDefinition();

            uriDefinition.RawUri = uri;
            uri = uri.Substring(UiPathUriPrefix.Length);

            string[] args = uri.Split(';');
            string pathKeyPair = null;

            // One segment means path and key alone. Two segments mean the assembly name, then path
            // and key. More than one ';' makes the URI invalid.
            switch (args.Length)
            {
                case 1:
                    pathKeyPair = args[0];
                    break;
                case 2:
                    pathKeyPair = args[1];
                    uriDefinition.AssemblyName = args[0];
                    break;
                default:
                    return null;
            }

            if (pathKeyPair.IndexOf('/') < 0)
            {
                return null;
            }

            uriDefinition.DictionaryRelativePath = pathKeyPair.Substring(0, pathKeyPair.LastIndexOf('/'));
            uriDefinition.DictionaryKey = pathKeyPair.Substring(pathKeyPair.LastIndexOf('/') + 1);

            return uriDefinition;
        }

        public static string GetIconPackUri(ThemeTypes theme, Assembly assembly)
        {
            string dictionaryName = theme == ThemeTypes.Dark ? "DarkIcons" : "Icons";
            return $"pack://application:,,,/{assembly.GetName().Name};Component/Resources/{dictionaryName}.xaml";
        }
    }
}
