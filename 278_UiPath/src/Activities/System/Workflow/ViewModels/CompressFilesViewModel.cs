/*
 * Declares the designer fields for the zip activity: the resources to archive, the archive name,
 * an optional password, compression level, code page and overwrite flag, plus the result in two
 * forms.
 */
using System.Collections.Generic;
using System.IO;

using UiPath.Activities.System.Compression.Zip;
using UiPath.Activities.System.Encode;
using UiPath.Platform.ResourceHandling;
using System.Activities.DesignViewModels;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class CompressFilesViewModel : DesignPropertiesViewModel
    {
        public CompressFilesViewModel(IDesignServices services)
     : base(services)
        {
        }

        public DesignInArgument<IEnumerable<IResource>> ResourcesToArchive { get; set; }

        public DesignInArgument<string> CompressedFileName { get; set; }

        public DesignInArgument<string> Password { get; set; }

        public DesignProperty<ArchiveCompressionLevel> CompressionLevel { get; set; }

        public DesignProperty<CodePages> CodePage { get; set; }

        public DesignProperty<bool> OverrideExistingFile { get; set; }

        public DesignOutArgument<FileInfo> CompressedFileInfo { get; set; }

        /// <summary>
        /// Same result as CompressedFileInfo but exposed as a local resource; this class only
        /// declares both outputs.
        /// </summary>
        public DesignOutArgument<ILocalResource> CompressedResource { get; set; }
    }
}
