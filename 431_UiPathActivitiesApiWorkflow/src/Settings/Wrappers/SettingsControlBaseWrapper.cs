/*
 * Carries the design-time and package-reload flags shared by all settings wrappers. Derived
 * wrappers call InitFrom first and then copy their own fields.
 */
using System;
using UiPath.Studio.Api.Shared.Settings.Interfaces;

namespace UiPath.Activities.Api.Workflow.Settings.Wrappers
{
    [Serializable]
    public class SettingsControlBaseWrapper : SettingsElementWrapper, ISettingsControlBase
    {
        /// <summary>
        /// Overrides must call this base method, or the two flags stay false.
        /// </summary>
        public virtual void InitFrom(Studio.Activities.Api.Settings.SettingsControlBase control)
        {
            IsDesignTime = control.IsDesignTime;

            RequiresPackageReload = control.RequiresPackageReload;
        }

        public bool IsDesignTime { get; set; }

        public bool RequiresPackageReload { get; set; }
    }
}
