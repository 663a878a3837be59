/*
 * Runs before AllowDropOnSpacer on WorkflowItemPresenter's nested SpacerHelper. It reads the
 * helper's wfItemPresenter field by dynamic reflection. When the presented item is a root or an
 * activity container, dropping on the presenter is turned off and false is returned, which keeps
 * activities from being added above or below it. If there is no item, or reflection throws, it
 * returns true so the original check runs.
 */
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using System;
using System.Activities.Presentation;
using System.Reflection;
using static ReflectionMagic.PrivateReflectionUsingDynamicExtensions;

namespace UiPath.Studio.Plugin.Workflow.Patches
{
    public class WorkflowItemPresenterPatch : IFrameworkPatch
    {
        public string Id => nameof(WorkflowItemPresenterPatch);

        public MethodInfo MethodToPatch { 
            get { 
                var workflowItemPresenterType = typeof(WorkflowItemPresenter);
                return workflowItemPresenterType.Assembly.GetType($"{workflowItemPresenterType.FullName}+SpacerHelper").GetMethod("AllowDropOnSpacer", BindingFlags.NonPublic | BindingFlags.Instance);
            } 
        }

        public MethodInfo Patch => typeof(WorkflowItemPresenterPatch).GetMethod(nameof(AllowAddingActivitiesBelowOrAbove));

        public PatchPosition Position => PatchPosition.Before;

        public static bool AllowAddingActivitiesBelowOrAbove(object __instance)
        {
            try
            {
                WorkflowItemPresenter guiPresenter = __instance.AsDynamic().wfItemPresenter;
                var modelItem = guiPresenter.Item;

                if (modelItem == null)
                    return true;

                // AllowDrop is written on the presenter itself, not just returned, so the setting
                // stays on the control after this call.
                guiPresenter.AllowDrop = !modelItem.IsRootOrActivityContainer();
                return guiPresenter.AllowDrop;
            }
            catch (Exception ex)
            {
                ex.Trace();
            }

            return true;
        }
    }
}
