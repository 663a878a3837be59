/*
 * Exposes process environment-variable lookup through the IEnvironmentWrapper interface.
 */
using System;

namespace UiPath.Excel.Helpers
{
    internal class EnvironmentWrapper : IEnvironmentWrapper
    {
        public string GetEnvironmentVariable(string arg) => Environment.GetEnvironmentVariable(arg);
    }
}
