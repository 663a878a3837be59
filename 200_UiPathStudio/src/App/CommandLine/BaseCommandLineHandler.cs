using System.Linq;
using System.Threading.Tasks;
using CommandLine;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.CommandLine
{
    /// <summary>
    /// A handler of one verb, <typeparamref name="T"/>, of the group named by <see cref="Selector"/>:
    /// a command line "selector verb --options" is parsed into the verb's options and executed.
    /// </summary>
    public abstract class BaseCommandLineHandler<T> : ICommandLineHandler
    {
        public abstract string Selector { get; }

        public async Task<bool> TryExecute(string[] args, ICommandLineExecutionContext executionContext)
        {
            if (args == null || args.Length == 0 || args[0] != Selector)
            {
                return false;
            }

            using (var parser = new Parser(settings => settings.HelpWriter = null))
            {
                if (!(parser.ParseArguments(args.Skip(1), typeof(T)) is Parsed<object> parsed) || !(parsed.Value is T verbArgs))
                {
                    return false;
                }

                UpdateArguments(verbArgs, executionContext);
                var result = await Execute(verbArgs, executionContext);
                return result?.IsSuccess == true;
            }
        }

        /// <summary>Fills what the command line left out, e.g. from the execution context.</summary>
        protected virtual void UpdateArguments(T args, ICommandLineExecutionContext executionContext)
        {
        }

        protected abstract Task<ICommandLineExecuteResult> Execute(T args, ICommandLineExecutionContext executionContext);

        /// <summary>Sample options for the verb's usage text; null when it has none.</summary>
        protected abstract T GetExampleArguments();
    }
}
