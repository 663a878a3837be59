// Stand-in for the application framework's localization (not served for .NET Framework): sources of
// dictionaries, the XML ones read from files embedded in an assembly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Abp.Localization
{
    public interface ILocalizationSource
    {
        string Name { get; }
        string GetString(string name);
        string GetString(string name, CultureInfo culture);
        string GetStringOrNull(string name, CultureInfo culture, bool tryDefaults = true);
    }

    public interface ILocalizationManager
    {
        ILocalizationSource GetSource(string name);
        IReadOnlyList<ILocalizationSource> GetAllSources();
    }

    public interface ILocalizableString
    {
        string Localize(ILocalizationContext context);
        string Localize(ILocalizationContext context, CultureInfo culture);
    }

    public interface ILocalizationContext
    {
        ILocalizationManager LocalizationManager { get; }
    }

    [Serializable]
    public class LocalizableString : ILocalizableString
    {
        public LocalizableString(string name, string sourceName)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            SourceName = sourceName ?? throw new ArgumentNullException(nameof(sourceName));
        }

        public string Name { get; }
        public string SourceName { get; }

        public string Localize(ILocalizationContext context) => context.LocalizationManager.GetSource(SourceName).GetString(Name);

        public string Localize(ILocalizationContext context, CultureInfo culture) => context.LocalizationManager.GetSource(SourceName).GetString(Name, culture);

        public override string ToString() => $"[LocalizableString: {Name}, {SourceName}]";
    }

    public class FixedLocalizableString : ILocalizableString
    {
        public FixedLocalizableString(string value) { Value = value; }

        public string Value { get; }

        public string Localize(ILocalizationContext context) => Value;

        public string Localize(ILocalizationContext context, CultureInfo culture) => Value;
    }

    public class LocalizationConfiguration
    {
        public IList<ILocalizationSource> Sources { get; } = new List<ILocalizationSource>();

        public bool WrapGivenTextIfNotFound { get; set; } = true;

        public bool ReturnGivenTextIfNotFound { get; set; } = true;
    }

    public class LocalizationManager : ILocalizationManager
    {
        private readonly LocalizationConfiguration _configuration;

        public LocalizationManager(LocalizationConfiguration configuration) { _configuration = configuration; }

        public ILocalizationSource GetSource(string name)
        {
            return _configuration.Sources.FirstOrDefault(s => s.Name == name)
                   ?? throw new AbpException("Can not find a source with name: " + name);
        }

        public IReadOnlyList<ILocalizationSource> GetAllSources() => _configuration.Sources.ToList();
    }

    /// <summary>
    /// Returns the given text for every name (no sources).
    /// </summary>
    public class NullLocalizationManager : ILocalizationManager
    {
        public static NullLocalizationManager Instance { get; } = new NullLocalizationManager();

        public ILocalizationSource GetSource(string name) => NullLocalizationSource.Instance;

        public IReadOnlyList<ILocalizationSource> GetAllSources() => new ILocalizationSource[0];
    }

    public class NullLocalizationSource : ILocalizationSource
    {
        public static NullLocalizationSource Instance { get; } = new NullLocalizationSource();

        public string Name => null;

        public string GetString(string name) => name;

        public string GetString(string name, CultureInfo culture) => name;

        public string GetStringOrNull(string name, CultureInfo culture, bool tryDefaults = true) => null;
    }
}

namespace Abp.Localization.Dictionaries
{
    public interface ILocalizationDictionaryProvider
    {
        IDictionary<string, IDictionary<string, string>> GetDictionaries(string sourceName);
    }

    /// <summary>
    /// Looks a name up in the culture's dictionary, then the neutral culture's, then the default
    /// (the first dictionary given, or "en").
    /// </summary>
    public class DictionaryBasedLocalizationSource : ILocalizationSource
    {
        private readonly ILocalizationDictionaryProvider _provider;
        private IDictionary<string, IDictionary<string, string>> _dictionaries;

        public DictionaryBasedLocalizationSource(string name, ILocalizationDictionaryProvider dictionaryProvider)
        {
            Name = name;
            _provider = dictionaryProvider;
        }

        public string Name { get; }

        private IDictionary<string, IDictionary<string, string>> Dictionaries => _dictionaries ?? (_dictionaries = _provider.GetDictionaries(Name));

        public string GetString(string name) => GetString(name, CultureInfo.CurrentUICulture);

        public string GetString(string name, CultureInfo culture) => GetStringOrNull(name, culture) ?? name;

        public string GetStringOrNull(string name, CultureInfo culture, bool tryDefaults = true)
        {
            foreach (var cultureName in new[] { culture.Name, culture.TwoLetterISOLanguageName })
                if (Dictionaries.TryGetValue(cultureName, out var dictionary) && dictionary.TryGetValue(name, out var value))
                    return value;
            if (!tryDefaults)
                return null;
            var fallback = Dictionaries.TryGetValue("en", out var en) ? en : Dictionaries.Values.FirstOrDefault();
            return fallback != null && fallback.TryGetValue(name, out var text) ? text : null;
        }
    }
}

namespace Abp.Localization.Dictionaries.Xml
{
    /// <summary>
    /// Reads the embedded "*.xml" resources under a namespace prefix; each file is
    /// &lt;localizationDictionary culture="en"&gt;&lt;texts&gt;&lt;text name="..." value="..."/&gt;.
    /// </summary>
    public class XmlEmbeddedFileLocalizationDictionaryProvider : ILocalizationDictionaryProvider
    {
        private readonly Assembly _assembly;
        private readonly string _rootNamespace;

        public XmlEmbeddedFileLocalizationDictionaryProvider(Assembly assembly, string rootNamespace)
        {
            _assembly = assembly;
            _rootNamespace = rootNamespace;
        }

        public IDictionary<string, IDictionary<string, string>> GetDictionaries(string sourceName)
        {
            var result = new Dictionary<string, IDictionary<string, string>>();
            foreach (var resource in _assembly.GetManifestResourceNames().Where(r => r.StartsWith(_rootNamespace) && r.EndsWith(".xml")))
            {
                using (var stream = _assembly.GetManifestResourceStream(resource))
                {
                    var root = XDocument.Load(stream).Root;
                    var culture = (string)root.Attribute("culture");
                    var texts = root.Descendants("text").ToDictionary(t => (string)t.Attribute("name"), t => (string)t.Attribute("value") ?? t.Value);
                    result[culture] = texts;
                }
            }
            return result;
        }
    }
}
