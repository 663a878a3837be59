using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A handler of a group of the studio's command-line verbs.
    /// </summary>
    public interface ICommandLineHandler
    {
        /// <summary>The first argument that names the handler's group of verbs.</summary>
        string Selector { get; }

        /// <summary>
        /// Runs the verb that the arguments name when they start with <see cref="Selector"/>; false
        /// when they are not for this handler or do not parse.
        /// </summary>
        Task<bool> TryExecute(string[] args, ICommandLineExecutionContext executionContext);
    }

    /// <summary>
    /// Runs the studio's command line through the handlers registered with it.
    /// </summary>
    public interface ICommandLineService
    {
        void Register(ICommandLineHandler handler);

        /// <summary>Values that the commands of one command line hand on to each other.</summary>
        ICommandLineExecutionContext ExecutionContext { get; }
    }

    /// <summary>
    /// Values that one command of a command line leaves for the next.
    /// </summary>
    public interface ICommandLineExecutionContext
    {
        void SetValue(string key, object value);

        bool TryGetValue<T>(string key, out T value);
    }

    /// <summary>
    /// The outcome of a command-line verb.
    /// </summary>
    public interface ICommandLineExecuteResult
    {
        bool IsSuccess { get; }
    }

    public sealed class CommandLineExecuteResult : ICommandLineExecuteResult
    {
        public static readonly ICommandLineExecuteResult Success = new CommandLineExecuteResult(true);

        public static readonly ICommandLineExecuteResult Failure = new CommandLineExecuteResult(false);

        private CommandLineExecuteResult(bool isSuccess) => IsSuccess = isSuccess;

        public bool IsSuccess { get; }
    }

    /// <summary>
    /// The arguments the studio was started with.
    /// </summary>
    public interface ICommandLineArgumentsExposer
    {
        string[] Arguments { get; }
    }

    /// <summary>
    /// How the studio runs; the host implements it.
    /// </summary>
    public interface IApplicationInfoService
    {
        /// <summary>True when the studio runs a command line without its window.</summary>
        bool IsCommandLine { get; }
    }

    public static class ApplicationInfoServiceExtensions
    {
        extension(IApplicationInfoService applicationInfoService)
        {
            /// <summary>The version of the running program.</summary>
            public System.Version CurrentVersion
                => (System.Reflection.Assembly.GetEntryAssembly() ?? typeof(IApplicationInfoService).Assembly).GetName().Version;
        }
    }
}
