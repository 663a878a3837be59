using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace UiPath.Core.Resources
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Messages
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Messages()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("UiPath.Core.Resources.Messages", typeof(Messages).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Alert_BackgroundJobMisfired
        {
            get { return ResourceManager.GetString("Alert_BackgroundJobMisfired", resourceCulture); }
        }

        internal static string Alert_JobFailedSubject
        {
            get { return ResourceManager.GetString("Alert_JobFailedSubject", resourceCulture); }
        }

        internal static string Alert_QueueTransactionFailedSubject
        {
            get { return ResourceManager.GetString("Alert_QueueTransactionFailedSubject", resourceCulture); }
        }

        internal static string Alert_RobotOfflineSubject
        {
            get { return ResourceManager.GetString("Alert_RobotOfflineSubject", resourceCulture); }
        }

        internal static string Alert_ScheduleMisfired
        {
            get { return ResourceManager.GetString("Alert_ScheduleMisfired", resourceCulture); }
        }
    }
}
