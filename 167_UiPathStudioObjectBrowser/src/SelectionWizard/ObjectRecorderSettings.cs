using System;

namespace UiPath.Studio.ObjectBrowser.SelectionWizard
{
    /// <summary>
    /// The object recorder window as the user left it: its place and size, and the recorder's options.
    /// Kept with the workflow plug-in's settings; a value left null has not been set yet.
    /// </summary>
    [Serializable]
    public class ObjectRecorderSettings
    {
        public double? Height { get; set; }

        public double? Width { get; set; }

        public double? Top { get; set; }

        public double? Left { get; set; }

        public bool? ConfirmEachStep { get; set; }

        public bool? AutoApplyChanges { get; set; }
    }
}
