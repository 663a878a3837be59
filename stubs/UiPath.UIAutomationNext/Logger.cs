// Stand-in for the UI-automation library's loggers (see the csproj): tagged loggers whose levels are writers, and
// performance loggers that time steps. Lines go to System.Diagnostics.Trace, tagged with the logger's tag.
using System.Diagnostics;

namespace UiPath.UIAutomationNext.Logger
{
    /// <summary>Writes the lines of one level; a level that is off has no writer.</summary>
    public interface ILogWriter
    {
        /// <summary>Writes the line; true once it is written.</summary>
        bool Write(string message);
    }

    /// <summary>The level of a line of the library's own log.</summary>
    public enum LogLevel { Trace, Debug, Info, Warn, Error }

    /// <summary>The library's own log: lines go to the trace listeners.</summary>
    public sealed class Log
    {
        public static Log Instance { get; } = new Log();

        public void Write(LogLevel level, string message) => System.Diagnostics.Trace.WriteLine($"[{level}] {message}");
    }

    /// <summary>The plain logger: a writer per level, null when the level is off.</summary>
    public interface IBaseLogger
    {
        ILogWriter Trace { get; }

        ILogWriter Verbose { get; }

        ILogWriter Debug { get; }

        ILogWriter Info { get; }

        ILogWriter Warning { get; }

        ILogWriter Error { get; }
    }

    /// <summary>A logger whose lines carry a tag.</summary>
    public interface ITaggedLogger : IBaseLogger
    {
        string Tag { get; }

        IPerformanceLogger GetPerformanceLogger(string operation = null);
    }

    /// <summary>Makes tagged loggers.</summary>
    public interface ITaggedLoggerFactory
    {
        ITaggedLogger Create<T>();

        ITaggedLogger Create(string tag);

        bool TryCreate(string tag, out ITaggedLogger logger);
    }

    /// <summary>The factory's calls that keep what the caller has where they fail.</summary>
    public static class TaggedLoggerFactoryExtensions
    {
        /// <summary>Sets the logger where one can be made for the tag; leaves it as it was where none can.</summary>
        public static bool TryCreate(this ITaggedLoggerFactory factory, string tag, ref ITaggedLogger logger)
        {
            if (factory != null && factory.TryCreate(tag, out var created))
            {
                logger = created;
                return true;
            }

            return false;
        }
    }

    /// <summary>Logs how long an operation and its steps take.</summary>
    public interface IPerformanceLogger
    {
        long ElapsedMilliseconds { get; }

        void Start();

        /// <summary>Starts timing a step (the calling member, where no step is named).</summary>
        void StepStart([System.Runtime.CompilerServices.CallerMemberName] string step = null);

        void StepEnd([System.Runtime.CompilerServices.CallerMemberName] string step = null);

        /// <summary>The info level's writer: lines carry the operation and its time so far.</summary>
        ILogWriter Info { get; }

        /// <summary>The debug level's writer, null when that level is off.</summary>
        ILogWriter Debug { get; }

        /// <summary>The verbose level's writer, null when that level is off.</summary>
        ILogWriter Verbose { get; }

        /// <summary>The error level's writer, null when that level is off.</summary>
        ILogWriter Error { get; }
    }

    /// <summary>The tagged logger: lines at or above its level go to the trace listeners.</summary>
    public class TaggedLogger : ITaggedLogger
    {
        private readonly TraceLevel _level;

        public TaggedLogger(string tag, TraceLevel level = TraceLevel.Info)
        {
            Tag = tag;
            _level = level;
        }

        public string Tag { get; }

        public ILogWriter Trace => WriterFor(TraceLevel.Verbose, "Trace");

        public ILogWriter Verbose => WriterFor(TraceLevel.Verbose, "Verbose");

        public ILogWriter Debug => WriterFor(TraceLevel.Verbose, "Debug");

        public ILogWriter Info => WriterFor(TraceLevel.Info, "Info");

