// Stand-in for the activities platform that the workflow host provides: its feature list, its
// service resolver, and the contracts of its dynamic-activity, data-mapping and type-resolving
// services. No host runs here: it offers no features and no services unless code registers them.
using System.Activities;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Platform
{
    /// <summary>The features that the running host offers.</summary>
    public static class PlatformInformation
    {
        private static readonly ConcurrentDictionary<string, bool> Features = new(StringComparer.Ordinal);

        public static bool HasFeature(string feature) => feature is not null && Features.ContainsKey(feature);

        /// <summary>Called by a host as it starts, for each feature it offers.</summary>
        public static void AddFeature(string feature) => Features[feature] = true;

        public static void RemoveFeature(string feature) => Features.TryRemove(feature, out _);
    }

    /// <summary>Hands out the services that the host registered.</summary>
    public sealed class ServiceResolver
    {
        private readonly ConcurrentDictionary<Type, object> _services = new();

        public static ServiceResolver Default { get; } = new();

        public T Resolve<T>() where T : class => _services.TryGetValue(typeof(T), out var service) ? (T)service : null;

        public void Register<T>(T service) where T : class => _services[typeof(T)] = service;

        public void Unregister<T>() where T : class => _services.TryRemove(typeof(T), out _);
    }

    /// <summary>The activity packages' services, each under the full name of the activity type it serves.</summary>
    public interface IActivityServivcesContainer
    {
        T Resolve<T>(string key) where T : class;
    }
}

namespace UiPath.Platform.Attributes
{
    /// <summary>Marks a type with an extension method (named by its signature on <see cref="Type"/>) that the host offers for it.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct, AllowMultiple = true, Inherited = true)]
    public sealed class ExtensionMethodAttribute : Attribute
    {
        public ExtensionMethodAttribute(Type type, string signature)
        {
            Type = type;
            Signature = signature;
        }

        public Type Type { get; }
        public string Signature { get; }
    }
}

namespace UiPath.Platform.DynamicActivities
{
    public enum DynamicActivityFieldType { Argument, In, Out, Property }

    public enum DynamicActivityFieldLocation { None, Path, Query, Body, Header, Output, Multipart }

    public class DynamicActivityFieldEnum
    {
        public object Value { get; set; }
        public string Name { get; set; }
    }

    /// <summary>One field of a dynamic activity as its service describes it.</summary>
    public class DynamicActivityField
    {
        public string Id { get; set; }
        public string ClrType { get; set; }
        public DynamicActivityFieldType FieldType { get; set; }
        public bool Required { get; set; }
        public bool VisibleByDefault { get; set; }
        public string Description { get; set; }
        public List<DynamicActivityFieldEnum> Enums { get; set; }
        public DynamicActivityFieldLocation FieldLocation { get; set; }
        public string RawName { get; set; }
        public object SampleValue { get; set; }
    }

    /// <summary>The value a dynamic activity's field is bound to, as its Arguments collection holds it.</summary>
    public class DynamicActivityFieldArgument
    {
        public DynamicActivityFieldArgument() { }

        public DynamicActivityFieldArgument(string id, Argument argument)
        {
            Id = id;
            Argument = argument;
        }

        public string Id { get; set; }
        public Argument Argument { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
        public string ActivityParameterName { get; set; }
        public Enum Location { get; set; }
        public object Field { get; set; }
        public string TypeName { get; set; }
        public string CLRTypeString { get; set; }
    }

    public class DynamicActivityDetails
    {
        public string ActivityConfiguration { get; set; }
        public List<DynamicActivityField> Fields { get; set; } = new();
        public List<DynamicActivityFieldArgument> Arguments { get; set; }
        public List<string> ManagedDynamicProperties { get; set; }
        public Dictionary<string, string> Mappings { get; set; }
    }

    public class DynamicActivityCreationParameters
    {
        public DynamicActivityCreationParameters(string activityConfiguration, string activityTypeId, Dictionary<string, string> mappings)
        {
            ActivityConfiguration = activityConfiguration;
            ActivityTypeId = activityTypeId;
            Mappings = mappings;
        }

        public string ActivityConfiguration { get; }
        public string ActivityTypeId { get; }
        public Dictionary<string, string> Mappings { get; }
        public List<DynamicActivityFieldArgument> Arguments { get; set; }
    }

    /// <summary>The service an activity package offers for its dynamic activities.</summary>
    public interface IDynamicActivitiesService
    {
        bool IsSupported(Activity activity);
        Task<DynamicActivityDetails> GetDynamicActivityDetails(Activity activity, CancellationToken cancellationToken);
        Task<Activity> CreateDynamicActivity(DynamicActivityCreationParameters parameters, CancellationToken cancellationToken);
    }
}

namespace UiPath.Platform.DataMapping
{
    /// <summary>One property of an object that a data mapping builds, and the argument that gives its value.</summary>
    public class MappingInput
    {
        public string PropertyName { get; set; }
        public Type PropertyType { get; set; }
        public InArgument Value { get; set; }
    }
}

namespace UiPath.Platform.Activities.DataMapping
{
    using UiPath.Platform.DataMapping;

    public interface IDataMappingPocoActivity
    {
        List<MappingInput> MappingInputs { get; set; }
    }

    /// <summary>An expression that builds an object of <typeparamref name="T"/> from its mapping inputs.</summary>
    public sealed class DataMappingPocoActivity<T> : CodeActivity<T>, IDataMappingPocoActivity
    {
        public List<MappingInput> MappingInputs { get; set; } = new();
#if NETFRAMEWORK

        /// <summary>The object, each mapped property set from its argument's value.</summary>
        protected override T Execute(CodeActivityContext context)
        {
            var result = Activator.CreateInstance<T>();
            foreach (var input in MappingInputs)
            {
                typeof(T).GetProperty(input.PropertyName)?.SetValue(result, input.Value?.Get(context));
            }

            return result;
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            foreach (var input in MappingInputs)
            {
                if (input.Value == null)
                    continue;
                var runtimeArgument = new RuntimeArgument(input.PropertyName, input.Value.ArgumentType, ArgumentDirection.In);
                metadata.Bind(input.Value, runtimeArgument);
                metadata.AddArgument(runtimeArgument);
            }
        }
#endif
    }
}
