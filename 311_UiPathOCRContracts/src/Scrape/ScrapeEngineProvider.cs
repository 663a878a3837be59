using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UiPath.OCR.Contracts.Legacy;

namespace UiPath.OCR.Contracts.Scrape
{
    /// <summary>
    /// Static class holding the OCR engines factories. Allows for initialization and access to available <see cref="ScrapeEngineBase"/>.
    /// </summary>
    public class ScrapeEngineProvider
    {
        /// <summary>
        /// Filled only by the static constructor and shared by every provider instance.
        /// </summary>
        private static readonly List<ScrapeEngineFactory> s_engineFactories = new List<ScrapeEngineFactory>();

        static ScrapeEngineProvider()
        {
            // Dynamic assemblies are skipped because they do not support GetExportedTypes. Only
            // assemblies already loaded at first use are scanned.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic);
            foreach (var type in assemblies
                .SelectMany(GetExportedTypes)
                .Where(t => t.IsSubclassOf(typeof(ScrapeEngineFactory))))
            {
                try
                {
                    // Needs a public parameterless constructor; abstract or otherwise
                    // unconstructible types throw, are traced and skipped.
                    var factoryInstance = (ScrapeEngineFactory)Activator.CreateInstance(type);
                    s_engineFactories.Add(factoryInstance);
                }
                catch (Exception ex)
                {
                    Trace.TraceError($"Error creating scrape engine factory from {type.Assembly}: {ex}");
                }
            }

            // backward compatibility
            foreach (var type in assemblies
                .SelectMany(GetExportedTypes)
                .Where(t => t.IsSubclassOf(typeof(OCRScrapeFactory))))
            {
                try
                {
                    var factoryInstance = (OCRScrapeFactory)Activator.CreateInstance(type);
                    // Legacy factories are wrapped so both kinds are handled through
                    // ScrapeEngineFactory.
                    s_engineFactories.Add(new OCRScrapeFactoryAdapter(factoryInstance));
                }
                catch (Exception ex)
                {
                    Trace.TraceError($"Error creating scrape engine factory from {type.Assembly}: {ex}");
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScrapeEngineProvider"/> class for the <see cref="ScrapeEngineUsages.Screen"/> usage.
        /// </summary>
        public ScrapeEngineProvider()
            : this(ScrapeEngineUsages.Screen)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScrapeEngineProvider"/> class for the specified <see cref="ScrapeEngineUsages"/>.
        /// </summary>
        /// <param name="usage">The <see cref="ScrapeEngineUsages"/>. If this value has FlagsAttribute defined, more than a value could be specified (by multiple OR operations).</param>
        public ScrapeEngineProvider(ScrapeEngineUsages usage)
        {
            if (s_engineFactories.Any())
            {
                // Every factory creates an engine, even those the usage filter later drops.
                var allEngines = s_engineFactories
                .Select(f => f.CreateEngine(usage))
                .ToList();

                // Name order matters: the stable OrderBy below keeps it for engines with equal
                // Priority.
                allEngines.Sort((e1, e2) => string.Compare(e1.Name, e2.Name, StringComparison.InvariantCulture));

                // Unknown engines match every request; HasFlag requires all requested bits, so a
                // multi-flag request needs an engine supporting each flag.
                this.ScrapeEngines = allEngines
                    .Where(engine => engine.Usage == ScrapeEngineUsages.Unknown || engine.Usage.HasFlag(usage))
                    .ToList()
                    .AsReadOnly();

                // Lowest Priority wins, ties going to the alphabetically first name; null when no
                // engine passes the filter.
                this.DefaultScrapeEngine = this.ScrapeEngines.OrderBy(e => e.Priority).FirstOrDefault();
            }
            else
            {
                // DefaultScrapeEngine stays null here.
                this.ScrapeEngines = new List<ScrapeEngineBase>();
            }
        }

        /// <summary>
        /// Gets a <see cref="IReadOnlyCollection{ScrapeEngineBase}"/>.
        /// </summary>
        public readonly IReadOnlyCollection<ScrapeEngineBase> ScrapeEngines;

        /// <summary>
        /// Gets the default <see cref="ScrapeEngineBase"/>.
        /// </summary>
        public readonly ScrapeEngineBase DefaultScrapeEngine;

        /// <summary>
        /// Only FileNotFoundException is handled; anything else thrown here escapes the static
        /// constructor and makes the type unusable.
        /// </summary>
        private static IEnumerable<Type> GetExportedTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetExportedTypes();
            }
            catch (FileNotFoundException ex)
            {
                Trace.TraceError($"Could not load types from {assembly}: {ex}");
                return Enumerable.Empty<Type>();
            }
        }
    }
}
