namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    /// <summary>
    /// The argument guards the plug-in's constructors and helpers call. It lives in a namespace that
    /// its callers import and no file that uses System.Activities.Argument does.
    /// </summary>
    internal static class Argument
    {
        /// <summary>Throws ArgumentNullException, naming the parameter, when the value is null.</summary>
        public static void IsNotNull(string paramName, object paramValue)
        {
            if (paramValue == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }
    }
}
