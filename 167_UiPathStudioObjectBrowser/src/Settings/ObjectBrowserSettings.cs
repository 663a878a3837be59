namespace UiPath.Studio.ObjectBrowser.Settings
{
    /// <summary>
    /// The user's object browser preferences, kept by the settings service under this type's name.
    /// </summary>
    public class ObjectBrowserSettings
    {
        /// <summary>Deleting from a project or package library asks no confirmation.</summary>
        public bool DoNotShowDeleteDialog { get; set; }

        /// <summary>Deleting from the machine's shared library asks no confirmation.</summary>
        public bool DoNotShowDeleteDialogMachine { get; set; }

        /// <summary>The UI descriptors may be sent with the collected usage data; null: not chosen yet (sent).</summary>
        public bool? SendUiDescriptors { get; set; }
    }
}
