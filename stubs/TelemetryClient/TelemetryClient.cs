// Stand-in for the maker's telemetry client. No telemetry service can be reached from here: the
// client keeps each operation and the events tracked while it is open (so an operation can tell
// which events it saw) and sends nothing itself; configured outlets get the events and ended operations.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using TelemetryClient.Contracts;
using TelemetryClient.Contracts.Model;
using TelemetryClient.Implementations.Configuration;

namespace TelemetryClient.Contracts.Attributes
{
    /// <summary>
    /// Marks a property that is sent with its event or operation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TelemetryPropertyAttribute : Attribute
    {
    }
}

namespace TelemetryClient.Contracts
{
    /// <summary>
    /// What an outlet is handed: an event or an ended operation.
    /// </summary>
    public interface ITelemetry
    {
        string Name { get; }
    }

    public interface IEvent : ITelemetry
    {
        string Name { get; }
        string Container { get; }
    }

    public interface IOperation : ITelemetry, IDisposable
    {
        string Name { get; }
        bool Success { get; set; }
        IReadOnlyCollection<IEvent> Events { get; }
    }

    public interface ITelemetryClient
    {
        void TrackEvent(IEvent telemetryEvent);
        IOperation StartOperation(IEvent operation);
    }
}

namespace TelemetryClient
{
    /// <summary>An event named by its sender with its properties as a JSON object (the assistant's events).</summary>
    public class DynamicTelemetryEvent : Contracts.IEvent
    {
        public DynamicTelemetryEvent(string name, string jsonPayload, string container = null)
        {
            Name = name;
            JsonPayload = jsonPayload;
            Container = container;
        }

        public string Name { get; }
        public string Container { get; }
        public string JsonPayload { get; }
    }
}

namespace TelemetryClient.Contracts.Model
{
    public class TelemetryEvent : IEvent
    {
        public TelemetryEvent(string name, string container)
        {
            Name = name;
            Container = container;
        }

        public string Name { get; }
        public string Container { get; }
    }

    public class TelemetryOperation : TelemetryEvent
    {
        public TelemetryOperation(string name, string container) : base(name, container)
        {
        }
    }
}

namespace TelemetryClient.Implementations.Configuration
{
    public class TelemetryConfiguration
    {
        public bool Enabled { get; set; }
        public string ConnectionString { get; set; }
    }

    /// <summary>
    /// Reads the client's configuration file (a JSON object).
    /// </summary>
    public class ConfigurationReader
    {
        public TelemetryConfiguration Read(string path)
            => JsonSerializer.Deserialize<TelemetryConfiguration>(File.ReadAllText(path)) ?? new TelemetryConfiguration();
    }
}

namespace TelemetryClient.Contracts.Outlets
{
    public delegate void Outlet<in T>(T telemetry) where T : ITelemetry;

    /// <summary>
    /// Where the client hands events and ended operations.
    /// </summary>
    public interface IOutlet
    {
        string Name { get; }
        Outlet<IOperation> PushOperation { get; }
        Outlet<IEvent> PushEvent { get; }
    }

    /// <summary>
    /// Names the outlet class that an outlet configuration class creates (through its constructor
    /// that takes the configuration).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class OutletTypeAttribute : Attribute
    {
        public OutletTypeAttribute(Type outletType)
        {
            OutletType = outletType;
        }

        public Type OutletType { get; }
    }
}

namespace TelemetryClient.Implementations.Configuration.Model
{
    public class TelemetryConfiguration
    {
        /// <summary>Whether events are sent; null where the configuration doesn't say.</summary>
        public bool? IsEnabled { get; set; }
        public string ApplicationName { get; set; }
        public List<OutletConfiguration> Outlets { get; set; } = new();
        public List<TelemetryConfigurationContainer> Containers { get; set; } = new();
    }

    public class OutletConfiguration
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// The outlets that a container's events and operations go to.
    /// </summary>
    public class TelemetryConfigurationContainer
    {
        public string Name { get; set; }
        public string DefaultEventOutlet { get; set; }
        public string DefaultOperationOutlet { get; set; }
    }
}

