/*
 * Wraps dispatcher.Run so that any exception, whether Run throws it after shutdown or the queued
 * work throws it, is traced and swallowed. The returned task therefore never faults, and callers
 * cannot tell a failure from a success.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.Service.Impl;
using UiPath.Shared;

namespace UiPath.Service.Core
{
    public static class MessageDispatcherRunExtensions
    {
        public static async Task RunSafe(this IMessageDispatcher dispatcher, Action action)
        {
            try
            {
                await dispatcher.Run(action);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        public static async Task RunSafe(this IMessageDispatcher dispatcher, Func<Task> func)
        {
            try
            {
                await dispatcher.Run(func);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }
    }
}
