// Stand-in for the maker's telemetry client. No telemetry service can be reached from here: the
// client keeps each operation and the events tracked while it is open (so an operation can tell
// which events it saw) and sends nothing.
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
    public interface IEvent
    {
        string Name { get; }
        string Container { get; }
    }

    public interface IOperation : IDisposable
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

namespace TelemetryClient.Implementations.Configuration
{
    public class TelemetryClientBuilder
    {
        private TelemetryConfiguration _configuration = new();

        public TelemetryClientBuilder WithConfig(TelemetryConfiguration configuration)
        {
            _configuration = configuration;
            return this;
        }

        public ITelemetryClient Build() => new LocalTelemetryClient(_configuration);
    }

    internal class LocalTelemetryClient : ITelemetryClient
    {
        private readonly List<Operation> _open = new();

        public LocalTelemetryClient(TelemetryConfiguration configuration)
        {
            Configuration = configuration;
        }

        public TelemetryConfiguration Configuration { get; }

        public void TrackEvent(IEvent telemetryEvent)
        {
            lock (_open)
            {
                _open.ForEach(o => o.Add(telemetryEvent));
            }
        }

        public IOperation StartOperation(IEvent operation)
        {
            var started = new Operation(operation.Name, o => { lock (_open) _open.Remove(o); });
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

            public Operation(string name, Action<Operation> end)
            {
                Name = name;
                _end = end;
            }

            public string Name { get; }
            public bool Success { get; set; }
            public IReadOnlyCollection<IEvent> Events => _events.ToList();

            public void Add(IEvent telemetryEvent) => _events.Add(telemetryEvent);

            public void Dispose() => _end(this);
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
