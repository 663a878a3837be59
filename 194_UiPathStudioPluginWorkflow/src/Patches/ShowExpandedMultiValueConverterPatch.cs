/*
 * Runs before Convert on the internal ShowExpandedMultiValueConverter, which is found by name in
 * WorkflowViewElement's assembly and namespace. When the first bound value is a root sequence, or
 * a sequence whose parent is an activity delegate with a sequence, the patch sets the result to
 * true and returns false, the prefix convention for skipping the original. In every other case it
 * returns true and the original converter decides.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using System.Reflection;
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Patches
{
    public class ShowExpandedMultiValueConverterPatch : IFrameworkPatch
    {
        private const string convertersName = "ShowExpandedMultiValueConverter";

        public string Id => nameof(ShowExpandedMultiValueConverterPatch);

        public MethodInfo MethodToPatch { get {
                var contollerType = typeof(System.Activities.Presentation.WorkflowViewElement);
                return contollerType.Assembly.GetType($"{contollerType.Namespace}.{convertersName}").GetMethod("Convert", BindingFlags.Instance | BindingFlags.Public);
            } }

        public MethodInfo Patch => typeof(ShowExpandedMultiValueConverterPatch).GetMethod(nameof(Convert));

        public PatchPosition Position => PatchPosition.Before;

        public static bool Convert(object __instance, ref object __result, ref object[] values, ref Type targetType, ref object parameter, ref System.Globalization.CultureInfo culture)
        {
            // A value that is not a ModelItem becomes null, and the null-conditional checks then
            // fall through to the original converter.
            var sequence = values[0] as ModelItem;

            if(sequence?.IsRootSequence() == true || sequence?.Parent?.IsActivityDelegateWithSequence() == true)
            {
                __result = true;
                return false;
            }

            return true;
        }
    }
}
