using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UiPath.Shared.Globalization
{
    /// <summary>
    /// Sets the user interface language of the process to one that an assembly has texts for: the culture asked for
    /// (or the system's), else its nearest parent with a satellite assembly beside the given one, else the neutral texts.
    /// </summary>
    internal class LanguageResolver
    {
        private readonly Assembly _assembly;

        public LanguageResolver(Assembly assembly)
        {
            _assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));
        }

        /// <summary>Applies the system's user interface language, or what the assembly has of it.</summary>
        public void ApplyLanguage() => Apply(ResolveCulture(CultureInfo.InstalledUICulture));

        /// <summary>Applies the culture where the assembly has texts for it (or a parent of it); false where it has none.</summary>
        public bool ApplyLanguage(CultureInfo culture)
        {
            if (culture is null)
            {
                return false;
            }

            var resolved = ResolveCulture(culture);
            if (resolved.Equals(CultureInfo.InvariantCulture) && !IsNeutralLanguage(culture))
            {
                return false;
            }

            Apply(culture.Equals(resolved) || resolved.Equals(CultureInfo.InvariantCulture) ? culture : resolved);
            return true;
        }

        /// <summary>The culture itself or its nearest parent that has a satellite assembly; the invariant culture where none has.</summary>
        public CultureInfo ResolveCulture(CultureInfo culture)
        {
            for (var current = culture; current != null && !current.Equals(CultureInfo.InvariantCulture); current = current.Parent)
            {
                if (HasSatelliteAssembly(current))
                {
                    return current;
                }
            }

            return CultureInfo.InvariantCulture;
        }

        private bool IsNeutralLanguage(CultureInfo culture)
        {
            var neutral = _assembly.GetCustomAttribute<System.Resources.NeutralResourcesLanguageAttribute>()?.CultureName ?? "en";
            return string.Equals(culture.TwoLetterISOLanguageName, new CultureInfo(neutral).TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase);
        }

        private bool HasSatelliteAssembly(CultureInfo culture)
        {
            var directory = Path.GetDirectoryName(_assembly.Location);
            if (string.IsNullOrEmpty(directory))
            {
                return false;
            }

            return File.Exists(Path.Combine(directory, culture.Name, _assembly.GetName().Name + ".resources.dll"));
        }

        private static void Apply(CultureInfo culture)
        {
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }
}
