// Stand-in for the Topshelf service-hosting library: a service described by its configurator runs
// in the console, from its start until Ctrl+C or its own stop request, then it is stopped. The
// Windows service manager is not rebuilt: its verbs (install, uninstall, start, stop) only say so,
// and the shutdown notice, which only that manager sends, never comes.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Topshelf.HostConfigurators;

namespace Topshelf
{
    public enum TopshelfExitCode
    {
        Ok = 0,
        AbnormalExit = 1,
        ServiceControlRequestFailed = 1067,
        NotRunningOnWindows = 11,
    }

    /// <summary>Handed to the service so that it can end its own run.</summary>
    public interface HostControl
    {
        void Stop();
    }

    /// <summary>A service that starts and stops itself; false reports a failed request.</summary>
    public interface ServiceControl
    {
        bool Start(HostControl hostControl);

        bool Stop(HostControl hostControl);
    }

    public interface Host
    {
        TopshelfExitCode Run();
    }

    public static class HostFactory
    {
        /// <summary>The host for the process's own command line.</summary>
        public static Host New(Action<HostConfigurator> configure)
        {
            var configurator = new HostConfigurator();
            configure(configurator);
            return new ConsoleHost(configurator, Environment.GetCommandLineArgs().Skip(1).ToArray());
        }
    }

    internal sealed class ConsoleHost : Host, HostControl
    {
        private readonly HostConfigurator _configurator;
        private readonly string[] _args;
        private readonly ManualResetEventSlim _stopRequested = new ManualResetEventSlim();

        public ConsoleHost(HostConfigurator configurator, string[] args)
        {
            _configurator = configurator;
            _args = args;
        }

        public void Stop() => _stopRequested.Set();

        public TopshelfExitCode Run()
        {
            if (_args.Length > 0 && !string.Equals(_args[0], "run", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine($"'{_args[0]}' needs the Windows service manager, which this host doesn't have; with no verb the service runs in the console.");
                return TopshelfExitCode.NotRunningOnWindows;
            }

            var service = _configurator.Runner;
            if (service == null)
            {
                Console.Error.WriteLine("No service was configured.");
                return TopshelfExitCode.AbnormalExit;
            }

            ConsoleCancelEventHandler onCancel = (_, e) =>
            {
                e.Cancel = true;
                Stop();
            };
            Console.CancelKeyPress += onCancel;
            try
            {
                Trace.TraceInformation($"Starting {_configurator.DisplayName} ({_configurator.ServiceName}) in the console; Ctrl+C stops it.");
                if (!Call(() => service.Start(this)))
                {
                    return TopshelfExitCode.ServiceControlRequestFailed;
                }

                _stopRequested.Wait();

                Trace.TraceInformation($"Stopping {_configurator.ServiceName}.");
                return Call(() => service.Stop(this)) ? TopshelfExitCode.Ok : TopshelfExitCode.ServiceControlRequestFailed;
            }
            finally
            {
                Console.CancelKeyPress -= onCancel;
            }
        }

        private bool Call(Func<bool> request)
        {
            try
            {
                return request();
            }
            catch (Exception ex)
            {
                _configurator.ExceptionCallback?.Invoke(ex);
                return false;
            }
        }
    }
}
