using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace UiPath.TorvaVio.ValidationStation.Host.Local.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [DebuggerNonUserCode]
    internal class UiPath_TorvaVio_ValidationStation_Host_Local
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal UiPath_TorvaVio_ValidationStation_Host_Local()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("UiPath.TorvaVio.ValidationStation.Host.Local.Properties.UiPath.TorvaVio.ValidationStation.Host.Local", typeof(UiPath_TorvaVio_ValidationStation_Host_Local).Assembly);
                }

                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ContentNotFoundException
        {
            get
            {
                return ResourceManager.GetString("ContentNotFoundException", resourceCulture);
            }
        }

        internal static string ErrorValidatingDocumentException
        {
            get
            {
                return ResourceManager.GetString("ErrorValidatingDocumentException", resourceCulture);
            }
        }

        internal static string UnableToRetrieveExceptionReportException
        {
            get
            {
                return ResourceManager.GetString("UnableToRetrieveExceptionReportException", resourceCulture);
            }
        }

        internal static string UnableToRetrieveExtractionResultsException
        {
            get
            {
                return ResourceManager.GetString("UnableToRetrieveExtractionResultsException", resourceCulture);
            }
        }
    }
}