        public ILogWriter Warning => WriterFor(TraceLevel.Warning, "Warning");

        public ILogWriter Error => WriterFor(TraceLevel.Error, "Error");

        public IPerformanceLogger GetPerformanceLogger(string operation = null) => new PerformanceLogger(this, operation ?? Tag);

        private ILogWriter WriterFor(TraceLevel level, string name) => level <= _level ? new Writer(Tag, name) : null;

        private sealed class Writer : ILogWriter
        {
            private readonly string _tag;
            private readonly string _level;

            public Writer(string tag, string level)
            {
                _tag = tag;
                _level = level;
            }

            public bool Write(string message)
            {
                System.Diagnostics.Trace.WriteLine($"[{_level}] [{_tag}] {message}");
                return true;
            }
        }
    }

    /// <summary>Makes tagged loggers at one level.</summary>
    public class TaggedLoggerFactory : ITaggedLoggerFactory
    {
        private readonly TraceLevel _level;

        public TaggedLoggerFactory(TraceLevel level = TraceLevel.Info)
        {
            _level = level;
        }

        /// <summary>A factory at the level that the environment's UIPATH_LOG_LEVEL names (Info where it names none).</summary>
        public TaggedLoggerFactory(UiPath.UIAutomationNext.Contracts.IEnvironmentService environmentService)
            : this(Enum.TryParse(environmentService?.GetEnvironmentVariable("UIPATH_LOG_LEVEL"), true, out TraceLevel level) ? level : TraceLevel.Info)
        {
        }

        public ITaggedLogger Create<T>() => Create(typeof(T).Name);

        public ITaggedLogger Create(string tag) => new TaggedLogger(tag, _level);

        public bool TryCreate(string tag, out ITaggedLogger logger)
        {
            logger = string.IsNullOrEmpty(tag) ? null : Create(tag);
            return logger != null;
        }
    }

    /// <summary>Times an operation and its steps, writing each step's time to its logger's info level.</summary>
    public class PerformanceLogger : IPerformanceLogger
    {
        private readonly ITaggedLogger _logger;
        private readonly string _operation;
        private readonly Stopwatch _total = Stopwatch.StartNew();
        private readonly Dictionary<string, Stopwatch> _steps = new Dictionary<string, Stopwatch>();

        public PerformanceLogger(ITaggedLogger logger, string operation)
        {
            _logger = logger;
            _operation = operation;
        }

        public long ElapsedMilliseconds => _total.ElapsedMilliseconds;

        public void Start() => _total.Restart();

        public void StepStart([System.Runtime.CompilerServices.CallerMemberName] string step = null)
        {
            _steps[step ?? string.Empty] = Stopwatch.StartNew();
            Info?.Write($"{step} started");
        }

        public void StepEnd([System.Runtime.CompilerServices.CallerMemberName] string step = null)
        {
            var elapsed = _steps.TryGetValue(step ?? string.Empty, out var watch) ? watch.ElapsedMilliseconds : _total.ElapsedMilliseconds;
            Info?.Write($"{step} took {elapsed} ms");
        }

        public ILogWriter Info => _logger?.Info == null ? null : new TimedWriter(this, _logger.Info);

        public ILogWriter Debug => _logger?.Debug == null ? null : new TimedWriter(this, _logger.Debug);

        public ILogWriter Verbose => _logger?.Verbose == null ? null : new TimedWriter(this, _logger.Verbose);

        public ILogWriter Error => _logger?.Error == null ? null : new TimedWriter(this, _logger.Error);

        private sealed class TimedWriter : ILogWriter
        {
            private readonly PerformanceLogger _owner;
            private readonly ILogWriter _inner;

            public TimedWriter(PerformanceLogger owner, ILogWriter inner)
            {
                _owner = owner;
                _inner = inner;
            }

            public bool Write(string message) => _inner.Write($"{_owner._operation} [{_owner._total.ElapsedMilliseconds} ms] {message}");
        }
    }
}
