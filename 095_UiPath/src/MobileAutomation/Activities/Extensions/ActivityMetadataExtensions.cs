/*
 * Registers workflow arguments as runtime arguments on code or native activity metadata, with
 * identical logic for both metadata kinds.
 */
using System.Activities;

namespace UiPath.MobileAutomation.Activities.Extensions
{
    internal static class ActivityMetadataExtensions
    {
        public static void AddRuntimeArgument<T>(this CodeActivityMetadata metadata, T argument, string runtimeName, bool isRequired = false)
            where T : Argument
        {
            // A null argument is skipped silently, so optional arguments can be passed without
            // checks by the caller.
            if (argument is null)
            {
                return;
            }

            var runtimeArgument = new RuntimeArgument(runtimeName, argument.ArgumentType, argument.Direction, isRequired);
            // Binding links the declared argument to the runtime argument, and adding it makes it
            // known to the activity, so both calls are needed.
            metadata.Bind(argument, runtimeArgument);
            metadata.AddArgument(runtimeArgument);
        }

        public static void AddRuntimeArgument<T>(this NativeActivityMetadata metadata, T argument, string runtimeName, bool isRequired = false)
            where T : Argument
        {
            if (argument is null)
            {
                return;
            }

            var runtimeArgument = new RuntimeArgument(runtimeName, argument.ArgumentType, argument.Direction, isRequired);
            metadata.Bind(argument, runtimeArgument);
            metadata.AddArgument(runtimeArgument);
        }
    }
}
