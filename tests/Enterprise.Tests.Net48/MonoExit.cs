using System;
using System.Diagnostics;

namespace Enterprise.Tests
{
    /// <summary>
    /// Debian's Mono (6.8) can deadlock in its own exit path when a program ends while a timer
    /// thread runs: the main thread waits in Environment.Exit and the timer thread on its lock
    /// (seen with NLog's timers, about one run in forty). A test that starts a program waits for
    /// its end with <see cref="Exited"/>: a run that hangs there is killed, and
    /// <see cref="Twice{T}"/> runs the test's body once more. Any other failure stands.
    /// </summary>
    internal static class MonoExit
    {
        private class HungException : Exception
        {
        }

        public static void Exited(Process process, int milliseconds)
        {
            if (process.WaitForExit(milliseconds))
            {
                process.WaitForExit();
                return;
            }
            try
            {
                process.Kill();
                process.WaitForExit(10000);
            }
            catch (InvalidOperationException)
            {
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
            throw new HungException();
        }

        public static T Twice<T>(Func<T> run)
        {
            try
            {
                return run();
            }
            catch (HungException)
            {
                return run();
            }
        }

        public static void Twice(Action run) => Twice(() => { run(); return 0; });
    }
}
