/*
 * Writes migration messages to the console: info and warnings go to standard output and are
 * dropped in silent mode, while errors always go to standard error.
 */
using System;

namespace UiPath.Orchestrator.Setup.PackagesMigration
{
    public class ConsoleOutput : IMigrationOutput
    {
        private readonly bool _silent;

        public ConsoleOutput(bool silent = false)
        {
            _silent = silent;
        }

        public void WriteInfo(string message)
        {
            if (_silent)
                return;

            Console.Out.WriteLine("[Info]: " + message);
        }

        public void WriteWarning(string message)
        {
            if (_silent)
                return;

            Console.Out.WriteLine("[Warn]: " + message);
        }

        public void WriteError(string message, Exception ex = null)
        {
            if (ex != null)
                message += Environment.NewLine + ex;

            Console.Error.WriteLine("[Error]: " + message);
        }
    }
}
