// Stand-in for the studio's database server program (the program that parses a project's workflows into its
// database and answers queries over them), which is not in the sources: it serves part 098's database contract on
// the pipe -e with 098's IPC host, ends with the process that started it (its id sent in the handshake) or when a
// client closes it, keeps the project it is given, has no workflow analyzer, and answers every query with no results.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using CommandLine;
using UiPath.CoreIpc;
using UiPath.Studio.DataBaseServer.Shared.Ipc;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services;

namespace UiPath.Studio.DataBaseServer.Host
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            BaseCliOptions options = null;
            Parser.Default.ParseArguments<BaseCliOptions>(args).WithParsed(o => options = o);
            if (options == null)
            {
                return 1;
            }

            if (!string.IsNullOrEmpty(options.Culture))
            {
                CultureInfo.CurrentUICulture = new CultureInfo(options.Culture);
            }

            var service = new DataBaseService(new ParentProcessMonitor(new ProcessService()));
            using (var server = new DataBaseIpcServer(service))
            {
                service.Closing += () => Task.Delay(200).ContinueWith(_ => server.Dispose());
                Console.WriteLine($"Database server on the pipe {options.Endpoint}");
                await server.RunServer(options.Endpoint);
            }

            return 0;
        }
    }

    public sealed class DataBaseService : IDataBaseIpcService
    {
        private readonly IParentProcessMonitor _parentProcessMonitor;

        public DataBaseService(IParentProcessMonitor parentProcessMonitor)
        {
            _parentProcessMonitor = parentProcessMonitor;
        }

        public event Action Closing;

        public DataBaseServerInitArgs Project { get; private set; }

        public Task<bool> Handshake(Message<HandshakeArgs> message)
        {
            if (message.Payload?.ParentProcessId is int parentProcessId)
            {
                _parentProcessMonitor.Attach(parentProcessId);
            }

            return Task.FromResult(true);
        }

        public Task<bool> Init(DataBaseServerInitArgs initArgs)
        {
            Project = initArgs;
            return Task.FromResult(true);
        }

        public Task<BinaryValue> Query(BinaryValue args, CancellationToken cancellationToken) => Task.FromResult(new BinaryValue());

        public Task<string> GetAnalyzerEndpoint() => Task.FromResult<string>(null);

        public Task<bool> Close()
        {
            Closing?.Invoke();
            return Task.FromResult(true);
        }
    }
}