namespace TelemetryClient.Implementations.Serialization
{
    public class TelemetrySerializer
    {
        /// <summary>
        /// The JSON object of the event or operation, with the properties of its own class.
        /// </summary>
        public string Serialize(ITelemetry telemetry) => JsonSerializer.Serialize(telemetry, telemetry.GetType());
    }
}

namespace TelemetryClient.Implementations.Configuration
{
    public class TelemetryClientBuilder
    {
        private TelemetryConfiguration _configuration = new();
        private Model.TelemetryConfiguration _routing;

        public TelemetryClientBuilder WithConfig(TelemetryConfiguration configuration)
        {
            _configuration = configuration;
            return this;
        }

        /// <summary>
        /// Outlets and containers: when enabled, each container's events and ended operations are
        /// pushed to its default outlets.
        /// </summary>
        public TelemetryClientBuilder WithConfig(Model.TelemetryConfiguration configuration)
        {
            _routing = configuration;
            return this;
        }

        public ITelemetryClient Build() => new LocalTelemetryClient(_configuration, _routing);
    }

    internal class LocalTelemetryClient : ITelemetryClient
    {
        private readonly List<Operation> _open = new();
        private readonly Model.TelemetryConfiguration _routing;
        private readonly Dictionary<string, Contracts.Outlets.IOutlet> _outlets = new();

        public LocalTelemetryClient(TelemetryConfiguration configuration, Model.TelemetryConfiguration routing = null)
        {
            Configuration = configuration;
            _routing = routing;
            if (routing?.IsEnabled == true)
            {
                foreach (var outletConfiguration in routing.Outlets)
                {
                    var outletType = outletConfiguration.GetType().GetCustomAttributes(typeof(Contracts.Outlets.OutletTypeAttribute), true)
                        .Cast<Contracts.Outlets.OutletTypeAttribute>().Single().OutletType;
                    _outlets[outletConfiguration.Name] = (Contracts.Outlets.IOutlet)Activator.CreateInstance(outletType,
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        null, new object[] { outletConfiguration }, null);
                }
            }
        }

        public TelemetryConfiguration Configuration { get; }

        private Contracts.Outlets.IOutlet OutletOf(string container, bool operation)
        {
            var match = _routing?.Containers.FirstOrDefault(c => c.Name == container);
            var name = operation ? match?.DefaultOperationOutlet : match?.DefaultEventOutlet;
            return name != null && _outlets.TryGetValue(name, out var outlet) ? outlet : null;
        }

        public void TrackEvent(IEvent telemetryEvent)
        {
            lock (_open)
            {
                _open.ForEach(o => o.Add(telemetryEvent));
            }
            OutletOf(telemetryEvent.Container, false)?.PushEvent(telemetryEvent);
        }

        public IOperation StartOperation(IEvent operation)
        {
            var outlet = OutletOf(operation.Container, true);
            var started = new Operation(operation.Name, o =>
            {
                lock (_open) _open.Remove(o);
                outlet?.PushOperation(o);
            });
            lock (_open)
            {
                _open.Add(started);
            }

            return started;
        }

        private class Operation : IOperation
        {
            private readonly List<IEvent> _events = new();
            private readonly Action<Operation> _end;
            private bool _ended;

            public Operation(string name, Action<Operation> end)
            {
                Name = name;
                _end = end;
            }

            public string Name { get; }
            public bool Success { get; set; }
            public IReadOnlyCollection<IEvent> Events => _events.ToList();

            public void Add(IEvent telemetryEvent) => _events.Add(telemetryEvent);

            public void Dispose()
            {
                if (_ended)
                    return;
                _ended = true;
                _end(this);
            }
        }
    }
}

namespace TelemetryClient.Util
{
    public static class StringExtensionMethods
    {
        /// <summary>
        /// The SHA-256 of the text as lower-case hex; null and empty text are given back as they are.
        /// </summary>
        public static string HashOut(this string text)
            => string.IsNullOrEmpty(text) ? text : BitConverter.ToString(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
    }

    public static class EnumerableExtensionMethods
    {
        /// <summary>
        /// Runs the action on each item in turn.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}
