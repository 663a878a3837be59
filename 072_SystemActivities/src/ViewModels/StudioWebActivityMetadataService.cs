/*
 * Returns localized property metadata for an activity type, built from the metadata embedded in
 * the type's assembly and cached. The cache key is the type's assembly-qualified name, which
 * differs per type. So the first request for each new type rescans and reparses its whole
 * assembly's metadata, and only that type's entry is looked up afterward. The store is a
 * ConcurrentDictionary, so calls from several threads share one cache.
 */
using System.Activities.ViewModels;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace System.Activities.ViewModels
{
    public class StudioWebActivityMetadataService : IStudioWebActivityMetadataService
    {
        /// <summary>
        /// Shared instance that uses the default resource manager factory.
        /// </summary>
        public static readonly IStudioWebActivityMetadataService Default = new StudioWebActivityMetadataService();

        private readonly ActivityMetadataHelper.IResourceManagerFactory _factory;
        private readonly ConcurrentDictionary<string, ResolvedActivityInformationDictionary> _store
            = new ConcurrentDictionary<string, ResolvedActivityInformationDictionary>();

        public StudioWebActivityMetadataService()
            : this(ActivityMetadataHelper.DefaultResourceManagerFactory.Instance)
        {
        }

        internal StudioWebActivityMetadataService(ActivityMetadataHelper.IResourceManagerFactory factory)
        {
            // The factory is required because every cache miss uses it to build resource managers.
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        public IReadOnlyDictionary<string, LocalizedPropertyInformation> GetPropertiesMetadata(Type activityType)
        {
            // GetOrAdd can run the builder more than once when threads race on a new key, but only
            // one result is stored. The lazy metadata sequence is fully read inside the builder,
            // when ResolvedActivityInformationDictionary enumerates it.
            var activityInformation = _store.GetOrAdd(activityType.AssemblyQualifiedName, _ => AssemblyMetadataFactory(activityType));
            // A type whose FullName has no metadata entry gets an empty dictionary.
            return activityInformation[activityType.FullName];
        }

        private ResolvedActivityInformationDictionary AssemblyMetadataFactory(Type activityType)
        {
            var info = ActivityMetadataHelper.GetActivitiesAssemblyInformation(activityType.Assembly, _factory);
            return new ResolvedActivityInformationDictionary(info);
        }
    }
}
