/*
 * Base for every command verb. The constructor keeps the parsed options and a logger named after
 * the concrete subclass. Run calls the subclass's ExecuteCommand, logs any nonzero code, and turns
 * any exception that escapes into -1, so the caller always gets an exit code.
 */
using NLog;
using System;
using UiPath.Bootstrapper.CommandExecuter.Options;

namespace UiPath.Bootstrapper.CommandExecuter.Commands
{
    abstract class CommandBase
    {
        protected Logger _log;
        protected OptionsBase _options;

        //do not use this constructor directly, only inherited classes within the assembly
        public CommandBase(OptionsBase options)
        {
            _log = LogManager.GetLogger(GetType().Name, GetType());
            _options = options;
        }

        /// <summary>
        /// Null when the options are null or no --logFile was given; Program then keeps the
        /// predefined log target.
        /// </summary>
        public string LogFilePath => _options?.LogFilePath;

        public int Run()
        {
            try
            {
                int result = ExecuteCommand();

                if (result != 0)
                {
                    _log.Error($"Command exited with error code {result}");
                }

                return result;
            }
            catch (Exception e)
            {
                _log.Error(e, "Executing the command failed!");
                return -1;
            }
        }

        protected abstract int ExecuteCommand();
    }
}
